/*
 * Compiles a datatable element into generated C# and resolves the {$rowscount} tag inside it.
 * Compile assigns a unique id and registers its lowercase form in both UsedIds and QuerySIDs. It
 * then emits a body call, two fields (the table and its order string) and a private method that
 * sets the order, evaluates the data expression, renders the inner markup only when the table has
 * rows, and finally disposes or clears the table. String and Arithmetic walk up from the current
 * element to the nearest datatable and return a row-count expression, as text or as a number.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    class DataTable
    {
        /// <summary>
        /// Id counter shared by every datatable compiled through this instance; it only grows.
        /// </summary>
        public int Sequence;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "datatable")
            {
                bool isdispose = true;
                string il_data = IN.GetAttribute("data");
                // The order attribute becomes the value of the generated _<id>Order string.
                string il_os = IN.GetAttribute("order");
                // Grows EstimatedLength by ten times the inner markup length, so 200 characters of inner
                // markup add 2000.
                IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;
                IN.Replace = new String[3];
                IN.Sign = new String[5];
                // Same id rule as datarow under the prefix "datatable": an explicit id that
                // clashes is dropped for the next free number.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("datatable" + IN.ID.ToLower()))
                    {
                        do
                        {
                            Sequence++;
                            IN.ID = Sequence.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("datatable" + IN.ID));
                    }
                }
                else
                {
                    // Without an id, the first number whose "datatable" + n is not yet in UsedIds is
                    // taken.
                    do
                    {
                        Sequence++;
                        IN.ID = Sequence.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("datatable" + IN.ID));
                }
                // For example, id 3 yields method DataTable3, fields _dataTable3 and
                // _dataTable3Order, and SID "datatable3".
                string Up_ID = "DataTable" + IN.ID;
                IN.ID = "dataTable" + IN.ID;
                // Default.String builds GetUrl keys from this SID plus "order", for example
                // "datatable3order".
                IN.SID = IN.ID.ToLower();//for url
                IN.Owner.UsedIds.Add(IN.SID);
                IN.Owner.QuerySIDs.Add(IN.SID);

                IN.GetAttribute(ref isdispose, "isdispose");

                OUT.BodyText.Append("            this." + Up_ID + "(result);\r\n");

                OUT.FieldDeclarations.Append("        private System.Data.DataTable _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");

                OUT.ExtraText.Append("        private void " + Up_ID + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // An absent or empty order becomes an empty string literal, never null.
                if (string.IsNullOrEmpty(il_os))
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n");
                }
                else
                {
                    // The order goes through ToStringExpression, while data below goes through
                    // ToExpression.
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + IN.Owner.ToStringExpression(il_os, IN.Parent) + ";\r\n");
                }
                // Literal marker written between the order assignment and the data load.
                OUT.ExtraText.Append("{--replace1--}");
                if (string.IsNullOrEmpty(il_data))
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + " = " + IN.Owner.ToExpression(il_data, IN.Parent) + ";\r\n");
                }
                // Both a null table and one with zero rows skip the inner markup.
                OUT.ExtraText.Append("            if (this._" + IN.ID + " != null && this._" + IN.ID + ".Rows.Count > 0)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("{--replace2--}");
                // With isdispose off, the field is cleared but Dispose is not called.
                if (isdispose)
                {
                    OUT.ExtraText.Append("            if (this._" + IN.ID + " != null)\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + ".Dispose();\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                }
                OUT.ExtraText.Append("        }\r\n\r\n");

                // The same dispose code also goes into DisposeCode, so the table is released even if the
                // method does not reach its end.
                if (isdispose)
                {
                    IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                    IN.Owner.DisposeCode.Append("            {\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                    IN.Owner.DisposeCode.Append("            }\r\n");
                }

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        /// <summary>
        /// Resolves {$rowscount} in string context; inside dataTable2 it yields
        /// this._dataTable2.Rows.Count.ToString(). With no datatable above, OUT is left as it was.
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement IL_EX = IN.Element;
            switch (IN.TagName)
            {
                case "{$rowscount}":
                    // The search starts at the current element itself, so the tag also resolves on
                    // the datatable element.
                    while (IL_EX != null)
                    {
                        if (IL_EX.Name == "datatable")
                        {
                            OUT.Replacement = "this._" + IL_EX.ID + ".Rows.Count.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        IL_EX = IL_EX.Parent;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same lookup as String but without ToString, so the result can be used in numeric
        /// expressions.
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement IL_EX = IN.Element;
            switch (IN.TagName)
            {
                case "{$rowscount}":
                    while (IL_EX != null)
                    {
                        if (IL_EX.Name == "datatable")
                        {
                            OUT.Replacement = "this._" + IL_EX.ID + ".Rows.Count";
                            OUT.IsReplaced = true;
                            // StopProcessing makes every handler here that checks it return early.
                            OUT.StopProcessing = true;
                            break;
                        }
                        IL_EX = IL_EX.Parent;
                    }
                    break;
            }
        }
    }
}
