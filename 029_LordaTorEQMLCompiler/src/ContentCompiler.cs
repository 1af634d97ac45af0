/*
 * Turns a block of literal text into lines of generated C# that append that text to a `result`
 * builder, splitting out `{$...}` placeholders so that subscribers of CompileTag can turn each one
 * into an expression. GenerateContentCode escapes Content, picks a regex based on TagName, and
 * emits literal Append lines for the text before, between and after the matches. For each match it
 * calls ExpandTag. ExpandTag fills one reused CompileContext and TagResult and invokes the
 * subscribers. It then turns the TagResult into an Append line, into an empty string, or into the
 * placeholder text kept as a literal. All output goes into the compiler's shared _stringCompiler
 * buffer.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LordaTor.EQMLCompiler
{
    internal class ContentCompiler
    {
        /// <summary>
        /// Supplies the shared _stringCompiler buffer that GenerateContentCode clears and fills,
        /// and is handed to handlers through CompileContext.Compiler.
        /// </summary>
        public CodeCompiler Compiler;
        /// <summary>
        /// Passed to handlers as CompileContext.Element; a handler such as ReadFile.String walks up
        /// its Parent chain starting here.
        /// </summary>
        public InCompileElement Element;
        /// <summary>
        /// Chooses which placeholders are matched: null or empty matches any {$...}, a value ending
        /// in '.' such as "page." matches {$page.anything}, and any other value matches only
        /// {$value}; the last two forms ignore case.
        /// </summary>
        public string TagName;
        /// <summary>
        /// Raw text to compile; GenerateContentCode replaces it with its escaped form, so after a
        /// call it holds escaped text.
        /// </summary>
        public string Content;
        /// <summary>
        /// Delegate list behind the CompileTag event; while it is null, no placeholders are
        /// searched for and the whole text is emitted as one literal.
        /// </summary>
        private CompileTagEventHander _compileTag;
        /// <summary>
        /// Created on first use and reused for every placeholder; each of its fields is reassigned
        /// before the handlers run.
        /// </summary>
        private CompileContext _context;
        /// <summary>
        /// Created on first use and reused; Replacement, IsReplaced and StopProcessing are reset
        /// before each placeholder so a previous answer does not carry over.
        /// </summary>
        private TagResult _result;

        /// <summary>
        /// Makes text fit between double quotes in a generated C# string literal. Backslashes are
        /// doubled first; if that were done later, it would also double the backslashes just added
        /// before quotes, turning a"b into a\\"b instead of a\"b.
        /// </summary>
        private static string Escape(string input)
        {
            input = input.Replace("\\", "\\\\");
            input = input.Replace("\"", "\\\"");
            input = input.Replace("\n", "\\n");
            input = input.Replace("\r", "\\r");
            return input;
        }

        /// <summary>
        /// Subscribers receive each matched placeholder; the accessors are synchronized on this
        /// instance so concurrent add and remove calls do not lose delegates.
        /// </summary>
        public event CompileTagEventHander CompileTag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _compileTag += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _compileTag -= value;
            }
        }

        /// <summary>
        /// Returns the compiler's shared _stringCompiler, not a new builder, so the caller must use
        /// the text before the next call clears it. Null or empty Content yields an empty builder.
        /// </summary>
        public StringBuilder GenerateContentCode()
        {
            if (Compiler._stringCompiler.Length > 0)
            {
                Compiler._stringCompiler.Remove(0, Compiler._stringCompiler.Length);
            }
            StringBuilder result = Compiler._stringCompiler;
            if (Content == null || Content == "")
            {
                return result;
            }
            // Escaping happens before matching, so match indexes and values refer to the escaped
            // text and can be pasted straight into generated literals.
            Content = Escape(Content);
            if (_compileTag == null)
            {
                result.Append("            result.Append(\"" + Content + "\");\r\n");
            }
            else
            {
                string regexStr = "";
                string tagName = "";
                string attrName = "";
                string att = "";
                if (string.IsNullOrEmpty(TagName))
                {
                    // The lazy \S*? stops at the first closing brace and cannot cross whitespace,
                    // so "{$a} {$b}" gives two separate matches.
                    regexStr = "\\{\\$\\S*?\\}";
                    Regex reg = new Regex(regexStr, RegexOptions.Singleline);
                    MatchCollection matches = reg.Matches(Content.ToString());
                    if (matches.Count > 0)
                    {
                        // Text ahead of the first placeholder is emitted as its own literal.
                        if (matches[0].Index > 0)
                        {
                            result.Append("            result.Append(\"" + Content.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        // For a{$x.y}b there is one match at index 1 with length 6. The "a" is
                        // emitted above, att becomes x.y and is split into tagName x and attrName
                        // y, and ExpandTag adds the handler line. Since 8 > 1 + 6, the trailing
                        // "b" is then emitted.
                        for (int i = 0; i < matches.Count; i++)
                        {
                            att = matches[i].Value.Replace("{$", "").Replace("}", "");
                            // A dotted name gives the part before the first dot as tagName and the
                            // part after it as attrName; an undotted name leaves tagName empty.
                            if (Text.Contains(att, "."))
                            {
                                string[] temp = att.Split(new string[] { "." }, StringSplitOptions.None);
                                if (temp.Length > 1)
                                {
                                    tagName = temp[0];
                                    attrName = temp[1];
                                }
                            }
                            else
                            {
                                tagName = "";
                                attrName = att;
                            }
                            string res = ExpandTag(matches[i].Value, tagName, attrName, att);
                            if (res != null)
                            {
                                result.Append(res);
                                // After the last match only the remaining tail is emitted;
                                // otherwise the gap up to the next match is emitted, which is an
                                // empty literal when two placeholders touch.
                                if (i == matches.Count - 1)
                                {
                                    if (Content.Length > matches[i].Index + matches[i].Value.Length)
                                    {
                                        result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    // For "{$a} {$b}" the first match ends at 4 and the next
                                    // starts at 5, so Substring(4, 1) emits the single space.
                                    result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Content + "\");\r\n");
                    }
                }
                else if (TagName[TagName.Length - 1] == '.')
                {
                    // For TagName "page." the pattern is \{\$page\.\S*?\}; tagName is the prefix
                    // without its dot, and attrName comes from the part after the dot.
                    tagName = TagName.Replace(".", "");
                    regexStr = "\\{\\$" + tagName + "\\.\\S*?\\}";
                    Regex reg1 = new Regex(regexStr, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection matches = reg1.Matches(Content.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append("            result.Append(\"" + Content.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            att = matches[i].Value.Replace("{$", "").Replace("}", "");
                            string[] temp = att.Split(new string[] { "." }, StringSplitOptions.None);
                            if (temp.Length > 1)
                            {
                                attrName = temp[1];
                            }
                            string res = ExpandTag(matches[i].Value, tagName, attrName, att);
                            if (res != null)
                            {
                                result.Append(res);
                                if (i == matches.Count - 1)
                                {
                                    if (Content.Length > matches[i].Index + matches[i].Value.Length)
                                    {
                                        result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Content + "\");\r\n");
                    }
                }
                else
                {
                    // TagName is placed in the pattern as given. tagName stays empty in this
                    // branch, so handlers get an empty TagAttributes, while TagContent and
                    // TagFooter both carry TagName.
                    regexStr = "\\{\\$" + TagName + "\\}";
                    att = TagName;
                    attrName = TagName;
                    Regex reg1 = new Regex(regexStr, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection matches = reg1.Matches(Content.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append("            result.Append(\"" + Content.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            string res = ExpandTag(matches[i].Value, tagName, attrName, att);
                            if (res != null)
                            {
                                result.Append(res);
                                if (i == matches.Count - 1)
                                {
                                    if (Content.Length > matches[i].Index + matches[i].Value.Length)
                                    {
                                        result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    result.Append("            result.Append(\"" + Content.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Content + "\");\r\n");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps its arguments in order to TagName, TagAttributes, TagContent and TagFooter of the
        /// context. All but TagContent are lowercased, so handlers compare against lowercase text
        /// such as {$rootpath}.
        /// </summary>
        private string ExpandTag(string case1, string case2, string case3, string case4)
        {
            if (_compileTag != null)
            {
                if (_context == null)
                {
                    _context = new CompileContext();
                }
                _context.Compiler = Compiler;
                _context.Element = Element;
                _context.TagName = case1.ToLower();
                _context.TagAttributes = case2.ToLower();
                _context.TagContent = case3;
                _context.TagFooter = case4.ToLower();
                _context.IsHandled = false;
                if (_result == null)
                {
                    _result = new TagResult();
                }
                else
                {
                    _result.Replacement = null;
                    _result.IsReplaced = false;
                    _result.StopProcessing = false;
                }
                // Every subscriber runs in turn on the same context and result object.
                _compileTag.Invoke(_context, _result);
                if (_result.IsReplaced)
                {
                    // A placeholder marked replaced but with a null Replacement is dropped from
                    // the output entirely.
                    if (_result.Replacement == null)
                    {
                        return "";
                    }
                    else
                    {
                        // Replacement is pasted verbatim as a C# expression, so
                        // this._readFile2RootPath yields result.Append(this._readFile2RootPath);.
                        return "            result.Append(" + _result.Replacement + ");\r\n";
                    }
                }
                // When no handler claimed the placeholder, its already escaped text is kept as
                // literal output.
                return "            result.Append(\"" + case1 + "\");\r\n";
            }
            else
            {
                return "            result.Append(\"" + case1 + "\");\r\n";
            }
        }
    }
}
