/*
 * Turns template text into lines of C# source that append to a builder named result. Execute
 * clears Owner.OperationResult and escapes Input into string-literal form. It finds {$...} tags
 * according to TagSign and emits one result.Append("..."); line for each literal stretch before,
 * between and after tags. Each tag goes through CompileOneTag, which raises CompileTag and emits
 * the handler's Value as a raw expression inside result.Append(...), nothing, or the tag as
 * literal text. The returned builder is the shared Owner.OperationResult, so it must be read
 * before another Execute on the same Owner clears it.
 */
using System;

using System.Collections.Generic;

using System.Text;

using System.Text.RegularExpressions;


namespace LordaTor.EQMLCompiler
{
    internal class CompileTags
    {

        public CodeCompiler Owner;

        public InCompileElement Parent;

        /// <summary>
        /// Same three matching modes as in CompileLogicalOperation: empty for all tags, a trailing
        /// '.' for one header, otherwise one exact tag.
        /// </summary>
        public string TagSign;

        /// <summary>
        /// Execute replaces this with its escaped form, so a second Execute on the same object
        /// escapes the already-escaped text again.
        /// </summary>
        public string Input;


        /// <summary>
        /// Escapes the backslash first, then double quote, LF and CR, so text can sit between
        /// double quotes in generated code; e.g. a"b\ becomes a\"b\\. Escaping backslashes later
        /// would double the backslashes just added before the quotes.
        /// </summary>
        private static string TransformString(string input)
        {
            input = input.Replace(@"\", @"\\");
            input = input.Replace("\"", "\\\"");
            input = input.Replace("\n", "\\n");
            input = input.Replace("\r", "\\r");
            return input;
        }

        /// <summary>
        /// Without a handler, the whole escaped Input is emitted as one literal Append line.
        /// </summary>
        public event CompileTagEventHander CompileTag;
   
        /// <summary>
        /// 执行对象的转换，返回代码语句
        /// </summary>
        /// <returns>转换后的代码语句</returns>
        public StringBuilder Execute()
        {

            // Shared with other compile steps through Owner; it is cleared so only this call's
            // statements are returned.
            if (Owner.OperationResult.Length > 0)
            {
                Owner.OperationResult.Remove(0, Owner.OperationResult.Length);
            }
            StringBuilder result = Owner.OperationResult;

            if (Input == null || Input == "")
            {
                return result;
            }
            // Escaping happens before matching, so literal gaps and unreplaced tag text are
            // already escaped for the quoted Append calls below.
            Input = TransformString(Input);

            if (CompileTag != null)
            {
                string regString = "";
                string tagHeader = "";
                string tagName = "";
                string tagFullName = "";

                if (string.IsNullOrEmpty(TagSign))
                {
                    regString = @"\{\$\S*?\}";
                    Regex rx = new Regex(regString, RegexOptions.Singleline);
                    MatchCollection matches = rx.Matches(Input.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            // Each emitted line has a twelve-space indent and ends in CRLF; for
                            // "Hi {$u.name}!" with a handler returning u.Name, the output is
                            // result.Append("Hi "); then result.Append(u.Name); then
                            // result.Append("!");.
                            result.Append("            result.Append(\"" + Input.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            tagFullName = matches[i].Value.Replace("{$", "").Replace("}", "");
                            // A dotted tag splits into a header and the second segment; {$a.b.c}
                            // gives header "a" and name "b".
                            if (tagFullName.Contains("."))
                            {
                                string[] arr = tagFullName.Split(new string[] { "." }, StringSplitOptions.None);
                                if (arr.Length > 1)
                                {

                                    tagHeader = arr[0];
                                    tagName = arr[1];
                                }

                            }
                            else
                            {
                                // Reset because these locals are shared across loop iterations.
                                tagHeader = "";
                                tagName = tagFullName;
                            }

                            string tagResult = CompileOneTag(matches[i].Value, tagHeader, tagName, tagFullName);
                            if (tagResult != null)
                            {
                                result.Append(tagResult);
                                if (i == matches.Count - 1)
                                {
                                    // The tail after the final tag is emitted only when it is
                                    // non-empty, but a gap between adjacent tags is emitted even
                                    // when empty, giving result.Append("");.
                                    if (Input.Length >  matches[i].Index + matches[i].Value.Length)
                                    {
                                       
                                        result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }
                        



                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Input + "\");\r\n");
                    }
                }
                else if (TagSign[TagSign.Length - 1] == '.')
                {
                    // All dots are removed from TagSign to form the header, which is matched
                    // case-insensitively and passed to every handler call.
                    tagHeader = TagSign.Replace(".", "");
                    regString = @"\{\$" + tagHeader + @"\.\S*?\}";
                    
                    Regex rx = new Regex(regString, RegexOptions.Singleline|RegexOptions.IgnoreCase);
                    MatchCollection matches = rx.Matches(Input.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append("            result.Append(\"" + Input.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            tagFullName = matches[i].Value.Replace("{$", "").Replace("}", "");
                          
                            string[] arr = tagFullName.Split(new string[] { "." }, StringSplitOptions.None);
                            if (arr.Length > 1)
                            {

                                tagName = arr[1];
                            }
                            string tagResult = CompileOneTag(matches[i].Value, tagHeader, tagName,tagFullName );
                            if (tagResult != null)
                            {
                                result.Append(tagResult);
                                if (i == matches.Count - 1)
                                {
                                    if (Input.Length > matches[i].Index + matches[i].Value.Length)
                                    {
                                        result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }

                        



                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Input + "\");\r\n");
                    }
                }
                else
                {
                    // Exact mode: only {$TagSign} in any letter case is replaced; the header stays
                    // empty, and name and full name are TagSign.
                    regString = @"\{\$" + TagSign + @"\}";
                    tagFullName = TagSign;
                    tagName = TagSign;

                    Regex rx = new Regex(regString, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    MatchCollection matches = rx.Matches(Input.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append("            result.Append(\"" + Input.Substring(0, matches[0].Index) + "\");\r\n");
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            string tagResult = CompileOneTag(matches[i].Value, tagHeader, tagName, tagFullName);
                            if (tagResult != null)
                            {
                                result.Append(tagResult);
                                if (i == matches.Count - 1)
                                {
                                    if (Input.Length > matches[i].Index + matches[i].Value.Length)
                                    {

                                        result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length) + "\");\r\n");
                                    }
                                }
                                else
                                {
                                    result.Append("            result.Append(\"" + Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)) + "\");\r\n");
                                }
                            }
                        }




                    }
                    else
                    {
                        result.Append("            result.Append(\"" + Input + "\");\r\n");
                    }
                }
            }
            else
            {
                result.Append("            result.Append(\"" + Input + "\");\r\n");
            }

            return result;
        }

   

        /// <summary>
        /// Reused for every tag this instance raises; handlers see the same objects each time.
        /// </summary>
        InCompileTag _inBindTag;

        OutCompileTag _outBindTag;

        /// <summary>
        /// Returns generated statement text: the handler's Value inserted as a C# expression when
        /// IsTransfrom is set, an empty string (no statement) when that Value is null, else the
        /// matched tag as a quoted literal.
        /// </summary>
        private string CompileOneTag(string tag, string tagHeader, string tagName, string tagFullName)
        {
            if (CompileTag != null)
            {
                if (_inBindTag == null)
                {
                    _inBindTag = new InCompileTag();

                }
                _inBindTag.Owner = Owner;
                _inBindTag.Parent = Parent;
                // Lowercased Tag, NameHeader and FullName let handlers compare without regard to
                // case; Name keeps the input's casing.
                _inBindTag.Tag = tag.ToLower();
                _inBindTag.NameHeader = tagHeader.ToLower();
                _inBindTag.Name = tagName;
                _inBindTag.FullName = tagFullName.ToLower();
                _inBindTag.IsFirst = false;
                if (_outBindTag == null)
                {
                    _outBindTag = new OutCompileTag();
                }
                else
                {
                    // Resetting the output stops a previous tag's result from leaking into a tag
                    // the handler leaves alone.
                    _outBindTag.Value = null;
                    _outBindTag.IsTransfrom = false;
                    _outBindTag.Break = false;

                }

                CompileTag(_inBindTag, _outBindTag);

                if (_outBindTag.IsTransfrom)
                {
                    if (_outBindTag.Value == null)
                    {
                        return "";
                    }
                    // Value is inserted without quoting or escaping, so the handler must supply
                    // valid C# expression text.
                    return "            result.Append(" + _outBindTag.Value + ");\r\n";
                }
                return "            result.Append(\"" + tag + "\");\r\n";
            }
            return "            result.Append(\"" + tag + "\");\r\n";
        }


    }


 }
