/*
 * Compiles the pl element of paged output into a generated loop over page numbers, and rewrites
 * {$no} and {$url} tags inside it. Compile finds the nearest pagingno ancestor and, above it, a
 * paging element, then emits an int field and a for loop from the pagingno's BeginNo field up to
 * the paging element's PageNo. String and Arithmetic find a tag's nearest pl ancestor and use that
 * same field through the pl's ID, which Compile sets.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    class PagingLoopCompiler
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) { return; }
            if (IN.Name == "pl")
            {
                // Only the nearest pagingno ancestor is used; the paging element is searched from
                // that ancestor's parent upward.
                for (InCompileElement item = IN.Parent; item != null; item = item.Parent)
                {
                    if (item.Name == "pagingno")
                    {
                        for (InCompileElement itemitem = item.Parent; itemitem != null; itemitem = itemitem.Parent)
                        {
                            if (itemitem.Name == "stringpaging" || itemitem.Name == "selectpaging" ||
                                itemitem.Name == "readpaging" || itemitem.Name == "datapaging")
                            {
                                // Sign[0] of the pagingno counts its pl children, so each one gets
                                // a unique ID: a pagingno with ID P yields PPL1, then PPL2.
                                if (string.IsNullOrEmpty(item.Sign[0])) { item.Sign[0] = "1"; }
                                else { item.Sign[0] = (int.Parse(item.Sign[0]) + 1).ToString(); }
                                IN.ID = item.ID + "PL" + item.Sign[0];
                                OUT.FieldDeclarations.Append("        private int _" + IN.ID + "No;\r\n");
                                // The upper bound is exclusive, so with BeginNo 3 and PageNo 6 the
                                // counter takes 3, 4 and 5.
                                OUT.BodyText.Append("            for (this._" + IN.ID + "No = this._" + item.ID + "BeginNo; this._" + IN.ID + "No < this._" + itemitem.ID + ".PageNo; ++this._" + IN.ID + "No)\r\n");
                                OUT.BodyText.Append("            {\r\n");
                                OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                OUT.BodyText.Append("            }\r\n");
                                OUT.Handled = true;
                                OUT.Finished = true;
                                return;
                            }
                        }
                        // A pagingno without a paging ancestor ends the search without marking the
                        // element handled, so other compilers may still process it.
                        return;
                    }
                }
            }
        }
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) { return; }
            // In string context {$no} becomes the nearest pl's counter as text; with no pl
            // ancestor the tag is left for other handlers.
            if (IN.TagName == "{$no}")
            {
                for (InCompileElement item = IN.Element; item != null; item = item.Parent)
                {
                    if (item.Name == "pl")
                    {
                        OUT.Replacement = "this._" + item.ID + "No.ToString()";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
            else if (IN.TagName == "{$url}")
            {
                for (InCompileElement item = IN.Element; item != null; item = item.Parent)
                {
                    if (item.Name == "pl")
                    {
                        // The paging element is searched from the tag's own element rather than
                        // from the pl, and its SID prefixes the pageno key passed to GetUrl.
                        for (InCompileElement itemitem = IN.Element; itemitem != null; itemitem = itemitem.Parent)
                        {
                            if (itemitem.Name == "stringpaging" || itemitem.Name == "selectpaging" ||
                                itemitem.Name == "readpaging" || itemitem.Name == "datapaging")
                            {
                                OUT.Replacement = "this.GetUrl(\"" + itemitem.SID + "pageno\", this._" + item.ID + "No.ToString())";
                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                        return;
                    }
                }
            }

        }
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) { return; }
            // Arithmetic context gets the raw int field, so {$no} can take part in numeric
            // expressions without conversion.
            if (IN.TagName == "{$no}")
            {
                for (InCompileElement item = IN.Element; item != null; item = item.Parent)
                {
                    if (item.Name == "pl")
                    {
                        OUT.Replacement = "this._" + item.ID + "No";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
        }

    }
}
