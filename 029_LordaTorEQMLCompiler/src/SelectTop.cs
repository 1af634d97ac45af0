/*
 * Compiles a selecttop element into a private SelectTopN method that, at page run time, builds a
 * top-N SQL statement, loads it into a DataTable field, emits the inner content only when rows
 * came back, and then releases the table. Compile settles a unique id and registers it in UsedIds
 * and QuerySIDs, records the connection in UsedConnections, and declares the table and order
 * fields. The method text carries the placeholders {--replace0--} to {--replace2--}, which line up
 * with the IN.Replace entries described below. The same release code is appended to the page's
 * DisposeCode. Arithmetic and String replace {$rowscount} with the row count of the nearest
 * enclosing selecttop.
 */
using System;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 编译 selecttop 元素：与 selectpaging 相同的查询属性（from where group having order distinct connection），
    /// 用 top 取前若干行到 System.Data.DataTable 字段 _selectTopN，内部用 rows/row/nodata 输出。
    /// </summary>
    class SelectTop
    {
        /// <summary>
        /// Counter for generated ids; it is used only when the element has no id attribute or its
        /// id is already taken.
        /// </summary>
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished || IN.Name != "selecttop")
            {
                return;
            }

            // The first configured connection name is the default; a connection attribute
            // overrides it further down.
            string connectionString = IN.Owner.ConnectionNames[0];
            string from = IN.GetAttribute("from");
            string where = IN.GetAttribute("where");
            string group = IN.GetAttribute("group");
            string having = IN.GetAttribute("having");
            string order = IN.GetAttribute("order");
            string distinct = IN.GetAttribute("distinct");
            string top = IN.GetAttribute("top");

            // Adds a rough output-size estimate of the inner text length times the expected row
            // count. The count is 10 when top is missing or is a runtime expression, so 200
            // characters with top="5" add 1000. A literal top that is not a number makes int.Parse
            // throw.
            IN.Owner.EstimatedLength += IN.InnerEQML.Length * (string.IsNullOrEmpty(top) || TagExpander.HasTemplateTokens(top) ? 10 : int.Parse(top));

            // Replace[0] 查询字段列表代码，Replace[1] order 元素的排序代码，Replace[2] nodata 的 else 分支
            IN.Replace = new string[4];
            IN.Sign = new string[5];
            // The field list starts as the C# literal for an empty string.
            IN.Replace[0] = "\"\"";

            // A given id is kept only if "selecttop" plus its lower-cased form is unused;
            // otherwise numbers are tried upward from No+1. If selecttop1 is taken and No is 0,
            // the id becomes 2.
            if (!IN.GetNotEmptyAttribute(ref IN.ID, "id") || IN.Owner.UsedIds.Contains("selecttop" + IN.ID.ToLower()))
            {
                do
                {
                    No++;
                    IN.ID = No.ToString();
                }
                while (IN.Owner.UsedIds.Contains("selecttop" + IN.ID));
            }
            // The method name keeps the id's original case, while SID is lower-cased for the
            // shared registries, matching the lower-cased checks above.
            string methodName = "SelectTop" + IN.ID;
            IN.ID = "selectTop" + IN.ID;
            IN.SID = IN.ID.ToLower();
            IN.Owner.UsedIds.Add(IN.SID);
            IN.Owner.QuerySIDs.Add(IN.SID);

            // The connection name is lower-cased after the override, so the generated _connection
            // field name and the UsedConnections entry agree whatever case the attribute uses.
            IN.GetAttribute(ref connectionString, "connection");
            connectionString = connectionString.ToLower();
            // Each connection name is listed only once, however many queries use it.
            if (!IN.Owner.UsedConnections.Contains(connectionString))
            {
                IN.Owner.UsedConnections.Add(connectionString);
            }

            OUT.BodyText.Append("            this." + methodName + "(result);\r\n");
            // The table and order are fields rather than locals, so code compiled from nested
            // elements can reach them as this._selectTopN and this._selectTopNOrder.
            OUT.FieldDeclarations.Append("        private System.Data.DataTable _" + IN.ID + ";\r\n");
            OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");

            OUT.ExtraText.Append("        private void " + methodName + "(System.Text.StringBuilder result)\r\n");
            OUT.ExtraText.Append("        {\r\n");
            OUT.ExtraText.Append("            LordaTor.DBUtility.Connection connection = this._connection" + connectionString + ";\r\n");
            // A plain key name is formatted for the connection type at run time; anything else is
            // pasted into a string literal unchanged.
            if (CodeCompiler.IsKeyName(from))
            {
                OUT.ExtraText.Append("            string from = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + from + "\");\r\n");
            }
            else
            {
                OUT.ExtraText.Append("            string from = \"" + from + "\";\r\n");
            }
            OUT.ExtraText.Append("            string fieldList = {--replace0--};\r\n");
            // An empty where becomes "" in the generated code; otherwise CompileCondition produces
            // the expression.
            OUT.ExtraText.Append("            string where = " + (string.IsNullOrEmpty(where) ? "\"\"" : IN.Owner.CompileCondition(where, IN).ToString()) + ";\r\n");
            // group and having are emitted only when group is set, so a having without a group has
            // no effect.
            if (!string.IsNullOrEmpty(group))
            {
                // A runtime group value passes through FormatGroup; a literal group is used
                // exactly as written.
                OUT.ExtraText.Append("            string group = " + (TagExpander.HasTemplateTokens(group) ? "LordaTor.DBUtility.SqlString.FormatGroup(connection.Type, " + IN.Owner.ToStringExpression(group, IN) + ")" : CodeCompiler.ToStringLiteral(group)) + ";\r\n");
                OUT.ExtraText.Append("            string having = " + (string.IsNullOrEmpty(having) ? "\"\"" : IN.Owner.CompileCondition(having, IN).ToString()) + ";\r\n");
            }
            // The order field is "" without an order attribute, a FormatOrder call for a runtime
            // expression, or the literal text otherwise.
            if (string.IsNullOrEmpty(order))
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n");
            }
            else if (TagExpander.HasTemplateTokens(order))
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "Order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type, " + IN.Owner.ToStringExpression(order, IN) + ");\r\n");
            }
            else
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + CodeCompiler.ToStringLiteral(order) + ";\r\n");
            }
            // The Replace[1] code lands after the order field is assigned and before the SQL is
            // built.
            OUT.ExtraText.Append("{--replace1--}");
            // The distinct attribute text is pasted raw as a C# expression, so it has to be valid
            // code such as true.
            OUT.ExtraText.Append("            bool distinct = " + (string.IsNullOrEmpty(distinct) ? "false" : distinct) + ";\r\n");
            // A missing top defaults to 10, the same count the size estimate assumes.
            OUT.ExtraText.Append("            int top = " + (string.IsNullOrEmpty(top) ? "10" : IN.Owner.ToArithmeticExpression(top, IN.Parent)) + ";\r\n");
            // Without group the generated call passes null as its last argument; with group, the
            // group and having strings go in before the order.
            if (string.IsNullOrEmpty(group))
            {
                OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectTop(connection.Type, from, fieldList, where, this._" + IN.ID + "Order, distinct, top, null);\r\n");
            }
            else
            {
                OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectTop(connection.Type, from, fieldList, where, group, having, this._" + IN.ID + "Order, distinct, top);\r\n");
            }
            OUT.ExtraText.Append("            this._" + IN.ID + " = connection.SelectTop(sql);\r\n");
            // Inner content runs only for a non-null table with at least one row; the Replace[2]
            // else branch follows directly after the closing brace.
            OUT.ExtraText.Append("            if (this._" + IN.ID + " != null && this._" + IN.ID + ".Rows.Count > 0)\r\n");
            OUT.ExtraText.Append("            {\r\n");
            OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
            OUT.ExtraText.Append("            }\r\n{--replace2--}");
            // The table is released when the method ends, so {$rowscount} and row values are only
            // usable inside this method's code.
            OUT.ExtraText.Append("            if (this._" + IN.ID + " != null)\r\n");
            OUT.ExtraText.Append("            {\r\n");
            OUT.ExtraText.Append("                this._" + IN.ID + ".Dispose();\r\n");
            OUT.ExtraText.Append("                this._" + IN.ID + " = null;\r\n");
            OUT.ExtraText.Append("            }\r\n");
            OUT.ExtraText.Append("        }\r\n\r\n");

            // The same release code in DisposeCode covers a page that is disposed while the table
            // is still set.
            IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
            IN.Owner.DisposeCode.Append("            {\r\n");
            IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
            IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
            IN.Owner.DisposeCode.Append("            }\r\n");

            OUT.Handled = true;
            OUT.Finished = true;
        }

        /// <summary>
        /// {$rowscount}：最近的 selecttop 取到的行数。
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            Resolve(IN, OUT, "");
        }

        public void String(CompileContext IN, TagResult OUT)
        {
            Resolve(IN, OUT, ".ToString()");
        }

        private void Resolve(CompileContext IN, TagResult OUT, string suffix)
        {
            // Only the exact tag {$rowscount} is handled; the nearest selecttop up the element
            // chain wins, so inside nested queries the count is that of the inner query.
            if (OUT.StopProcessing || IN.TagName != "{$rowscount}")
            {
                return;
            }
            for (InCompileElement e = IN.Element; e != null; e = e.Parent)
            {
                if (e.Name == "selecttop")
                {
                    // String contexts get .ToString() appended; arithmetic contexts use the
                    // integer Rows.Count directly.
                    OUT.Replacement = "this._" + e.ID + ".Rows.Count" + suffix;
                    OUT.IsReplaced = true;
                    OUT.StopProcessing = true;
                    return;
                }
            }
        }
    }
}
