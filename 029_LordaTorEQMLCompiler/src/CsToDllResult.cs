/*
 * Plain result record for turning C# code into a DLL: paths, success flag and error messages.
 */
using LordaTor.IOUtility;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    public class CsToDllResult
    {
        public string CodePath;
        public string DllPath;
        public bool IsSucceed;
        public string ErrorMessage;
        public string AllErrorMessage;
    }
}
