/*
 * Handles execute elements by appending their inner EQML, compiled as C# code against the parent
 * element, to the body text and claiming the output.
 */
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    // for the execute element.
    internal class Execute
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "execute")
            {
                OUT.BodyText.Append(IN.Owner.CompileCSharpCode(IN.InnerEQML, IN.Parent));
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
