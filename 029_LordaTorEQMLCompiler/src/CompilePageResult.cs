/*
 * Holds the result of compiling one page: the generated code, a success flag and error messages.
 */
using System.Text;
using LordaTor.IOUtility;

namespace LordaTor.EQMLCompiler
{
    public class CompilePageResult
    {
        public StringBuilder Code = new StringBuilder();
        public bool IsSucceed;

        public string ErrorMessage;

        public string AllErrorMessage;
    }
}
