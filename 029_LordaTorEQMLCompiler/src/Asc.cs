/*
 * Generates code for asc elements that sit in an order element inside a query element such as
 * selecttop, datatable or datapaging. Compile emits an if-block whose inner EQML runs only when
 * the query's current order column is the one named in order's by attribute and the order is
 * ascending. String answers {$url} inside such an asc element with a GetUrl call that carries that
 * column followed by " desc". Both methods climb Parent links and act on the nearest matching
 * ancestors.
 */
using System;
using LordaTor.IOUtility;


namespace LordaTor.EQMLCompiler
{
    // the asc() function.
    internal class Asc
    {
        /// <summary>
        /// Walks from the parent up to the nearest order ancestor, then from there up to the
        /// nearest query element; without either, the output is left unclaimed for other handlers.
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "asc")
            {
                InCompileElement e = IN.Parent;
                while (e != null)
                {
                    // order element.
                    if (e.Name == "order")
                    {
                        // grand element.
                        InCompileElement e1 = e.Parent;
                        while (e1 != null)
                        {
                            if (e1.Name == "selecttop" || e1.Name == "selectpaging" || e1.Name == "readtop" || e1.Name == "readpaging" || e1.Name == "datatable" || e1.Name == "datapaging")
                            {
                                string orderByValue = "";
                                if (e.GetNotEmptyAttribute(ref orderByValue, "by"))
                                {
                                    // Only the first space-separated word of by is the column:
                                    // by="Name desc" gives Name, which is compared in lowercase as
                                    // name.
                                    orderByValue = orderByValue.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    // The emitted test reads two fields of the generated class
                                    // named from the query's ID; for ID list1 it is
                                    // this._list1OrderColumnName == "name" &&
                                    // this._list1OrderIsAsc.
                                    OUT.BodyText.Append("            if (this._" + e1.ID + "OrderColumnName == \"" + orderByValue.ToLower() + "\" && this._" + e1.ID + "OrderIsAsc)\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                    OUT.BodyText.Append("            }\r\n");
                                }

                                // The element is claimed even when by is empty, and then nothing
                                // is emitted.
                                OUT.Handled = true;
                                OUT.Finished = true;
                                break;
                            }
                            e1 = e1.Parent;
                        }
                        break;
                    }
                    e = e.Parent;
                }
            }
        }

        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            // grand element.
            InCompileElement e = IN.Element;
            // {$url} is under ...
            if (IN.TagName == "{$url}")
            {
                while (e != null)
                {
                    // asc element.
                    if (e.Name == "asc")
                    {
                        // order element.
                        InCompileElement e1 = e.Parent;
                        while (e1 != null)
                        {
                            if (e1.Name == "order")
                            {
                                // grand element.
                                InCompileElement e2 = e1.Parent;
                                while (e2 != null)
                                {
                                    if (e2.Name == "selecttop" || e2.Name == "selectpaging" || e2.Name == "readtop" || e2.Name == "readpaging" || e2.Name == "datatable" || e2.Name == "datapaging")
                                    {
                                        string orderByValue = "";
                                        // If by is empty at this query element, the search climbs
                                        // on to higher query elements and then to higher order
                                        // ancestors instead of stopping.
                                        if (e1.GetNotEmptyAttribute(ref orderByValue, "by"))
                                        {
                                            orderByValue = orderByValue.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
                                            // The replacement is C# text: for SID list1 and
                                            // by="Name" it is this.GetUrl("list1order", "Name
                                            // desc"), keeping the attribute's original case.
                                            OUT.Replacement = "this.GetUrl(\"" + e2.SID + "order\", \"" + orderByValue + " desc\")";
                                            OUT.IsReplaced = true;
                                            OUT.StopProcessing = true;
                                            return;
                                        }
                                    }
                                    e2 = e2.Parent;
                                }
                            }
                            e1 = e1.Parent;
                        }
                        break;
                    }
                    e = e.Parent;
                }
            }
        }
    }
}
