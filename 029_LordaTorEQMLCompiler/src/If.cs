/*
 * Compiles an if element into a C# if block whose condition is the test attribute run through the
 * owner's expression converter, with the inner markup compiled between the braces.
 */
namespace LordaTor.EQMLCompiler
{
    class If
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) { return; }
            if (IN.Name == "if")
            {
                string test = IN.GetAttribute("test");
                // With no test, nothing is emitted, not even the inner content, yet the element
                // still counts as handled.
                if (!string.IsNullOrEmpty(test))
                {
                    OUT.BodyText.Append("            if (" + IN.Owner.ToExpression(test, IN.Parent) + ")\r\n");
                    OUT.BodyText.Append("            {\r\n");
                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                    OUT.BodyText.Append("            }\r\n");
                }
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
