/*
 * Compiles a subtext element into a private generated method that collects its inner content and,
 * when a length attribute is present, shortens it with LordaTor.Text.Subtext. The element's own
 * spot in the body gets only a call to that method. Ids come from the id attribute or the counter
 * No, and each one is recorded in the owner's UsedIds.
 */
using System;
using System.Linq;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    class Subtext
    {
        /// <summary>
        /// Counter shared by every Compile call on this instance; it only grows, so generated ids
        /// keep rising across elements.
        /// </summary>
        public int No = 0;


        public void Compile(LordaTor.EQMLCompiler.InCompileElement IN, LordaTor.EQMLCompiler.CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "subtext")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id") == false)
                {
                    //如果没有给id属性，则自动创建
                    do
                    {
                        // Example: with No at 0 and subtext1 already used, the loop runs twice and
                        // leaves ID as 2.
                        No += 1;
                        IN.ID = No.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("subtext" + IN.ID));
                }
                else
                {
                    //如果定义了id属性，但已经存在了标签，则自动给id标签加上编号。
                    if (IN.Owner.UsedIds.Contains("subtext" + IN.ID.ToLower()))
                    {
                        // An explicit id that is already taken is replaced entirely by the next
                        // free number, not suffixed.
                        do
                        {
                            No += 1;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("subtext" + IN.ID));
                    }
                }
                string FunctionName = "Subtext" + IN.ID;
                // FunctionName keeps the bare id, while ID gains the subtext prefix and its
                // lowercased form goes into UsedIds.
                IN.ID = "subtext" + IN.ID;

                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                OUT.BodyText.Append("            result.Append(this." + FunctionName + "());\r\n");

                string lengthcode = IN.GetAttribute("length");
                string length = "";
                if (string.IsNullOrEmpty(lengthcode) == false)
                {
                    length = IN.Owner.ToArithmeticExpression(lengthcode, IN.Parent).ToString();
                }
                string moretextcode = IN.GetAttribute("moretext");
                string moretext = "";
                if (string.IsNullOrEmpty(moretextcode))
                {
                    // Without moretext the generated call receives an empty string literal.
                    moretext = "\"\"";
                }
                else
                {
                    moretext = IN.Owner.ToStringExpression(moretextcode, IN.Parent);
                }
                OUT.ExtraText.Append("        private string " + FunctionName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");

                // Inner content is compiled with this element as parent, so its code appends to
                // the local result of the generated method.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                if (string.IsNullOrEmpty(lengthcode) == false)
                {
                    OUT.ExtraText.Append("            return LordaTor.Text.Subtext(result.ToString(), 0, " + length + ", " + moretext + ");\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            return result.ToString();\r\n");
                }
                OUT.ExtraText.Append("        }\r\n\r\n");
                OUT.Finished = true;
                OUT.Handled = true;
            }
        }
    }
}
