/*
 * Compiles a try element into a try block around the compiled inner template and a catch of
 * System.Exception named e. The catch body is the {--replace0--} marker, tied to the single
 * Replace slot allocated here.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 捕捉編譯器。執行的代碼只要出現異常，則捕捉。
    /// </summary>
    class Try
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "try")
            {
                // Only slot 0 exists, matching the single marker written below.
                IN.Replace = new string[1];

                OUT.BodyText.Append("            try\r\n");
                OUT.BodyText.Append("            {\r\n");
                OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                OUT.BodyText.Append("            }\r\n");
                OUT.BodyText.Append("            catch (System.Exception e)\r\n");
                OUT.BodyText.Append("            {\r\n");
                OUT.BodyText.Append("{--replace0--}");
                OUT.BodyText.Append("            }\r\n");

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
