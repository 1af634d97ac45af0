/*
 * Compiles a when element inside a choose into guarded code. The branch runs only while the
 * choose's _<id>IsBreak flag is false and its test holds, and it then sets the flag so later
 * branches of the same choose are skipped.
 */
using System.Linq;

namespace LordaTor.EQMLCompiler
{
    class When
    {

        public void Compile(LordaTor.EQMLCompiler.InCompileElement IN, LordaTor.EQMLCompiler.CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "when")
            {
                //从自己的上方寻找最近的父级元素
                for (InCompileElement parent = IN.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent.Name == "choose")
                    {
                        string test = IN.GetAttribute("test");
                        if (string.IsNullOrEmpty(test) == false)
                        {

                            OUT.BodyText.Append("            if (this._" + parent.ID + "IsBreak == false)\r\n");
                            OUT.BodyText.Append("            {\r\n");
                            // The test is translated in the context of the when's parent element.
                            OUT.BodyText.Append("            if (" + IN.Owner.ToExpression(test, IN.Parent) + ")\r\n");
                            OUT.BodyText.Append("            {\r\n");
                            OUT.BodyText.Append("            this._" + parent.ID + "IsBreak = true;\r\n");


                            OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                            OUT.BodyText.Append("            }\r\n");
                            OUT.BodyText.Append("            }\r\n");
                        }
                        // A when with an empty or missing test emits nothing but still counts as
                        // handled.
                        OUT.Finished = true;
                        OUT.Handled = true;
                        return;
                    }
                }
            }

        }
    }
}
