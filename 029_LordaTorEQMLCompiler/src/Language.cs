using System;
using System.Text;
using LordaTor;

namespace LordaTor.EQMLCompiler
{
    /*
     * <language source = "LordaTor" dest="SystemInformation">
     *      .....
     * </language>
     * 
     * 編譯為
     * 
     * result.Append(this.Language1());
     * 
     * private string Language1()
     * {
     *      System.Text.StringBuilder result = new System.Text.StringBuilder();
     *      
     *      .....
     *      
     *      return LordaTor.Language.GetValue(source, dest, result.ToString());
     * }
     */
    class Language
    {
        /// <summary>
        /// Counter for generated ids; it only grows, so repeated numbers are skipped via the
        /// UsedIds check.
        /// </summary>
        public Int32 No;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished == true)
            {
                return;
            }

            if (IN.Name == "language")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id") == true)
                {
                    // A clashing user id is replaced with a number; the check uses the lowercase
                    // form because UsedIds holds lowercase entries.
                    if (IN.Owner.UsedIds.Contains("language" + IN.ID.ToLower()) == true)
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("language" + IN.ID) == true);
                    }
                }
                else
                {
                    do
                    {
                        No++;
                        IN.ID = No.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("language" + IN.ID) == true);
                }

                String ClassName = "Language" + IN.ID;
                IN.ID = "language" + IN.ID;

                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                String Source = IN.GetAttribute("source");
                if (String.IsNullOrEmpty(Source))
                {
                    // A missing source or dest is passed as the empty string literal, so the
                    // generated call always gets three arguments.
                    Source = "\"\"";
                }
                else
                {
                    // A given attribute goes through ToStringExpression, which turns it into a C# expression
                    // for the parent's context rather than a literal.
                    Source = IN.Owner.ToStringExpression(Source, IN.Parent);
                }

                String Dest = IN.GetAttribute("dest");
                if (String.IsNullOrEmpty(Dest))
                {
                    Dest = "\"\"";
                }
                else
                {
                    Dest = IN.Owner.ToStringExpression(Dest, IN.Parent);
                }

                OUT.BodyText.Append("            result.Append(this." + ClassName + "());\r\n");

                OUT.ExtraText.Append("        private string " + ClassName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // The block gets its own local builder, shadowing the outer result, so only its
                // inner output is passed to GetValue for translation.
                OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");

                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                // The translated text is returned, and the caller appends it to the outer result.
                OUT.ExtraText.Append("            return LordaTor.Language.GetValue(" + Source + ", " + Dest + ", result.ToString());\r\n");

                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
