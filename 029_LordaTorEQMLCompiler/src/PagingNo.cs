/*
 * Compiles a pagingno tag into a method that works out a window of page numbers around the current
 * page of the nearest enclosing paging container, and renders the tag's inner content only when
 * there is more than one page. Compile climbs from the element to that container, takes the
 * container's next pagingno number from its Sign[4] slot, and builds ids from the container's ID.
 * It writes a call into BodyText, two int fields into FieldDeclarations and the method into
 * ExtraText, so that the window bounds live in fields named after this element.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /*QEML标签
     * <pagingno />
     * 
     * <pagingno count='10' index='5'/>編譯為
     * 
     * private int _PagingNoUnitBeginNo;
     * 
     * private int _PagingNoUnitEndNo;
     * 
     * private void PagingNoUnit(System.Text.StringBuilder result)
     * {
     *      if (this._pagingno.PageCount > count)
     *      {
     *          if (this._pagingno.PageNo > index)
     *          {
     *              if (this._pagingno.PageNo + (count - index) < this._pagingno.PageCount)
     *              {
     *                  this._PagingNoUnitBeginNo = this._pagingno.PageNo - (index - 1);
     *                  this._PagingNoUnitEndNo = this._PagingNoUnitBeginNo + (count - 1);
     *              }
     *              else
     *              {
     *                  this._PagingNoUnitEndNo = this._pagingno.PageCount;
     *                  this._PagingNoUnitBeginNo = this._PagingNoUnitEndNo - (count - 1);
     *              }
     *          }
     *          else
     *          {
     *              this._PagingNoUnitBeginNo = 1;
     *              this._PagingNoUnitEndNo = count;
     *          }
     *      }
     *      else
     *      {
     *          this._PagingNoUnitBeginNo = 1;
     *          this._PagingNoUnitEndNo = this._pagingno.PageCount;
     *      }
     *      
     *      if (this._pagingno.PageCount > 1)
     *      {
     *          ....
     *      }
     * }
     */

    class PagingNo
    {
        /// <summary>
        /// Does nothing once another handler has finished the element, and leaves the element
        /// unhandled when no paging container encloses it.
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished == true)
            {
                return;
            }

            if (IN.Name == "pagingno")
            {
                IN.Sign = new String[2];

                // Walks outward so the nearest of the four container kinds wins; the return after
                // the first match keeps outer containers from also generating code.
                for (InCompileElement Parent = IN.Parent; Parent != null; Parent = Parent.Parent)
                {
                    if (Parent.Name == "stringpaging" || Parent.Name == "selectpaging" || Parent.Name == "readpaging" || Parent.Name == "datapaging")
                    {
                        // The container's Sign[4] counts its pagingno children as a decimal
                        // string: empty means none yet, so the first gets 1 and later ones get 2,
                        // 3 and so on.
                        if (String.IsNullOrEmpty(Parent.Sign[4]))
                        {
                            Parent.Sign[4] = "1";
                        }
                        else
                        {
                            Parent.Sign[4] = (Int32.Parse(Parent.Sign[4]) + 1).ToString();
                        }
                        // With a container ID of stringPaging1, the second pagingno gets the ID
                        // stringPaging1PagingNo2, which stays unique within the container because
                        // the counter only grows.
                        IN.ID = Parent.ID + "PagingNo" + Parent.Sign[4];

                        // Only the first character is uppercased for the method name, e.g.
                        // StringPaging1PagingNo2, while the fields keep the ID, as in
                        // _stringPaging1PagingNo2BeginNo.
                        String ClassName = IN.ID.Substring(0, 1).ToUpper() + IN.ID.Substring(1, IN.ID.Length - 1);

                        OUT.BodyText.Append("            this." + ClassName + "(result);\r\n");
                        OUT.ExtraText.Append("        private void " + ClassName + "(System.Text.StringBuilder result)\r\n");
                        OUT.ExtraText.Append("        {\r\n");
                        OUT.FieldDeclarations.Append("        private int _" + IN.ID + "BeginNo;\r\n");
                        OUT.FieldDeclarations.Append("        private int _" + IN.ID + "EndNo;\r\n");

                        String Count = "";
                        String Index = "";

                        String count = "";
                        String index = "";

                        // These stay true when an attribute is absent, because the defaults 10 and
                        // 5 are plain integers; a given attribute sets them by whether its text is
                        // an integer.
                        Boolean IsExistCount = true;
                        Boolean IsExistIndex = true;

                        if (IN.GetNotEmptyAttribute(ref Count, "count"))
                        {
                            IsExistCount = TagExpander.IsInteger(Count);
                            count = IN.Owner.ToArithmeticExpression(Count, IN.Parent).ToString();
                        }
                        else
                        {
                            count = "10";
                        }

                        if (IN.GetNotEmptyAttribute(ref Index, "index"))
                        {
                            IsExistIndex = TagExpander.IsInteger(Index);
                            index = IN.Owner.ToArithmeticExpression(Index, IN.Parent).ToString();
                        }
                        else
                        {
                            index = "5";
                        }

                        // For count 10 and index 5: with 20 pages and page 8, 8 + 5 < 20, so Begin
                        // = 8 - 4 = 4 and End = 4 + 9 = 13; on page 18, 18 + 5 is not below 20, so
                        // End = 20 and Begin = 11; on page 3 the window is 1 to 10; with 7 pages
                        // it is 1 to 7.
                        OUT.ExtraText.Append("            if (this._" + Parent.ID + ".PageCount > " + count + ")\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                if (this._" + Parent.ID + ".PageNo > " + index + ")\r\n");
                        OUT.ExtraText.Append("                {\r\n");
                        // When both values are integer literals the difference is computed now and
                        // emitted as a number, e.g. 10 and 5 give "PageNo + 5"; otherwise the
                        // subtraction is left to the generated code.
                        if (IsExistCount == true && IsExistIndex == true)
                        {
                            OUT.ExtraText.Append("                    if (this._" + Parent.ID + ".PageNo + " + (Int32.Parse(count) - Int32.Parse(index)) + " < this._" + Parent.ID + ".PageCount)\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("                    if (this._" + Parent.ID + ".PageNo + (" + count + " - " + index + ") < this._" + Parent.ID + ".PageCount)\r\n");
                        }
                        OUT.ExtraText.Append("                    {\r\n");

                        // The same folding applies to Begin = PageNo - (index - 1), which puts the
                        // current page at position index in the window; with index 5 and page 8,
                        // Begin is 4 and page 8 is fifth.
                        if (IsExistIndex == true)
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "BeginNo = this._" + Parent.ID + ".PageNo - " + (Int32.Parse(index) - 1) + ";\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "BeginNo = this._" + Parent.ID + ".PageNo - (" + index + " - 1);\r\n");
                        }

                        // End = Begin + (count - 1) makes the window exactly count pages wide.
                        if (IsExistCount == true)
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "EndNo = this._" + IN.ID + "BeginNo + " + (Int32.Parse(count) - 1) + ";\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "EndNo = this._" + IN.ID + "BeginNo + (" + count + " - 1);\r\n");
                        }

                        OUT.ExtraText.Append("                    }\r\n");
                        OUT.ExtraText.Append("                    else\r\n");
                        OUT.ExtraText.Append("                    {\r\n");
                        // Near the last page the window is pinned to end on PageCount and reaches
                        // back count pages.
                        OUT.ExtraText.Append("                        this._" + IN.ID + "EndNo = this._" + Parent.ID + ".PageCount;\r\n");

                        if (IsExistCount == true)
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "BeginNo = this._" + IN.ID + "EndNo - " + (Int32.Parse(count) - 1) + ";\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("                        this._" + IN.ID + "BeginNo = this._" + IN.ID + "EndNo - (" + count + " - 1);\r\n");
                        }

                        OUT.ExtraText.Append("                    }\r\n");
                        OUT.ExtraText.Append("                }\r\n");
                        OUT.ExtraText.Append("                else\r\n");
                        OUT.ExtraText.Append("                {\r\n");
                        // When the current page is not past index, the window starts at page 1 and
                        // spans count pages.
                        OUT.ExtraText.Append("                    this._" + IN.ID + "BeginNo = 1;\r\n");
                        OUT.ExtraText.Append("                    this._" + IN.ID + "EndNo = " + count + ";\r\n");
                        OUT.ExtraText.Append("                }\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            else\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        // With no more pages than count, every page from 1 to PageCount is in the
                        // window.
                        OUT.ExtraText.Append("                this._" + IN.ID + "BeginNo = 1;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "EndNo = this._" + Parent.ID + ".PageCount;\r\n");
                        OUT.ExtraText.Append("            }\r\n");

                        // The inner content, compiled with this element as its context, is emitted
                        // only when there are at least two pages, so a single page renders none of
                        // it.
                        OUT.ExtraText.Append("            if (this._" + Parent.ID + ".PageCount > 1)\r\n");
                        OUT.ExtraText.Append("            {\r\n");

                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("        }\r\n\r\n");

                        OUT.Handled = true;
                        OUT.Finished = true;
                        return;
                    }
                }
            }
        }
    }
}
