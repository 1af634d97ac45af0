/*
 * Compiles an htmltotext element into a private method that renders the inner template into its
 * own StringBuilder and returns LordaTor.Text.HtmlToText of that text. The page body appends the
 * returned string at the element's place. IDs come from the id attribute or from the instance's No
 * counter, and are registered in UsedIds as htmltotext plus the ID in lowercase.
 */
using System;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// Html到文本解析編譯器。
    /// 函式編號按整個頁面的編號順序在各個函式之間跳躍。
    /// </summary>
    class HtmlToText
    {
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "htmltotext")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id") == true)
                {
                    // An id already in UsedIds is replaced with the next free number, the same way as
                    // in DataPaging.
                    if (IN.Owner.UsedIds.Contains("htmltotext" + IN.ID.ToLower()) == true)
                    {
                        do { No++; IN.ID = No.ToString(); }
                        while (IN.Owner.UsedIds.Contains("htmltotext" + IN.ID) == true);
                    }
                }
                else
                {
                    do { No++; IN.ID = No.ToString(); }
                    while (IN.Owner.UsedIds.Contains("htmltotext" + IN.ID) == true);
                }
                string methodID = "HtmlToText" + IN.ID;
                IN.ID = "htmlToText" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                OUT.BodyText.Append("            result.Append(this." + methodID + "());\r\n");

                OUT.ExtraText.Append("        private string " + methodID + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // The local is named result like the page's builder, so the compiled inner body
                // written next appends here and not to the page output.
                OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.ExtraText.Append("            return LordaTor.Text.HtmlToText(result.ToString());\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
