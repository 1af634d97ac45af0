/*
 * Compiles a default element nested in an order element, which is itself nested in a selecttop,
 * selectpaging, readtop, readpaging, datatable or datapaging element. Compile emits the inner
 * markup straight into the body, wrapped in a runtime test that the outer element's current order
 * column differs from the order's by column. String resolves {$url} under a default to a GetUrl
 * call that pairs the outer element's SID plus "order" with the order's by value. Both walk Parent
 * links, using the nearest order and then the nearest listed element above it.
 */
using System;
using System.Security.Cryptography;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    class Default
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "default")
            {
                // The search starts at the parent, and only the first order ancestor is used: the
                // loop breaks after it whether or not a listed element is found above.
                InCompileElement IL_EX = IN.Parent;
                while (IL_EX != null)
                {
                    if (IL_EX.Name == "order")
                    {
                        InCompileElement il_order = IL_EX;
                        IL_EX = IL_EX.Parent;
                        while (IL_EX != null)
                        {
                            if (IL_EX.Name == "selecttop" || IL_EX.Name == "selectpaging" || IL_EX.Name == "readtop" || IL_EX.Name == "readpaging" || IL_EX.Name == "datatable" || IL_EX.Name == "datapaging")
                            {
                                string il_by = "";
                                // Only the first space-separated word of by is compared,
                                // lowercased; by="Price DESC" becomes a test against "price".
                                if (il_order.GetNotEmptyAttribute(ref il_by, "by"))
                                {
                                    il_by = il_by.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    // The generated test reads an OrderColumnName field on the
                                    // listed element, so the inner markup runs only when that
                                    // column is not the current sort.
                                    OUT.BodyText.Append("            if (this._" + IL_EX.ID + "OrderColumnName != \"" + il_by.ToLower() + "\")\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                    OUT.BodyText.Append("            }\r\n");
                                }

                                // Handled and Finished are set even when by is empty, and then
                                // nothing is emitted.
                                OUT.Handled = true;
                                OUT.Finished = true;
                                break;
                            }
                            IL_EX = IL_EX.Parent;
                        }
                        // When no listed element sits above the order, nothing is marked handled,
                        // and the element is left for other handlers.
                        break;
                    }
                    IL_EX = IL_EX.Parent;
                }
            }
        }

        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement IL_EX = IN.Element;
            switch (IN.TagName)
            {
                // The tag resolves only when the element or an ancestor is a default, and the
                // first default found ends the search.
                case "{$url}":
                    while (IL_EX != null)
                    {
                        if (IL_EX.Name == "default")
                        {
                            IL_EX = IL_EX.Parent;
                            while (IL_EX != null)
                            {
                                if (IL_EX.Name == "order")
                                {
                                    // Unlike Compile, by is used whole and not lowercased, so
                                    // "Price DESC" is passed as is.
                                    string il_by = IL_EX.GetAttribute("by");

                                    IL_EX = IL_EX.Parent;
                                    while (IL_EX != null)
                                    {
                                        if (IL_EX.Name == "selecttop" || IL_EX.Name == "selectpaging" || IL_EX.Name == "readtop" || IL_EX.Name == "readpaging" || IL_EX.Name == "datatable" || IL_EX.Name == "datapaging")
                                        {
                                            // For example, under a datatable with SID datatable1
                                            // and by="price", this gives
                                            // this.GetUrl("datatable1order", "price").
                                            OUT.Replacement = "this.GetUrl(\"" + IL_EX.SID + "order\", \"" + il_by + "\")";
                                            OUT.IsReplaced = true;
                                            OUT.StopProcessing = true;
                                            break;
                                        }
                                        IL_EX = IL_EX.Parent;
                                    }                                    
                                    break;
                                }
                                IL_EX = IL_EX.Parent;
                            }
                            break;
                        }
                        IL_EX = IL_EX.Parent;
                    }
                    break;
            }
        }
    }
}
