/*
 * Compiles a controlbody element by appending its compiled inner template directly to the body
 * text, with no wrapper code of its own.
 */
namespace LordaTor.EQMLCompiler
{
    class ControlBody
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "controlbody")
            {
                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                    OUT.Handled = true;
                    OUT.Finished = true;
            }
        }
    }
}
