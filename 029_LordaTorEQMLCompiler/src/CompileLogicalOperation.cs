/*
 * Classifies expression strings with static pattern checks and rewrites {$...} tags inside an
 * input string into final text. Execute clears Owner's shared builder and turns single quotes into
 * double quotes. It then finds tags according to TagSign and hands each one to CompileOneTag,
 * which raises CompileTag with a reused pair of tag objects and returns the handler's replacement
 * or the original tag. Literal text before, between and after tags is copied unchanged around
 * those results. The returned builder is Owner.OperationResult itself, so any later Execute on the
 * same Owner clears it, whether here or in CompileTags, and callers must read it first.
 */
using System;

using System.Collections.Generic;

using System.Text;

using System.Text.RegularExpressions;


namespace LordaTor.EQMLCompiler
{
    internal class CompileLogicalOperation
    {

        /// <summary>
        /// Supplies OperationResult, the builder Execute clears and returns; it is also forwarded
        /// to handlers as InCompileTag.Owner.
        /// </summary>
        public CodeCompiler Owner;

        /// <summary>
        /// Not read by the checks here; it is only forwarded to event handlers as
        /// InCompileTag.Parent.
        /// </summary>
        public InCompileElement Parent;

        /// <summary>
        /// Chooses which tags Execute looks for: empty matches every {$...} tag, a value ending in
        /// '.' such as "row." matches {$row.anything}, and any other value matches only the exact
        /// tag {$value}; the last two modes ignore case.
        /// </summary>
        public string TagSign;

        /// <summary>
        /// Text to compile; Execute overwrites it with the copy whose single quotes are replaced by
        /// double quotes.
        /// </summary>
        public string Input;

        /// <summary>
        /// True when input holds a single quote, contains a {$...} tag, or starts with a dotted
        /// word run; e.g. "a.b" and "1.5" both pass the dotted test because \w includes digits,
        /// while "abc" returns false.
        /// </summary>
        public static bool IsLogicalOperation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            if (input.Contains("'"))
            {
                return true;
            }
            Regex rx = new Regex(@"\{\$\S*?\}", RegexOptions.Singleline);
            MatchCollection matches = rx.Matches(input);
            if (matches.Count > 0)
            {
                return true;
            }
            rx=new Regex(@"^\w+?(\.\w+?)+?", RegexOptions.Singleline);
            matches = rx.Matches(input);
            // With the ^ anchor and no Multiline option there can be at most one match, so a count
            // of one means the input begins with word.word.
            if (matches.Count == 1)
            { 
                return true;
            }
            rx = new Regex(@"^\w+?(\.\w+?)+?\(.*?\)", RegexOptions.Singleline);
            matches = rx.Matches(input);
            if (matches.Count >0)
            {
                return true;
            }
            return false;
        
        }

        /// <summary>
        /// True only when the whole input, with no whitespace, is one {$...} span; "{$a}" passes
        /// and "x{$a}" fails, but "{$a}{$b}" also passes because \S*? can stretch across the inner
        /// "}{$".
        /// </summary>
        public static bool IsRowOperation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }


            Regex rx = new Regex(@"^\{\$\S*?\}$", RegexOptions.Singleline);
            MatchCollection matches = rx.Matches(input);
            if (matches.Count > 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Like IsRowOperation, but the span must start with {$esc. in any letter case, e.g.
        /// "{$ESC.name}" returns true.
        /// </summary>
        public static bool IsEscOperation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }


            Regex rx = new Regex(@"^\{\$esc\.\S*?\}$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection matches = rx.Matches(input);
            if (matches.Count > 0)
            {
                return true;
            }

            return false;

        }
        /// <summary>
        /// Accepts a dash-separated triple of numbers, optionally followed by two to four
        /// colon-separated numbers, or two to four colon-separated numbers alone; e.g. "12-3-4 5:6"
        /// and "5:6:7" pass, "12-3" fails, and digit counts are not checked, so "99-99-99" passes.
        /// </summary>
        public static bool IsDateTimeOperation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            // The ^ and $ anchors apply to the whole alternation, so the entire input must be
            // one date or time form, e.g. "x 12:30 y" returns false.
            Regex rx = new Regex(@"^\s*?(?:(\d+\s*?-\s*?\d+\s*?-\s*?\d+\s+?\d+\s*?:\s*?\d+\s*?:\s*?\d+\s*?:\s*?\d+)|(\d+\s*?-\s*?\d+\s*?-\s*?\d+\s+?\d+\s*?:\s*?\d+\s*?:\s*?\d+)|(\d+\s*?-\s*?\d+\s*?-\s*?\d+\s+?\d+\s*?:\s*?\d+)|(\d+\s*?-\s*?\d+\s*?-\s*?\d+)|(\d+\s*?:\s*?\d+\s*?:\s*?\d+\s*?:\s*?\d+)|(\d+\s*?:\s*?\d+\s*?:\s*?\d+)|(\d+\s*?:\s*?\d+))\s*?$", RegexOptions.Singleline);
            MatchCollection matches = rx.Matches(input);
            if (matches.Count > 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Uses int.TryParse with its default integer style and the current culture, so "42" and "
        /// -7 " pass, while "3.5", "1+2" and values beyond the int range fail.
        /// </summary>
        public static bool IsArithmeticOperation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            int value;
            return int.TryParse(input, out value);

        }


        /// <summary>
        /// Handlers receive each found tag and may replace it; with no handler attached, Execute
        /// copies Input through unchanged apart from the quote replacement.
        /// </summary>
        public event CompileTagEventHander CompileTag;


        /// <summary>
        /// 执行对象的转换，返回代码语句
        /// </summary>
        /// <returns>转换后的代码语句</returns>
        public StringBuilder Execute()
        {

            // The builder belongs to Owner and is reused between calls, so it is emptied first;
            // results from a previous Execute are lost once this runs.
            if (Owner.OperationResult.Length > 0)
            {
                Owner.OperationResult.Remove(0, Owner.OperationResult.Length);
            }
            StringBuilder result = Owner.OperationResult;

            // Null or empty input yields the just-cleared, empty builder.
            if (Input == null || Input == "")
            {
                return result;
            }
            // Done before tag matching, so tags and handlers see the double-quoted form; e.g.
            // 'abc' becomes "abc".
            Input = Input.Replace("'", "\"");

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
                    // Output is stitched from literal gaps and tag results: for "a{$x}b{$y}c" it
                    // is "a", R(x), "b", R(y), "c", where R is what CompileOneTag returns.
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, matches[0].Index));
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            tagFullName = matches[i].Value.Replace("{$", "").Replace("}", "");
                            // {$a.b.c} gives header "a" and name "b"; any part after the second
                            // dot survives only in tagFullName.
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
                                // Reset here because tagHeader and tagName are declared outside
                                // the loop and would otherwise carry over from an earlier dotted
                                // tag.
                                tagHeader = "";
                                tagName = tagFullName;
                            }

                            string tagResult = CompileOneTag(matches[i].Value, tagHeader, tagName, tagFullName);
                            if (tagResult != null)
                            {
                                result.Append(tagResult);
                                if (i == matches.Count - 1)
                                {
                                    // Only the last tag appends the tail after it; earlier tags
                                    // append the gap up to the next match, so each character
                                    // outside tags is copied once.
                                    if (Input.Length > matches[i].Index + matches[i].Value.Length)
                                    {

                                        result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)));
                                }
                            }
                        }




                    }
                    else
                    {
                        result.Append(Input);
                    }
                }
                else if (TagSign[TagSign.Length - 1] == '.')
                {
                    // Replace removes every dot, so "row." gives "row" and "a.b." gives "ab".
                    tagHeader = TagSign.Replace(".", "");
                    regString = @"\{\$" + tagHeader + @"\.\S*?\}";

                    // IgnoreCase lets {$ROW.Id} match TagSign "row."; the header passed on is the
                    // TagSign text, while the name keeps the input's casing.
                    Regex rx = new Regex(regString, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    MatchCollection matches = rx.Matches(Input.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, matches[0].Index));
                        }
                        for (int i = 0; i < matches.Count; i++)
                        {
                            tagFullName = matches[i].Value.Replace("{$", "").Replace("}", "");

                            // The pattern puts a dot right after the header, so arr[1] is the
                            // segment that follows it.
                            string[] arr = tagFullName.Split(new string[] { "." }, StringSplitOptions.None);
                            if (arr.Length > 1)
                            {

                                tagName = arr[1];
                            }
                            string tagResult = CompileOneTag(matches[i].Value, tagHeader, tagName, tagFullName);
                            if (tagResult != null)
                            {
                                result.Append(tagResult);
                                if (i == matches.Count - 1)
                                {
                                    if (Input.Length > matches[i].Index + matches[i].Value.Length)
                                    {

                                        result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)));
                                }
                            }
                        }




                    }
                    else
                    {
                        result.Append(Input);
                    }
                }
                else
                {
                    // Exact-tag mode: every match passes TagSign as both name and full name with
                    // an empty header, whatever case Input uses.
                    regString = @"\{\$" + TagSign + @"\}";
                    tagFullName = TagSign;
                    tagName = TagSign;

                    Regex rx = new Regex(regString, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    MatchCollection matches = rx.Matches(Input.ToString());
                    if (matches.Count > 0)
                    {
                        if (matches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, matches[0].Index));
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

                                        result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(matches[i].Index + matches[i].Value.Length, matches[i + 1].Index - (matches[i].Index + matches[i].Value.Length)));
                                }
                            }
                        }




                    }
                    else
                    {
                        result.Append(Input);
                    }
                }
            }
            else
            {
                result.Append(Input);
            }

            return result;
        }



        /// <summary>
        /// Created once per instance and refilled for each tag, so handlers get the same objects on
        /// every call and must copy anything they want to keep.
        /// </summary>
        InCompileTag _inBindTag;

        OutCompileTag _outBindTag;

        /// <summary>
        /// Raises CompileTag for one tag and returns the handler's Value when it set IsTransfrom,
        /// an empty string when it set IsTransfrom with a null Value, and otherwise the original
        /// tag text.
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
                // Tag, NameHeader and FullName are lowercased for the handler, while Name keeps
                // its original case.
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
                    // Clears the previous handler's answer so a tag the handler ignores is not
                    // replaced with the last tag's value.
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
                    return _outBindTag.Value;
                }

                return tag;
               
            }

            return tag;

        }

    }
}
