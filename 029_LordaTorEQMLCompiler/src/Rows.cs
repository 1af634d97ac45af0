/*
 * Compiles a rows element into a generated while loop over the rows of the nearest enclosing
 * table-producing element. The first matching ancestor decides the form: selecttop, readtop and
 * datatable fields are read as tables directly, while the paging kinds hold their table in Value.
 * Each rows element gets an int index field named from that ancestor's ID.
 */
namespace LordaTor.EQMLCompiler
{
    class Rows
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) { return; }
            if (IN.Name == "rows")
            {
                // Fresh arrays for this rows element's own state, replacing any set before.
                IN.Sign = new string[2];
                IN.Replace = new string[1];

                // Only the nearest matching ancestor is used; if none exists, nothing is emitted
                // and the element is left unhandled.
                for (InCompileElement item = IN.Parent; item != null; item = item.Parent)
                {
                    if (item.Name == "selecttop" || item.Name == "readtop" || item.Name == "datatable")
                    {
                        // Sign[3] of the ancestor counts its rows children: an ancestor with ID T
                        // gives TRows1, then TRows2, keeping field names distinct.
                        if (string.IsNullOrEmpty(item.Sign[3])) { item.Sign[3] = "1"; IN.ID = item.ID + "Rows" + item.Sign[3]; }
                        else { item.Sign[3] = (int.Parse(item.Sign[3]) + 1).ToString(); IN.ID = item.ID + "Rows" + item.Sign[3]; }
                        OUT.FieldDeclarations.Append("        private int _" + IN.ID + "RowIndex;\r\n");
                        // The index is reset to 0 each time the generated code reaches the loop,
                        // which runs while the index is below the row count.
                        OUT.BodyText.Append("            this._" + IN.ID + "RowIndex = 0;\r\n");
                        OUT.BodyText.Append("            while (this._" + item.ID + ".Rows.Count > this._" + IN.ID + "RowIndex)\r\n");
                        OUT.BodyText.Append("            {\r\n");
                        OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        OUT.BodyText.Append("            }\r\n");
                        OUT.Handled = true;
                        OUT.Finished = true;
                        return;
                    }
                    else if (item.Name == "selectpaging" || item.Name == "readpaging" || item.Name == "datapaging")
                    {
                        if (string.IsNullOrEmpty(item.Sign[3])) { item.Sign[3] = "1"; IN.ID = item.ID + "Rows" + item.Sign[3]; }
                        else { item.Sign[3] = (int.Parse(item.Sign[3]) + 1).ToString(); IN.ID = item.ID + "Rows" + item.Sign[3]; }
                        OUT.FieldDeclarations.Append("        private int _" + IN.ID + "RowIndex;\r\n");
                        OUT.BodyText.Append("            this._" + IN.ID + "RowIndex = 0;\r\n");
                        OUT.BodyText.Append("            while (this._" + item.ID + ".Value.Rows.Count > this._" + IN.ID + "RowIndex)\r\n");
                        OUT.BodyText.Append("            {\r\n");
                        OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        OUT.BodyText.Append("            }\r\n");
                        OUT.Handled = true;
                        OUT.Finished = true;
                        return;
                    }
                }
            }

        }
    }
}
