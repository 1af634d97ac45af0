/*
 * Compiles a stringpaging tag into a public LordaTor.StringPaging field plus a method that renders
 * the tag's inner content when a Begin method for it returns true, and resolves the ({$...})
 * paging tags inside that content to members of the field. Compile picks a unique ID and a SID
 * that prefixes the page-number request parameter, and registers both with the owner. String and
 * Arithmetic each climb from an element to the nearest stringpaging ancestor and use the ID and
 * SID that Compile stored there, so Compile must have run on the ancestor first.
 */
using System;
using System.Text;
using LordaTor;

namespace LordaTor.EQMLCompiler
{
    /*
     * ({$prevpagetitle}) 前一頁標題
     * 
     * ({$currpagetitle}) 當前頁標題
     * 
     * ({$nextpagetitle}) 后一頁標題
     * 
     * ({$firstpageurl}) 首頁地址
     * 
     * ({$prevpageurl}) 前一頁地址
     * 
     * ({$nextpageurl}) 后一頁地址
     * 
     * ({$lastpageurl}) 未頁地址
     * 
     * ({$pagenourl}) 當前頁碼地址
     * 
     * ({$pagenoname}) 當前頁碼名稱
     * 
     * ({$prevpageno}) 前一頁碼
     * 
     * ({$nextpageno}) 后一頁碼
     * 
     * ({$pageno}) 當前頁碼
     * 
     * ({$pagecount}) 頁碼數量
     */

    class StringPaging
    {
        /// <summary>
        /// Shared numeric counter for unnamed or clashing tags; it only grows across elements, and
        /// the loops skip numbers that are already taken.
        /// </summary>
        public Int32 No;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished == true)
            {
                return;
            }

            if (IN.Name == "stringpaging")
            {
                // Five slots; slot 4 is where nested pagingno tags keep their running count.
                IN.Sign = new String[5];
                // A given id is kept unless "stringpaging" plus its lowercase form is already
                // used; in that case ID becomes the next free number while SID keeps the lowercase
                // given id.
                if (IN.GetAttribute(ref IN.ID, "id") == true)
                {
                    IN.SID = IN.ID.ToLower();
                    if (IN.Owner.UsedIds.Contains("stringpaging" + IN.SID) == true)
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("stringpaging" + IN.ID) == true);
                    }
                }
                else
                {
                    // Without an id, the first such tag takes the empty SID, so its request
                    // parameter is plain pageno; QuerySIDs tracks which SIDs are taken.
                    if (IN.Owner.QuerySIDs.Contains("") == false)
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("stringpaging" + IN.ID) == true);
                        IN.SID = "";
                    }
                    else
                    {
                        // Later unnamed tags get SID stringpaging plus the number, e.g.
                        // stringpaging2, giving the parameter stringpaging2pageno; the number must
                        // be free in both UsedIds and QuerySIDs.
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("stringpaging" + IN.ID) == true ||
                            IN.Owner.QuerySIDs.Contains("stringpaging" + IN.ID) == true);
                        IN.SID = "stringpaging" + IN.ID.ToLower();
                    }
                }

                String ClassName = "StringPaging" + IN.ID;
                // The ID gets a lowercase prefix for the field name, e.g. _stringPaging2, while
                // the method is StringPaging2; UsedIds stores the lowercase form, which matches
                // the checks above.
                IN.ID = "stringPaging" + IN.ID;

                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                IN.Owner.QuerySIDs.Add(IN.SID);

                // The Contains checks keep each parameter name from being listed twice.
                if (IN.Owner.RequestParameterNames.Contains(IN.SID + "pageno") == false)
                {
                    IN.Owner.RequestParameterNames.Add(IN.SID + "pageno");
                }

                if (IN.Owner.UrlParameterNames.Contains(IN.SID + "pageno") == false)
                {
                    IN.Owner.UrlParameterNames.Add(IN.SID + "pageno");
                }

                OUT.BodyText.Append("            this." + ClassName + "(result);\r\n");
                OUT.FieldDeclarations.Append("        public LordaTor.StringPaging _" + IN.ID + ";\r\n");

                OUT.ExtraText.Append("        private void " + ClassName + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // The inner content runs only when Begin plus the class name returns true.
                OUT.ExtraText.Append("            if (this.Begin" + ClassName + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");

                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        #region String

        /// <summary>
        /// Maps a paging tag to a C# string expression on the nearest enclosing stringpaging;
        /// outside one, or for an unknown tag, it returns without marking OUT, so other handlers
        /// may try.
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing == true)
            {
                return;
            }

            InCompileElement Parent = IN.Element;

            while (Parent != null && Parent.Name != "stringpaging")
            {
                Parent = Parent.Parent;
            }

            if (Parent == null)
            {
                return;
            }

            switch (IN.TagName)
            {
                case "{$prevpagetitle}":
                    OUT.Replacement = "this._" + Parent.ID + ".PrevPageTitle";
                    break;
                case "{$currpagetitle}":
                    OUT.Replacement = "this._" + Parent.ID + ".CurrPageTitle";
                    break;
                case "{$nextpagetitle}":
                    OUT.Replacement = "this._" + Parent.ID + ".NextPageTitle";
                    break;
                case "{$firstpageurl}":
                    // URL tags build links through GetUrl with this paging's parameter name, e.g.
                    // "pageno" and "1" for the first page; pagenourl passes null as the value.
                    OUT.Replacement = "this.GetUrl(\"" + Parent.SID + "pageno\", \"1\")";
                    break;
                case "{$prevpageurl}":
                    OUT.Replacement = "this.GetUrl(\"" + Parent.SID + "pageno\", this._" + Parent.ID + ".PrevPageNo.ToString())";
                    break;
                case "{$nextpageurl}":
                    OUT.Replacement = "this.GetUrl(\"" + Parent.SID + "pageno\", this._" + Parent.ID + ".NextPageNo.ToString())";
                    break;
                case "{$lastpageurl}":
                    OUT.Replacement = "this.GetUrl(\"" + Parent.SID + "pageno\", this._" + Parent.ID + ".PageCount.ToString())";
                    break;
                case "{$pagenourl}":
                    OUT.Replacement = "this.GetUrl(\"" + Parent.SID + "pageno\", null)";
                    break;
                case "{$pagenoname}":
                    // Yields the parameter name itself as a quoted literal, e.g.
                    // "stringpaging2pageno".
                    OUT.Replacement = "\"" + Parent.SID + "pageno\"";
                    break;
                case "{$prevpageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".PrevPageNo.ToString()";
                    break;
                case "{$nextpageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".NextPageNo.ToString()";
                    break;
                case "{$pageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".PageNo.ToString()";
                    break;
                case "{$pagecount}":
                    OUT.Replacement = "this._" + Parent.ID + ".PageCount.ToString()";
                    break;
                default:
                    return;
            }

            // Marking the tag replaced and stopping keeps later handlers from rewriting it.
            OUT.IsReplaced = true;
            OUT.StopProcessing = true;
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// Same lookup as String but only for the four numeric tags, emitted without ToString so
        /// they can take part in arithmetic; titles and URLs are not resolved here.
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing == true)
            {
                return;
            }

            InCompileElement Parent = IN.Element;

            while (Parent != null && Parent.Name != "stringpaging")
            {
                Parent = Parent.Parent;
            }

            if (Parent == null)
            {
                return;
            }

            switch (IN.TagName)
            {
                case "{$prevpageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".PrevPageNo";
                    break;
                case "{$nextpageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".NextPageNo";
                    break;
                case "{$pageno}":
                    OUT.Replacement = "this._" + Parent.ID + ".PageNo";
                    break;
                case "{$pagecount}":
                    OUT.Replacement = "this._" + Parent.ID + ".PageCount";
                    break;
                default:
                    return;
            }

            OUT.IsReplaced = true;
            OUT.StopProcessing = true;
        }

	    #endregion
    }
}
