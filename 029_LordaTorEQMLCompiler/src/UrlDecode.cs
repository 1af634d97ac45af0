/*
 * Compiles a urldecode element into a private generated method that renders the inner markup into
 * its own builder and returns it URL-decoded, plus a body statement that appends the decoded text
 * to the outer result. Each element gets an ID tracked in UsedIds: the given id is kept unless it
 * is taken, otherwise No counts upward to the first free number.
 */
using System;
using System.Linq;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 編譯時所建立的元素
    /// </summary>
    internal class UrlDecode
    {
        //待命編號，未指定ID時使用
        public int No = 0;

        /// <summary>
        /// 編譯
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            //若 EQML 標籤是 urldecode
            if (IN.Name == "urldecode")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    // The check lowercases the id, and UsedIds stores lowercase keys, so "Foo" and
                    // "foo" collide; an id that is not taken keeps its case in the method name.
                    if (IN.Owner.UsedIds.Contains("urldecode" + IN.ID.ToLower()))
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        } while (IN.Owner.UsedIds.Contains("urldecode" + IN.ID));
                    }
                }
                else
                {
                    //尋找還沒被用到的 ID
                    do
                    {
                        No++;
                        IN.ID = No.ToString();
                    } while (IN.Owner.UsedIds.Contains("urldecode" + IN.ID));
                }

                string methodName = "UrlDecode" + IN.ID;
                // An id of "3" gives method UrlDecode3 and the UsedIds key "urldecode3".
                IN.ID = "urlDecode" + IN.ID;

                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                OUT.BodyText.Append("            result.Append(this." + methodName + "());\r\n");

                OUT.ExtraText.Append("        private string " + methodName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // This local result shadows the caller's builder, so the inner code's Append calls
                // write here and are decoded together as one string.
                OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            return System.Web.HttpUtility.UrlDecode(result.ToString());\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
