/*
 * Holds the output paths, success flag and error messages of one conversion to C#.
 */
using LordaTor.IOUtility;

namespace LordaTor.EQMLCompiler
{
    public class EspToCsResult
    {
        public string EspPath;
        public string AshxPath;
        public string CsPath;
        public bool IsSucceed;
        public string ErrorMessage;
        public string AllErrorMessage;
    }
}
