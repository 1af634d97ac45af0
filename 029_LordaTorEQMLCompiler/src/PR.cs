/*
 * Compiles a pr element, which must sit inside a pagingno that is itself inside a stringpaging,
 * selectpaging, readpaging or datapaging element. It becomes a for loop over page numbers from
 * that paging's PageNo + 1 up to the pagingno's _<ID>EndNo field. The loop counter is a generated
 * field _<pr ID>No, which {$no} and {$url} inside the pr read through String and Arithmetic.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 循環編譯器。生成有限循環結構。
    /// </summary>
    class PR
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "pr")
            {
                for (InCompileElement child = IN.Parent; child != null; child = child.Parent)
                {
                    if (child.Name == "pagingno")
                    {
                        for (InCompileElement parent = child.Parent; parent != null; parent = parent.Parent)
                        {
                            if (parent.Name == "stringpaging" || parent.Name == "selectpaging" || parent.Name == "readpaging" || parent.Name == "datapaging")
                            {
                                // Sign[1] of the pagingno counts its pr elements: empty becomes
                                // "1", then "2" and so on; with pagingno ID "pn" the first pr gets
                                // ID "pnPR1" and field _pnPR1No.
                                if (string.IsNullOrEmpty(child.Sign[1]) == true) child.Sign[1] = "1"; else child.Sign[1] = (int.Parse(child.Sign[1]) + 1).ToString();

                                //生成編號
                                IN.ID = child.ID + "PR" + child.Sign[1];

                                //聲明變量
                                OUT.FieldDeclarations.Append("        private int _" + IN.ID + "No;\r\n");

                                //綁定外部引用
                                OUT.BodyText.Append("            for (this._" + IN.ID + "No = this._" + parent.ID + ".PageNo + 1; this._" + IN.ID + "No <= this._" + child.ID + "EndNo; ++this._" + IN.ID + "No)\r\n");
                                OUT.BodyText.Append("            {\r\n");
                                // The inner template sits inside the loop, so with PageNo 3 and
                                // EndNo 7 it repeats for pages 4, 5, 6 and 7.
                                OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                OUT.BodyText.Append("            }\r\n");

                                OUT.Handled = true;
                                OUT.Finished = true;
                                return;
                            }
                        }
                        // Only the nearest pagingno is used; if no paging element sits above it,
                        // the method returns without marking the element handled.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// {$no} gives the nearest pr's counter as text. {$url} builds a GetUrl call from the page
        /// parameter of the nearest paging element above the tag and that counter, e.g.
        /// this.GetUrl("listpageno", this._pnPR1No.ToString()) for SID "list".
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) return;

            if (IN.TagName == "{$no}")
            {
                for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                {
                    if (child.Name == "pr")
                    {
                        OUT.Replacement = "this._" + child.ID + "No.ToString()";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
            else if(IN.TagName == "{$url}")
            {
                for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                {
                    if (child.Name == "pr")
                    {
                        for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
                        {
                            if (parent.Name == "stringpaging" || parent.Name == "selectpaging" || parent.Name == "readpaging" || parent.Name == "datapaging")
                            {
                                OUT.Replacement = "this.GetUrl(\"" + parent.SID + "pageno\", this._" + child.ID + "No.ToString())";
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

        /// <summary>
        /// Integer form of {$no}: the counter field without ToString().
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) return;

            if (IN.TagName == "{$no}")
            {
                for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                {
                    if (child.Name == "pr")
                    {
                        OUT.Replacement = "this._" + child.ID + "No";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
        }
    }
}
