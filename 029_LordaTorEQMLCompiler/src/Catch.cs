/*
 * Compiles a catch element nested in a try element into text stored on the catch's parent, and
 * maps {$message} to the exception message expression.
 */
using System;
using System.Text;
using LordaTor.IOUtility;

namespace LordaTor.EQMLCompiler
{
    // for the catch element.
    internal class Catch
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "catch")
            {
                InCompileElement e = IN.Parent;
                while (e != null)
                {
                    if (e.Name == "try")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        IN.Processor.ResolvePlaceholders(sb);
                        // The compiled text, with placeholders already resolved, goes into the
                        // immediate parent's Replace[0]; nothing is appended to the output.
                        IN.Parent.Replace[0] = sb.ToString();
                        break;
                    }
                    e = e.Parent;
                }
                // Claimed even without a try ancestor, so a stray catch produces no code.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            if (IN.TagName == "{$message}")
            {
                // Emits the expression e.Message, which names a variable e in the generated code.
                OUT.Replacement = "e.Message";
                OUT.IsReplaced = true;
                OUT.StopProcessing = true;
            }
        }
    }
}
