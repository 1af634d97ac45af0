/*
 * Compiles a selectrow element into generated C# for a page class: a call in the page body, a
 * DataRow field, a worker method and a Begin method that fetches a single row. The worker runs the
 * compiled inner markup only when Begin finds a row, then disposes the row's table, and matching
 * cleanup goes into the owner's dispose code. The SQL parts come from the from, where, group,
 * having and order attributes. Ids and connection names are recorded on the owning compiler so
 * that repeated elements do not clash.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    class SelectRow
    {
        /// <summary>
        /// Counter for generated numeric ids; it lives on the instance, so numbers keep rising
        /// across every selectrow this handler compiles.
        /// </summary>
        public int No = 0;
        /// <summary>
        /// Does nothing once an earlier handler has finished the element, and acts only on elements
        /// whose parsed name is selectrow; on success it sets Handled and Finished so that later
        /// handlers skip the element.
        /// </summary>
        public

        void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "selectrow")
            {
                // Two replacement slots, matching the {--replace0--} and {--replace1--} markers
                // this method writes into the generated code; slot 0 starts as the two-character
                // C# literal text "".
                IN.Replace = new string[2];
                IN.Replace[0] = "\"\"";

                // A non-empty id is kept unless "selectrow" plus the lowercased id is already
                // used; in that case, as with a missing id, it is replaced by the next free
                // number. For example, with two elements whose id is "main", the first gives ID
                // selectRowmain, and the second, on collision, takes No=1 and becomes selectRow1
                // if "selectrow1" is free.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("selectrow" + IN.ID.ToLower()))
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("selectrow" + IN.ID));
                    }
                }
                else
                {
                    do
                    {
                        No++;
                        IN.ID = No.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("selectrow" + IN.ID));
                }

                // camelID names the two generated methods and the prefixed ID names the field. The
                // lowercased ID is registered so that the collision checks above see it.
                string camelID = "SelectRow" + IN.ID;
                IN.ID = "selectRow" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                // Defaults to the owner's first connection name, which a connection attribute
                // replaces. The lowercased name is recorded once in UsedConnections and becomes
                // the suffix of the generated _connection field.
                string connectionNumber = IN.Owner.ConnectionNames[0];
                IN.GetAttribute(ref connectionNumber, "connection");
                connectionNumber = connectionNumber.ToLower();

                if (!IN.Owner.UsedConnections.Contains(connectionNumber))
                {
                    IN.Owner.UsedConnections.Add(connectionNumber);
                }

                string from = IN.GetAttribute("from");
                string where = IN.GetAttribute("where");
                string group = IN.GetAttribute("group");
                string having = IN.GetAttribute("having");
                string order = IN.GetAttribute("order");

                // BodyText gets the call at the element's place, FieldDeclarations gets the row
                // field, and ExtraText gets the helper methods.
                OUT.BodyText.Append("            this." + camelID + "(result);\r\n");
                OUT.FieldDeclarations.Append("        private System.Data.DataRow _" + IN.ID + ";\r\n");

                OUT.ExtraText.Append("        private void " + camelID + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            if (this.Begin" + camelID + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");

                // Inner markup is compiled with this element as its parent, so its code runs only
                // inside the if, when a row was found; the table is disposed and the field cleared
                // right after it.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            this._" + IN.ID + ".Table.Dispose();\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");

                OUT.ExtraText.Append("            }\r\n{--replace1--}");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // Page disposal repeats the cleanup behind a null check, which covers a row still
                // held, for example when the inner code throws before its own disposal lines run.
                IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                IN.Owner.DisposeCode.Append("            {\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Table.Dispose();\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                IN.Owner.DisposeCode.Append("            }\r\n");

                OUT.ExtraText.Append("        private bool Begin" + camelID + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // Each Begin method reads its own connection field, so the runtime connection type
                // can shape the SQL text.
                OUT.ExtraText.Append("            LordaTor.DBUtility.Connection connection = this._connection" + connectionNumber + ";\r\n");

                // A from value that IsKeyName accepts is quoted at run time for the connection
                // type; any other value is emitted verbatim inside quotes.
                if (CodeCompiler.IsKeyName(from))
                {
                    OUT.ExtraText.Append("            string from = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + from + "\");\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string from = \"" + from + "\";\r\n");
                }

                OUT.ExtraText.Append("            string fieldList = {--replace0--};\r\n");

                // A non-empty where goes through CompileCondition, whose C# expression text is
                // appended after the assignment; having is handled the same way below.
                if (string.IsNullOrEmpty(where))
                {
                    OUT.ExtraText.Append("            string where = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string where = ");
                    StringBuilder strTmp = IN.Owner.CompileCondition(where, IN);
                    OUT.ExtraText.Append(strTmp);
                    OUT.ExtraText.Append(";\r\n");

                    strTmp.Remove(0, strTmp.Length);
                }

                // group and having are declared only for grouped queries, matching the two
                // SelectRow overloads used below, so a having attribute without group is ignored.
                if (!String.IsNullOrEmpty(group))
                {
                    // Values with template tokens become runtime string expressions passed through
                    // FormatGroup; plain values become string literals.
                    if (TagExpander.HasTemplateTokens(group))
                    {
                        OUT.ExtraText.Append("            string group = LordaTor.DBUtility.SqlString.FormatGroup(connection.Type, " + IN.Owner.ToStringExpression(group, IN) + ");\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string group = " + CodeCompiler.ToStringLiteral(group) + ";\r\n");
                    }

                    if (string.IsNullOrEmpty(having))
                    {
                        OUT.ExtraText.Append("            string having = \"\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string having = ");
                        StringBuilder strTmp = IN.Owner.CompileCondition(having, IN);
                        OUT.ExtraText.Append(strTmp);
                        OUT.ExtraText.Append(";\r\n");

                        strTmp.Remove(0, strTmp.Length);
                    }
                }

                // An empty order emits an empty string, values with tokens take the FormatOrder
                // path, and others become literals.
                if (string.IsNullOrEmpty(order))
                {
                    OUT.ExtraText.Append("            string order = \"\";\r\n");
                }
                else if (TagExpander.HasTemplateTokens(order))
                {
                    OUT.ExtraText.Append("            string order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type, " + IN.Owner.ToStringExpression(order, IN) + ");\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string order = " + CodeCompiler.ToStringLiteral(order) + ";\r\n");
                }

                // Without group, the key column is found at compile time: the primary key of from,
                // or else ID if ShowColumn for it does not throw. Any exception there leaves
                // keyColumnName null, which is emitted as a null literal.
                if (string.IsNullOrEmpty(group))
                {
                    string keyColumnName = IN.Owner.GetConnection(connectionNumber).ShowPrimaryKey(from);

                    if (keyColumnName == null)
                    {
                        try
                        {
                            IN.Owner.GetConnection(connectionNumber).ShowColumn(from, "ID");
                            keyColumnName = "ID";
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (keyColumnName == null)
                    {
                        OUT.ExtraText.Append("            string keyColumnName = null;\r\n");
                    }
                    else if (CodeCompiler.IsKeyName(keyColumnName))
                    {
                        OUT.ExtraText.Append("            string keyColumnName = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + keyColumnName + "\");\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string keyColumnName = \"" + keyColumnName + "\";\r\n");
                    }

                    // The ungrouped overload takes the key column; the grouped overload takes
                    // group and having instead.
                    OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectRow(connection.Type, from, fieldList, where, order, keyColumnName);\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectRow(connection.Type, from, fieldList, where, group, having, order);\r\n");
                }

                // Begin reports success by whether SelectRow returned a row; otherwise the field
                // stays null, which the dispose guard relies on.
                OUT.ExtraText.Append("            this._" + IN.ID + " = connection.SelectRow(sql);\r\n");
                OUT.ExtraText.Append("            return this._" + IN.ID + " != null;\r\n");

                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
