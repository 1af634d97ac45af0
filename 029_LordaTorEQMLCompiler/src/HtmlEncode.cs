/*
 * Compiles an htmlencode element into a separate private method of the generated class. That
 * method renders the element's content into its own StringBuilder and returns it encoded with
 * System.Web.HttpUtility.HtmlEncode, while the main body only appends the method's result. The
 * element's ID is made unique with the same collision loop used for for elements.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// htmlencode
    /// </summary>
    internal class HtmlEncode
    {
        #region
        /// <summary>
        /// Numbering state shared by all htmlencode elements compiled through this instance, raised
        /// until htmlencode plus the number is unused.
        /// </summary>
        public Int32 No;
        #endregion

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
            //id
            if (IN.Name == "htmlencode")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("htmlencode" + IN.ID.ToLower()))
                    {
                        do
                        {
                            this.No++;
                            IN.ID = this.No.ToString();
                        } while (IN.Owner.UsedIds.Contains("htmlencode" + IN.ID));
                    }
                }
                else
                {
                    do
                    {
                        this.No++;
                        IN.ID = this.No.ToString();
                    } while (IN.Owner.UsedIds.Contains("htmlencode" + IN.ID));
                }
                // For number 2 the generated method is HtmlEncode2, while the element keeps ID
                // htmlEncode2 and registers htmlencode2.
                string ID = "HtmlEncode" + IN.ID;
                IN.ID = "htmlEncode" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                OUT.BodyText.Append("            result.Append(this." + ID + "());\r\n");
                OUT.ExtraText.Append("        private string " + ID + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");
                // Content is compiled inside the generated method, so the encoding is applied to
                // everything the inner elements append.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            return System.Web.HttpUtility.HtmlEncode(result.ToString());\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
        #endregion
    }
}
