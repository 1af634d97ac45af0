/*
 * Declares mutable result holders for compiling a tag and an element, and a void delegate whose
 * handlers receive an input element together with an output element.
 */
using System.Text;

namespace LordaTor.EQMLCompiler
{
    internal class OutCompileTag
    {
        public bool IsTransfrom = false;
        public bool Break = false;
        public string Value = "";

    }


    internal class OutCompileElement
    {
        public bool IsTransfrom = false;

        public bool Break = false;

        /// <summary>
        /// Each instance starts with its own empty builders, so appending needs no null check.
        /// </summary>
        public StringBuilder Value = new StringBuilder();

        public StringBuilder Function = new StringBuilder();

        public StringBuilder Member = new StringBuilder();

    }


    internal delegate void CompileElementEventHander(InCompileElement IN,OutCompileElement OUT);
}
