/*
 * Compiles a string element inside a stringpaging element into a generated Begin method. That
 * method renders the string's content and stores one page of it in the stringpaging's field, while
 * the main body appends that field's Value. The page is cut at the pagebreak marker when the text
 * contains one, and by a fixed length otherwise. The page number comes from the pageno attribute
 * and is overridden by a request value when one is present.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// string
    /// </summary>
    internal class StringElement
    {
        #region
        /// <summary>
        /// 编译
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            //inner
            if (IN.Name == "string")
            {
                //检查parent
                for (var parent = IN.Parent; parent != null; parent = parent.Parent)
                {
                    // Only the nearest stringpaging ancestor is used; the break ends the search
                    // after it.
                    if (parent.Name == "stringpaging")
                    {
                        string PageLength = parent.GetAttribute("pagelength");
                        // Without a pagelength attribute pages are 1000 long, and without pageno
                        // the first page is shown.
                        string PageLengthValue = "1000";
                        if (!string.IsNullOrEmpty(PageLength))
                        {
                            // The attribute is converted in the context of the string's parent, so
                            // tags in it refer to enclosing elements.
                            PageLengthValue = IN.Owner.ToArithmeticExpression(PageLength, IN.Parent).ToString();
                        }
                        string PageNo = parent.GetAttribute("pageno");
                        string PageNoValue = "1";
                        if (!string.IsNullOrEmpty(PageNo))
                        {
                            PageNoValue = IN.Owner.ToArithmeticExpression(PageNo, IN.Parent).ToString();
                        }
                        // The parent's ID is rewritten with a capital S, so stringPaging1 gives
                        // the method name BeginStringPaging1.
                        string FunctionName = "Begin" + parent.ID.Replace("stringPaging", "StringPaging");
                        // In this file the field read here is assigned only inside the Begin
                        // method, so that method has to run before this generated line for a page
                        // to be present.
                        OUT.BodyText.Append("            result.Append(this._" + parent.ID + ".Value);\r\n");
                        OUT.ExtraText.Append("        private bool " + FunctionName + "()\r\n");
                        OUT.ExtraText.Append("        {\r\n");
                        OUT.ExtraText.Append("            int pageLength = " + PageLengthValue + ";\r\n");
                        OUT.ExtraText.Append("            int pageNo = " + PageNoValue + ";\r\n");
                        OUT.ExtraText.Append("            if (this._request" + parent.SID + "pageno != null)\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        // int.Parse throws if the request value is not an integer.
                        OUT.ExtraText.Append("                pageNo = int.Parse(this._request" + parent.SID + "pageno.ToString());\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");
                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        OUT.ExtraText.Append("            string value = result.ToString();\r\n");
                        // A marker in the rendered text takes precedence, so pagelength is ignored
                        // for text that contains one.
                        OUT.ExtraText.Append("            if (LordaTor.Text.Contains(value, \"<eqml:pagebreak></eqml:pagebreak>\"))\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                this._" + parent.ID + " = LordaTor.Text.Paging(value, \"<eqml:pagebreak></eqml:pagebreak>\", pageNo);\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            else\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                this._" + parent.ID + " = LordaTor.Text.Paging(value, pageLength, pageNo);\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        // The method reports whether Paging returned a page, that is, whether the
                        // field is non-null.
                        OUT.ExtraText.Append("            return this._" + parent.ID + " != null;\r\n");
                        OUT.ExtraText.Append("        }\r\n\r\n");
                        break;
                    }
                }
                // Marked handled even without a stringpaging ancestor, in which case nothing is
                // emitted for the element.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
        #endregion
    }
}
