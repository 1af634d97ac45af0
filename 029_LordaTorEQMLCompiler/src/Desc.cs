/*
 * Handles the desc element, which belongs inside an order element that itself sits under a
 * selecttop, selectpaging, readtop, readpaging, datatable or datapaging element. Compile emits
 * generated code that runs the desc content only when that data element's current sort is the
 * order's column in descending direction. It does this by testing the OrderColumnName and
 * OrderIsAsc fields that the order handler declares. String replaces the {$url} tag inside a desc
 * with a GetUrl call that carries the data element's order query-string key. On success, both
 * methods set the finished or stop flags so that later handlers leave the element alone.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// desc
    /// </summary>
    internal class Desc
    {
        #region
        /// <summary>
        /// 编译
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // Once another handler has set Finished, this handler emits nothing, so no element is
            // compiled twice.
            if (OUT.Finished)
            {
                return;
            }
            //by
            if (IN.Name == "desc")
            {
                //检查parent
                for (var p1 = IN.Parent; p1 != null; p1 = p1.Parent)
                {
                    // Only the nearest order ancestor is examined: the return after the inner loop
                    // ends the search whether or not a data element was found above it.
                    if (p1.Name == "order")
                    {
                        for (var p2 = p1.Parent; p2 != null; p2 = p2.Parent)
                        {
                            // The first ancestor of the order that is one of these data elements
                            // supplies the ID used in the generated field names.
                            if (p2.Name == "selecttop" ||
                                p2.Name == "selectpaging" ||
                                p2.Name == "readtop" ||
                                p2.Name == "readpaging" ||
                                p2.Name == "datatable" ||
                                p2.Name == "datapaging")
                            {
                                string by = "";
                                // The by attribute is read from the order, not from the desc, and
                                // only its first space-separated word is kept, so by="Price desc"
                                // becomes Price.
                                if (p1.GetNotEmptyAttribute(ref by, "by"))
                                {
                                    by = by.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries)[0];
                                    // For ID list1 and column Price this emits if
                                    // (this._list1OrderColumnName == "price" &&
                                    // this._list1OrderIsAsc == false). The column is lowercased
                                    // because the order handler's generated code stores the sort
                                    // column lowercased.
                                    OUT.BodyText.Append("            if (this._" + p2.ID + "OrderColumnName == \"" + by.ToLower() + "\" && this._" + p2.ID + "OrderIsAsc == false)\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    // The desc body is compiled with this element as parent, so
                                    // tags inside it resolve against the desc first.
                                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                    OUT.BodyText.Append("            }\r\n");
                                }
                                // The element counts as handled even when by is empty, and in that
                                // case its content produces no output.
                                OUT.Handled = true;
                                OUT.Finished = true;
                                return;
                            }
                        }
                        return;
                    }
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// 字符串
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }
            // Walks from the element holding the tag up through its ancestors, so a tag nested
            // anywhere inside a desc is matched by the nearest desc.
            for (InCompileElement cursor = IN.Element; cursor != null; cursor = cursor.Parent)
            {
                switch (IN.TagName)
                {
                    case "{$url}":
                        if (cursor.Name == "desc")
                        {
                            for (var p1 = cursor.Parent; p1 != null; p1 = p1.Parent)
                            {
                                if (p1.Name == "order")
                                {
                                    for (var p2 = p1.Parent; p2 != null; p2 = p2.Parent)
                                    {
                                        if (p2.Name == "selecttop" ||
                                            p2.Name == "selectpaging" ||
                                            p2.Name == "readtop" ||
                                            p2.Name == "readpaging" ||
                                            p2.Name == "datatable" ||
                                            p2.Name == "datapaging")
                                        {
                                            //p1 by
                                            string by = "";
                                            if (p1.GetNotEmptyAttribute(ref by, "by"))
                                            {
                                                by = by.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries)[0];
                                                // Unlike Compile, the column keeps its case here.
                                                // With SID s1 and by Price the replacement is
                                                // this.GetUrl("s1order", "Price"), using the same
                                                // query-string key the order handler registers.
                                                OUT.Replacement = "this.GetUrl(\"" + p2.SID + "order\", \"" + by + "\")";
                                                OUT.IsReplaced = true;
                                                OUT.StopProcessing = true;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            // Reaching the nearest desc ends the search even when no replacement
                            // was made. Other ancestors fall through to the break and the walk
                            // continues.
                            return;
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
