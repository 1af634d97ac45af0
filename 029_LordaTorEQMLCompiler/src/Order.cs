/*
 * Compiles an order element, which sets up sorting for its nearest enclosing selecttop,
 * selectpaging, readtop, readpaging, datatable or datapaging element. It takes the first word of
 * the by attribute as the column. For the select kinds it also registers the database connection
 * and adds that column to the parent's select text in Replace[0]. Once per parent it fills
 * Replace[1] with generated code that reads the sort from the query string into the
 * OrderColumnName and OrderIsAsc fields, which the desc handler's generated code then tests. The
 * order's own content is compiled straight into the body.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// order
    /// </summary>
    internal class Order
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
            //by
            if (IN.Name == "order")
            {
                //检查parent
                for (var parent = IN.Parent; parent != null; parent = parent.Parent)
                {
                    // The first ancestor of one of these kinds is the element being sorted.
                    if (parent.Name == "selecttop" ||
                        parent.Name == "selectpaging" ||
                        parent.Name == "readtop" ||
                        parent.Name == "readpaging" ||
                        parent.Name == "datatable" ||
                        parent.Name == "datapaging")
                    {
                        //取得by
                        string by = "";
                        // With an empty by the loop just moves on to further ancestors; since by
                        // stays empty, the element ends unhandled.
                        if (IN.GetNotEmptyAttribute(ref by, "by"))
                        {
                            by = by.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries)[0];
                            if (parent.Name == "selecttop" || parent.Name == "selectpaging")
                            {
                                //取得数据库连接
                                string connection = IN.Owner.ConnectionNames[0];
                                // The parent's connection attribute, if present, overrides the
                                // default of the owner's first connection name, and the lowercased
                                // name is added to UsedConnections only once.
                                parent.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                if (!IN.Owner.UsedConnections.Contains(connection))
                                {
                                    IN.Owner.UsedConnections.Add(connection);
                                }
                                //替换
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], by);
                            }
                            // Replace[1] is built only while it is empty, so several order
                            // elements under one parent declare the sort fields and read the query
                            // string just once.
                            if (string.IsNullOrEmpty(parent.Replace[1]))
                            {
                                // Registers the query-string key SID plus order, for example
                                // s1order, the same key the desc handler passes to GetUrl.
                                if (!IN.Owner._UsedQueryStringStringList.Contains(parent.SID + "order"))
                                {
                                    IN.Owner._UsedQueryStringStringList.Add(parent.SID + "order");
                                }
                                OUT.FieldDeclarations.Append("        private string _" + parent.ID + "OrderColumnName;\r\n");
                                OUT.FieldDeclarations.Append("        private bool _" + parent.ID + "OrderIsAsc;\r\n");
                                parent.Replace[1] = "            if (this.QueryString" + parent.SID + "order != null)\r\n";
                                parent.Replace[1] += "            {\r\n";
                                parent.Replace[1] += "                this._" + parent.ID + "Order = this.QueryString" + parent.SID + "order.ToString();\r\n";
                                parent.Replace[1] += "                this._" + parent.ID + "Order = System.Web.HttpUtility.UrlDecode(this._" + parent.ID + "Order);\r\n";
                                parent.Replace[1] += "            }\r\n";
                                parent.Replace[1] += "            if (string.IsNullOrEmpty(this._" + parent.ID + "Order) == false)\r\n";
                                parent.Replace[1] += "            {\r\n";
                                // Only the first comma-separated sort term is read: for "Price
                                // desc,Name" the parts are Price and desc.
                                parent.Replace[1] += "                string[] firstOrder = this._" + parent.ID + "Order.Split(new char[] { ',' }, System.StringSplitOptions.None)[0].Split(new char[] { ' ' }, System.StringSplitOptions.None);\r\n";
                                parent.Replace[1] += "                this._" + parent.ID + "OrderColumnName = firstOrder[0].ToLower();\r\n";
                                // A term without a direction counts as ascending, so Price alone
                                // gives price and true, while Price desc gives price and false.
                                parent.Replace[1] += "                this._" + parent.ID + "OrderIsAsc = firstOrder.Length == 1 || firstOrder[1] == \"asc\";\r\n";
                                parent.Replace[1] += "            }\r\n";
                                if (parent.Name == "selecttop" || parent.Name == "selectpaging")
                                {
                                    // For select kinds the generated code also passes the order
                                    // text through SqlString.FormatOrder together with the
                                    // connection's type.
                                    parent.Replace[1] += "            this._" + parent.ID + "Order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type, this._" + parent.ID + "Order);\r\n";
                                }
                            }
                            // Content is compiled with the order as parent, which is how desc
                            // elements inside it find their order.
                            OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                            OUT.Handled = true;
                            OUT.Finished = true;
                            return;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
