/*
 * Compiles a datarow element of the markup into generated C# source. It picks a unique id, then
 * writes a call into the body, a private System.Data.DataRow field and a private method that
 * evaluates the data attribute, renders the inner markup only when the row is not null, and clears
 * the field. When isdispose is on, the row's Table is disposed both inside that method and in the
 * owner's shared DisposeCode. Sequence lives on the instance, so numbering continues across every
 * datarow compiled by the same object.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    class DataRow
    {
        /// <summary>
        /// Counter behind generated ids; it only grows, so a number passed over because of a clash
        /// is never tried again.
        /// </summary>
        public int Sequence;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "datarow")
            {
                IN.Replace = new String[2];
                // An explicit id is kept unless "datarow" plus its lowercase form is already used;
                // for example, id="Main" stays Main unless "datarowmain" is taken, and then it is
                // replaced by the next free number.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("datarow" + IN.ID.ToLower()))
                    {
                        do
                        {
                            Sequence++;
                            IN.ID = Sequence.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("datarow" + IN.ID));
                    }
                }
                else
                {
                    // Without an id, Sequence is bumped until "datarow" + n is free; with Sequence
                    // at 0 and nothing used, the id becomes 1.
                    do
                    {
                        Sequence++;
                        IN.ID = Sequence.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("datarow" + IN.ID));
                }
                // The method name takes the capitalised prefix and the field the lowercase one: id
                // 1 gives method DataRow1 and field _dataRow1.
                string Up_ID = "DataRow" + IN.ID;
                IN.ID = "dataRow" + IN.ID;
                // Only UsedIds gets this ID; QuerySIDs is filled by datatable alone.
                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                // Stays true unless an isdispose attribute overrides it.
                bool isdispose = true;
                IN.GetAttribute(ref isdispose, "isdispose");
                string il_data = IN.GetAttribute("data");

                OUT.BodyText.Append("            this." + Up_ID + "(result);\r\n");

                OUT.FieldDeclarations.Append("        private System.Data.DataRow _" + IN.ID + ";\r\n");

                OUT.ExtraText.Append("        private void " + Up_ID + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // With no data attribute the field is set to null, so the generated method skips
                // the inner markup entirely.
                if (String.IsNullOrEmpty(il_data))
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + " = " + IN.Owner.ToExpression(il_data, IN.Parent) + ";\r\n");
                }
                OUT.ExtraText.Append("            if (this._" + IN.ID + " != null)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // The inner markup is compiled with this element passed as context, and its code
                // lands inside the null check.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                if (isdispose)
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + ".Table.Dispose();\r\n");
                }
                // The field is cleared whether or not the table was disposed.
                OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                OUT.ExtraText.Append("            }\r\n");
                // Writes a literal marker at the end of the generated method body.
                OUT.ExtraText.Append("{--replace1--}");
                OUT.ExtraText.Append("        }\r\n\r\n");
                // Dispose code also goes into DisposeCode, the same cleanup pattern as datatable.
                if (isdispose)
                {
                    IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                    IN.Owner.DisposeCode.Append("            {\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Table.Dispose();\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                    IN.Owner.DisposeCode.Append("            }\r\n");
                }
                // Setting Finished makes every Compile shown here return at once for this element.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
