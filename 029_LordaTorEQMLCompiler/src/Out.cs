/*
 * Turns an out element into one generated statement that appends its inner markup, converted to a
 * C# expression, to the result builder.
 */
using System.Linq;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 編譯時所建立的元素
    /// </summary>
    internal class Out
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

            if (IN.Name == "out")
            {
                // IN.Parent is the conversion context, so placeholder tags in the markup bind to
                // enclosing elements, not to this one.
                OUT.BodyText.Append("            result.Append(" + IN.Owner.ToExpression(IN.InnerEQML, IN.Parent) + ");\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
