/*
 * Parses one EQML element from its full source text into its opening tag, name, inner markup and
 * closing tag, and offers typed lookups of the opening tag's attributes. The constructor matches
 * the whole input against one of three patterns, chosen by elementSign: no sign means a plain tag,
 * a sign ending in ':' is a namespace prefix, and any other sign is an exact tag name. It then
 * pulls the attributes into two parallel arrays with lowercased names. CompileContext and the two
 * delegates set the shapes that tag handlers take, and SelectRow.Compile matches the
 * CompileElementHandler signature.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// Carries one tag through a handler: the compiler, the parsed element, the tag's parts as
    /// text, and an IsHandled flag.
    /// </summary>
    class CompileContext
    {
        public CodeCompiler Compiler;
        internal InCompileElement Element;
        public string TagName;
        public string TagContent;
        public string TagAttributes;
        public string TagFooter;
        public bool IsHandled;
    }

    internal delegate void CompileTagEventHander(CompileContext context, TagResult result);

    internal delegate void CompileElementHandler(InCompileElement element, CompileOutput output);

    public class InCompileElement
    {
        /// <summary>
        /// Owner gives access to compile state shared across elements, such as the used ids,
        /// connections and dispose code that SelectRow reads and extends.
        /// </summary>
        internal CodeCompiler Owner;
        internal TagProcessor Processor;

        internal InCompileElement Parent;
        internal int ChildCount = 0;

        public string InnerEQML;

        /// <summary>
        /// Per-element string arrays that handlers fill; SelectRow gives Replace two slots.
        /// </summary>
        internal string[] Replace;
        internal string[] Sign;
        /// <summary>
        /// ID starts as empty rather than null, so a handler can pass it by ref to an attribute
        /// lookup that leaves it unchanged when the attribute is missing.
        /// </summary>
        internal string ID = "";

        internal string SID = "";

        internal string NameSpace;
        internal string Name;
        internal string FullName;
        internal string Header;
        internal string Footer;

        internal SortedList<string, ElementAttribute> Attributes = new SortedList<string, ElementAttribute>();

        /// <summary>
        /// These arrays are parallel, so name i pairs with value i. Both stay null when the opening
        /// tag has no attributes.
        /// </summary>
        private string[] _attributeNames;
        private string[] _attributeValues;

        /// <summary>
        /// Input must be exactly one element, from its opening tag to its closing tag; if the
        /// chosen pattern does not match, mc[0] throws ArgumentOutOfRangeException. Singleline lets
        /// inner markup span lines.
        /// </summary>
        public InCompileElement(string input, string elementSign)
        {
            Regex regex;
            MatchCollection mc;

            if (string.IsNullOrEmpty(elementSign))
            {
                // The $ anchor forces the closing tag to be the last one in the input, so for
                // <a><b>x</b></a> the inner markup is <b>x</b> and the footer is </a>. The closing
                // name is not checked against the opening name.
                regex = new Regex(@"^(<([\w#]+?)(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>)(.*?)(</[\w#]+?>)$", RegexOptions.Singleline);
                mc = regex.Matches(input);

                Header = mc[0].Groups[1].Value;
                Name = mc[0].Groups[2].Value.ToLower();
                FullName = Name;
                InnerEQML = mc[0].Groups[4].Value;
                Footer = mc[0].Groups[5].Value;
            }
            else if (elementSign[elementSign.Length - 1] == ':')
            {
                // For the sign "eq:" and the input <EQ:Item>...</eq:item>, IgnoreCase lets the
                // prefix match, Name becomes "item" and FullName becomes "eq:item".
                NameSpace = elementSign;
                regex = new Regex(@"^(<" + elementSign + @"([\w#]+?)(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>)(.*?)(</" + elementSign + @"[\w#]+?>)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = regex.Matches(input);

                Header = mc[0].Groups[1].Value;
                Name = mc[0].Groups[2].Value.ToLower();
                FullName = elementSign + Name;
                InnerEQML = mc[0].Groups[4].Value;
                Footer = mc[0].Groups[5].Value;
            }
            else
            {
                // Here the sign is the whole tag name. It matches case-insensitively, but Name
                // keeps the sign's own spelling and is not lowercased.
                regex = new Regex(@"^(<" + elementSign + @"(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>)(.*?)(</" + elementSign + @">)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = regex.Matches(input);

                Header = mc[0].Groups[1].Value;
                Name = elementSign;
                FullName = elementSign;
                InnerEQML = mc[0].Groups[4].Value;
                Footer = mc[0].Groups[5].Value;
            }

            // Scans only the opening tag for name="value" pairs. For <selectrow id="A" From="T">,
            // the names become ["id","from"] and the values ["A","T"], with values keeping their
            // case. A value ends at its first double quote.
            regex = new Regex(@"\s(\w+?)\s*?=\s*?""(.*?)""", RegexOptions.Singleline);
            mc = regex.Matches(Header);
            if (mc.Count >= 1)
            {
                _attributeNames = new string[mc.Count];
                _attributeValues = new string[mc.Count];
                for (int i = 0; i < mc.Count; i++)
                {
                    _attributeNames[i] = mc[i].Groups[1].Value.ToLower();
                    _attributeValues[i] = mc[i].Groups[2].Value;
                }
            }
        }

        /// <summary>
        /// Hands out the stored arrays themselves, not copies. Returns false, leaving the caller's
        /// arrays untouched, when the element has no attributes.
        /// </summary>
        public bool GetAttributes(ref string[] attributeNames, ref string[] attributeValues)
        {
            if (_attributeNames != null)
            {
                attributeNames = _attributeNames;
                attributeValues = _attributeValues;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lookup is case-insensitive because the query is lowercased to match the stored names. A
        /// linear scan returns the first match, so a repeated attribute yields its first value;
        /// null means the attribute is absent.
        /// </summary>
        public string GetAttribute(string attributeName)
        {
            GetAttributes(ref _attributeNames, ref _attributeValues);
            if (_attributeNames != null)
            {
                attributeName = attributeName.ToLower();
                for (int i = 0; i < _attributeNames.Length; i++)
                {
                    if (_attributeNames[i] == attributeName)
                    {
                        return _attributeValues[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Writes result only when the attribute exists, so an empty value still counts as found.
        /// </summary>
        public bool GetAttribute(ref string result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);
            if (value != null)
            {
                result = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Treats an empty value as missing, so for id="" result keeps its prior content and the
        /// method returns false.
        /// </summary>
        public bool GetNotEmptyAttribute(ref string result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);
            if (!string.IsNullOrEmpty(value))
            {
                result = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// An absent or empty value leaves result unchanged and returns false. A present but
        /// unparsable value also returns false, and TryParse's out parameter resets result to 0.
        /// </summary>
        public bool GetAttribute(ref int result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return int.TryParse(value, out result);
        }

        /// <summary>
        /// Same contract as the int overload; parsing follows the current culture's number format.
        /// </summary>
        public bool GetAttribute(ref double result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return double.TryParse(value, out result);
        }

        /// <summary>
        /// Same contract; a failed parse sets result to DateTime.MinValue.
        /// </summary>
        public bool GetAttribute(ref System.DateTime result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return System.DateTime.TryParse(value, out result);
        }

        public bool GetAttribute(ref DateTime result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return DateTime.TryParse(value, out result);
        }

        /// <summary>
        /// Any non-empty value goes to Convert.ToBool and counts as found; an empty or missing
        /// value leaves result unchanged.
        /// </summary>
        public bool GetAttribute(ref bool result, string attributeName)
        {
            string value = this.GetAttribute(attributeName);
            if (!string.IsNullOrEmpty(value))
            {
                result = Convert.ToBool(value);
                return true;
            }

            return false;
        }
    }
}
