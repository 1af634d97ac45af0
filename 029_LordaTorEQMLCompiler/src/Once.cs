/*
 * Compiles a once element by emitting its inner template only when the nearest control ancestor
 * has Sign[1] equal to "1"; otherwise it emits nothing but still marks the element finished.
 */
namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 只被符合標籤時才被解釋的編譯器。
    /// </summary>
    class Once
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "once")
            {
                for (InCompileElement child = IN.Parent; child != null; child = child.Parent)
                {
                    if (child.Name == "control")
                    {
                        if (child.Sign[1] == "1")
                        {
                            OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                            OUT.Handled = true;
                            OUT.Finished = true;
                        }
                        else
                        {
                            OUT.Handled = true;
                            OUT.Finished = true;
                        }
                        // Without any control ancestor neither flag is set, so other handlers can
                        // still compile the element.
                        return;
                    }
                }
            }
        }
    }
}
