/*
 * Carries one matched tag's details and its compile context to CompileTag event handlers.
 */
namespace LordaTor.EQMLCompiler
{
    internal class InCompileTag
    {
        public CodeCompiler Owner;

        public InCompileElement Parent;

        public string Tag;
        public string Name;
        public string NameHeader;
        public string FullName;

        public bool IsFirst;
    }
}
