using System.Text;
using LordaTor.IOUtility;

namespace LordaTor.EQMLCompiler
{
    internal class CompileOutput
    {
        /// <summary>
        /// Handled marks the element as compiled; Finished makes later compilers return at once.
        /// </summary>
        public bool Handled;
        public bool Finished;
        public StringBuilder BodyText = new StringBuilder(); // standard element text in function param of the class.
        public StringBuilder ExtraText = new StringBuilder();
        public StringBuilder FieldDeclarations = new StringBuilder(); // custom element text in function param of the class.
    }
}
