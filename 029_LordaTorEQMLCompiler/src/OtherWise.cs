/*
 * Compiles an otherwise element inside a choose element into a guarded block of generated C#. The
 * nearest choose ancestor supplies the ID of a break flag, and the element's inner markup is
 * compiled inside a check on that flag. With no choose ancestor nothing is emitted, and OUT is
 * left unhandled.
 */
using System.Linq;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 編譯時所建立的元素
    /// </summary>
    internal class OtherWise
    {
        /// <summary>
        /// 編譯
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            //若 EQML 標籤是 otherwise
            //且找到有 choose 父元素
            if (IN.Name == "otherwise")
            {
                //尋找 choose 父元素
                for (InCompileElement temp = IN.Parent; temp != null; temp = temp.Parent)
                {
                    if (temp.Name == "choose")
                    {
                        // The flag name is built from the choose element's ID, so a choose with ID
                        // x yields this._xIsBreak; the block runs only while that flag is false at
                        // run time.
                        OUT.BodyText.Append("            if (this._" + temp.ID + "IsBreak == false)\r\n");
                        OUT.BodyText.Append("            {\r\n");
                        OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        OUT.BodyText.Append("            }\r\n");

                        OUT.Handled = true;
                        OUT.Finished = true;

                        return;
                    }
                }
            }
        }
    }
}
