/*
 * Compiles a datapaging element into a generated private method, fields and disposal code, and
 * resolves paging tags inside it. Compile picks a unique ID and a query-parameter prefix (SID) and
 * registers both on the Owner. It then writes a call into the body and the method itself into
 * ExtraText, with markers {--replace1--} and {--replace2--}. Arithmetic and String turn tags such
 * as {$pageno} into expressions on the generated _<ID> field of the nearest datapaging ancestor,
 * so they rely on Compile having set that ancestor's ID and SID. The No counter lives on the
 * instance, so numbers keep rising across elements it compiles.
 */
using System;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 數據分頁器。網頁分頁對象。
    /// 函式編號從1開始。
    /// </summary>
    class DataPaging
    {
        /// <summary>
        /// Last number handed out; each new number is pre-incremented from it, so values only grow
        /// across every datapaging compiled by this instance.
        /// </summary>
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // An element already finished by an earlier handler is left untouched.
            if (OUT.Finished) return;

            if (IN.Name == "datapaging")
            {
                // Starts true, so disposal code is emitted unless the isdispose attribute read
                // below turns it off.
                bool isDispose = true;
                string data, order;

                // Missing or empty data and order are handled when the method is written: empty
                // data yields a null field, and empty order yields an empty string.
                data = IN.GetAttribute("data");
                order = IN.GetAttribute("order");

                // Grows the owner's EstimatedLength by ten per character of the inner template.
                IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;

                // Four replacement slots; the method text carries markers for slots 1 and 2, and a
                // nested nodata element writes its else block into slot 2.
                IN.Replace = new string[4];

                IN.Sign = new string[5];
                // With an id, SID is the lowercased id, so id "List" gives SID "list" and query
                // parameter "listpageno"; if "datapaging" + SID is already in UsedIds, the id is
                // replaced by the next free number while SID keeps the id's value.
                if (IN.GetAttribute(ref IN.ID, "id") == true)
                {
                    IN.SID = IN.ID.ToLower();
                    if (IN.Owner.UsedIds.Contains("datapaging" + IN.SID) == true)
                    {
                        // Counts up from No until "datapaging" + number is absent from UsedIds;
                        // with No at 0 and datapaging1 taken, this yields 2.
                        do { No++; IN.ID = No.ToString(); }
                        while (IN.Owner.UsedIds.Contains("datapaging" + IN.ID) == true);
                    }
                }
                else if (IN.Owner.QuerySIDs.Contains("") == false)
                {
                    // While QuerySIDs holds no empty SID, the first id-less paging gets an empty SID, so
                    // its query parameter is plain "pageno".
                    do { No++; IN.ID = No.ToString(); }
                    while (IN.Owner.UsedIds.Contains("datapaging" + IN.ID) == true);
                    IN.SID = "";
                }
                else
                {
                    // Later id-less pagings take a number free in both UsedIds and QuerySIDs and use
                    // "datapaging" + number as SID, e.g. "datapaging2", giving
                    // "datapaging2pageno".
                    do { No++; IN.ID = No.ToString(); }
                    while (IN.Owner.UsedIds.Contains("datapaging" + IN.ID) == true || IN.Owner.QuerySIDs.Contains("datapaging" + IN.ID) == true);
                    IN.SID = "datapaging" + IN.ID.ToLower();
                }
                // From a number or id N, the method is named DataPagingN and the element ID
                // becomes dataPagingN; e.g. number 3 gives method DataPaging3, field _dataPaging3
                // and UsedIds entry datapaging3, the same form the loops above test.
                string methodID = "DataPaging" + IN.ID;
                IN.ID = "dataPaging" + IN.ID;
                // Registering the lowercased ID and the SID here is what makes later datapaging
                // elements under the same Owner pick other values.
                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                IN.Owner.QuerySIDs.Add(IN.SID);

                IN.GetAttribute(ref isDispose, "isdispose");

                // Each SID's "pageno" name is registered once in RequestParameterNames and UrlParameterNames, even when several
                // elements share it.
                if (IN.Owner.RequestParameterNames.Contains(IN.SID + "pageno") == false) IN.Owner.RequestParameterNames.Add(IN.SID + "pageno");
                if (IN.Owner.UrlParameterNames.Contains(IN.SID + "pageno") == false) IN.Owner.UrlParameterNames.Add(IN.SID + "pageno");

                // The body only calls the generated method and passes its own result builder, so
                // the inner template's output lands in the same builder at this position.
                OUT.BodyText.Append("            this." + methodID + "(result);\r\n");

                // Holds the paging object; the tags resolved in Arithmetic and String read
                // PageSize, RowsCount, PageNo, PageCount, PrevPageNo, NextPageNo and
                // Value.Rows.Count from it.
                OUT.FieldDeclarations.Append("        public LordaTor.DataPaging _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");
                // The method goes to ExtraText, outside the body, and takes the page's
                // StringBuilder as result.
                OUT.ExtraText.Append("        private void " + methodID + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // With no data attribute the field is null, so the generated RowsCount check below
                // skips the inner template; otherwise data becomes an expression in the parent's
                // context.
                if (string.IsNullOrEmpty(data) == true) OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n"); else OUT.ExtraText.Append("            this._" + IN.ID + " = " + IN.Owner.ToExpression(data, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(order) == true) OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n"); else OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + IN.Owner.ToStringExpression(order, IN.Parent) + ";\r\n");
                // Marker for Replace[1], placed after the field assignments and before the row
                // check.
                OUT.ExtraText.Append("{--replace1--}");
                // The inner template runs only when the paging object exists and has at least one
                // row.
                OUT.ExtraText.Append("            if (this._" + IN.ID + " != null && this._" + IN.ID + ".RowsCount > 0)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // The inner template is compiled with this element passed as its enclosing
                // element, so paging tags inside it can reach this datapaging by walking Parent.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            }\r\n");
                // Marker for Replace[2], right after the if block's closing brace; nodata fills
                // that slot with an else block, which then pairs with the RowsCount check.
                OUT.ExtraText.Append("{--replace2--}");
                // With isDispose, the object is disposed at the end of each call of the generated
                // method.
                if (isDispose == true)
                {
                    OUT.ExtraText.Append("            if (this._" + IN.ID + " != null)\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + ".Dispose();\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }
                OUT.ExtraText.Append("        }\r\n\r\n");
                // The same disposal is also appended to DisposeCode, and there the field is additionally
                // set to null.
                if (isDispose == true)
                {
                    IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                    IN.Owner.DisposeCode.Append("            {\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
                    IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                    IN.Owner.DisposeCode.Append("            }\r\n");
                }

                // Finished makes the guard at the top of each Compile in these handlers return
                // early for this element.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        /// <summary>
        /// Resolves paging tags to integer-valued C# expressions on the nearest datapaging at or
        /// above IN.Element; each case walks Parent starting from the element itself. When no
        /// datapaging is found nothing is set and StopProcessing stays false, so other handlers may
        /// still take the tag. Example: inside a datapaging with ID dataPaging1, {$pageno} becomes
        /// this._dataPaging1.PageNo.
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            // A tag already resolved by an earlier handler is skipped.
            if (OUT.StopProcessing) return;

            switch (IN.TagName)
            {
                case "{$pagesize}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageSize";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$rowscount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".RowsCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagerowscount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".Value.Rows.Count";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                // {$linecount} and {$pagecount} both resolve to PageCount.
                case "{$linecount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagecount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$prevpageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PrevPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$nextpageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".NextPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the same tags as Arithmetic with ToString() appended, plus URL tags built on the
        /// generated class's GetUrl and the SID parameter name. For example, SID "list" makes
        /// {$firstpageurl} this.GetUrl("listpageno", "1"), and the first id-less paging, whose SID
        /// is empty, makes it this.GetUrl("pageno", "1"). Unknown tags, or tags outside any
        /// datapaging, leave OUT unchanged.
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) return;

            switch (IN.TagName)
            {
                case "{$firstpageurl}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            // The first page is the literal "1", so page numbers in URLs start at
                            // 1.
                            OUT.Replacement = "this.GetUrl(\"" + child.SID + "pageno\", \"1\")";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$prevpageurl}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + child.SID + "pageno\", this._" + child.ID + ".PrevPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$nextpageurl}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + child.SID + "pageno\", this._" + child.ID + ".NextPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$lastpageurl}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            // The last-page URL uses PageCount as the page number.
                            OUT.Replacement = "this.GetUrl(\"" + child.SID + "pageno\", this._" + child.ID + ".PageCount.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagenourl}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            // Passes null as the value, unlike the other URL tags, which pass a
                            // page number.
                            OUT.Replacement = "this.GetUrl(\"" + child.SID + "pageno\", null)";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagenoname}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            // Yields the parameter name as a quoted C# literal, e.g. "listpageno"
                            // with the quotes included in the generated code.
                            OUT.Replacement = "\"" + child.SID + "pageno\"";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagesize}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageSize.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$rowscount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".RowsCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagerowscount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".Value.Rows.Count.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pagecount}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$prevpageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PrevPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$pageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".PageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
                case "{$nextpageno}":
                    for (InCompileElement child = IN.Element; child != null; child = child.Parent)
                    {
                        if (child.Name == "datapaging")
                        {
                            OUT.Replacement = "this._" + child.ID + ".NextPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                    }
                    break;
            }
        }
    }
}
