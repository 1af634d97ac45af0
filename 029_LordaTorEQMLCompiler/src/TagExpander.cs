/*
 * Expands {$...} tags in a piece of EQML text by handing each tag to the TagCompiling subscribers
 * and splicing their answers between the untouched text. ExpandTags first turns every single quote
 * into a double quote, then picks tags by TagPrefix: any tag when it is empty, one table's tags
 * when it ends in a dot, or one exact tag otherwise. ResolveTag fills a reused CompileContext and
 * TagResult for each tag and returns the handler's replacement or the tag itself. The static
 * predicates only classify strings.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LordaTor.EQMLCompiler
{
    // i put the class string from string, which is function of resolving EQMl eg. {$id}.
    internal class TagExpander
    {
        public CodeCompiler Compiler;
        public InCompileElement Element;
        public string TagPrefix = null;
        public string SourceText;
        /// <summary>
        /// Multicast delegate behind TagCompiling; while it has no subscriber, ExpandTags copies
        /// the text through with only the quote rewrite.
        /// </summary>
        private CompileTagEventHander compileTagHandler = null;
        /// <summary>
        /// context and result are created on first use and refilled for every tag, so a handler
        /// that keeps either one sees it overwritten by the next tag.
        /// </summary>
        private CompileContext context = null;
        private TagResult result = null;

        // catch if we deal this string.
        public static bool HasTemplateTokens(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // A single quote alone is enough, since ExpandTags rewrites quotes even when it finds
            // no tag.
            if (input.Contains("'"))
                return true;

            // A tag is {$ followed by non-space characters up to the first }; {$ id} does not
            // match.
            Regex regex = new Regex("\\{\\$\\S*?\\}" /* {$string} */, RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(input);
            if (matches.Count > 0)
                return true;
                
            // Dotted names count too, but each part must start with a lowercase letter or
            // underscore: price.total and a.b match, while 3.14 and Price.Total do not.
            regex = new Regex("[a-z_]\\w*?(\\.[a-z_]\\w*?)+?" /* no {$string} */, RegexOptions.Singleline);
            matches = regex.Matches(input);
            if (matches.Count > 0)
                return true;

            return false;
        }

        // catch if we deal this string, a {$string}.
        public static bool IsWholeTag(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // Anchored at both ends, but \S*? can stretch across braces, so {$a}{$b} counts as one
            // whole tag while x{$id} does not.
            Regex regex = new Regex("^\\{\\$\\S*?\\}$" /* {$string} */, RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(input);
            if (matches.Count > 0)
                return true;

            return false;
        }

        // catch if we deal this string, a {$esc.string}
        public static bool IsEscapeTag(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // Case-insensitive, so {$ESC.name} matches, and so does {$esc.} with nothing after the
            // dot.
            Regex regex = new Regex("^\\{\\$esc\\.\\S*?\\}$" /* {$esc.string} */, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(input);
            if (matches.Count > 0)
                return true;

            return false;
        }

        // catch if we deal this string, a date string type, the format is 'yyyy-MM-dd HH:mm:ss:fff' .
        public static bool IsDateTimeText(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            
            // The anchors apply to every alternative, so the whole input must be one of the
            // forms; "2020-1-2" passes but "x 12:30" does not.
            Regex regex = new Regex(@"^\s*?(?:(\d+\s*?\-\s*?\d+\s*?\-\s*?\d+\s+?\d+\s*?\:\s*?\d+\s*?\:\s*?\d+\s*?\:\s*?\d+)|(\d+\s*?\-\s*?\d+\s*?\-\s*?\d+\s+?\d+\s*?\:\s*?\d+\s*?\:\s*?\d+)|(\d+\s*?\-\s*?\d+\s*?\-\s*?\d+\s+?\d+\s*?\:\s*?\d+)|(\d+\s*?\-\s*?\d+\s*?\-\s*?\d+)|(\d+\s*?\:\s*?\d+\s*?\:\s*?\d+\s*?\:\s*?\d+)|(\d+\s*?\:\s*?\d+\s*?\:\s*?\d+)|(\d+\s*?\:\s*?\d+))\s*?$", RegexOptions.Singleline);
            // Only the shape is checked: dash-separated numbers, optionally followed by whitespace
            // and two to four colon-separated numbers, or a time of two to four parts on its own;
            // 99-99-99 and 12:30 pass, 2020-01-02T10:00 fails for lack of a space, and no field is
            // range-checked.
            MatchCollection matches = regex.Matches(input);
            if (matches.Count > 0)
                return true;
            
            return false;
        }

        // catch if we deal this string, a number string type.
        public static bool IsInteger(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            int i;
            // Uses the current culture's integer rules: " 42 " and "-7" pass, while "1.0" fails,
            // and so does 3000000000, which overflows int.
            if (Int32.TryParse(input, out i))
                return true;

            return false;
        }

        // now is the event enter.
        public event CompileTagEventHander TagCompiling
        {
            add { compileTagHandler += value; }
            remove { compileTagHandler -= value; }
        }

        /// <summary>
        /// Builds the result in Compiler.ExpandBuffer: the text before the first matching tag, then
        /// each tag's resolved form followed by the text up to the next tag, then the tail after
        /// the last one.
        /// </summary>
        public StringBuilder ExpandTags()
        {
            if (Compiler.ExpandBuffer.Length > 0)
            {
                Compiler.ExpandBuffer.Remove(0, Compiler.ExpandBuffer.Length);
            }

            // The returned builder is Compiler.ExpandBuffer itself; copy its text before the next
            // expansion.
            StringBuilder ret = Compiler.ExpandBuffer;
            if (SourceText == null || SourceText == "") // don't need to deal empty string.
                return ret;

            // Rewrites the SourceText field itself, so it keeps the double quotes after the call,
            // and 'x' has become "x" before any tag is matched.
            SourceText = SourceText.Replace("'", "\"");

            if (compileTagHandler != null)
            {
                string pattern = "";
                string tablename = "";
                string colname = "";
                string var = "";
                if (string.IsNullOrEmpty(TagPrefix))
                {
                    pattern = "\\{\\$\\S*?\\}"; // Set to {$string}
                    Regex r22 = new Regex(pattern, RegexOptions.Singleline);
                    MatchCollection matches22 = r22.Matches(SourceText.ToString());
                    if (matches22.Count > 0)
                    {
                        if (matches22[0].Index > 0)
                        {
                            ret.Append(SourceText.Substring(0, matches22[0].Index));
                        }
                    
                        for (int k = 0; k < matches22.Count; k++)
                        {
                            // Strips every {$ and } from the tag and splits on dots: {$user.name}
                            // gives table user and column name, {$a.b.c} gives table a and column
                            // b, and {$id} gives an empty table and column id, while var keeps the
                            // full inner text.
                            var = matches22[k].Value.Replace("{$", "").Replace("}", ""); // remove the EQML mark {$ }
                            if (var.Contains("."))
                            {
                                string[] varlist = var.Split(new string[] { "." }, StringSplitOptions.None);
                                if (varlist.Length > 1)
                                {
                                    tablename = varlist[0];
                                    colname = varlist[1];
                                }
                            }
                            else
                            {
                                tablename = "";
                                colname = var;
                            }

                            // ResolveTag returns the replacement, an empty string, or the tag
                            // unchanged when no handler replaced it.
                            string item1 = ResolveTag(matches22[k].Value, tablename, colname, var);
                            if (item1 != null)
                            {
                                ret.Append(item1);
                                if (k == matches22.Count - 1)
                                {
                                    if (SourceText.Length > matches22[k].Index + matches22[k].Value.Length)
                                    {
                                        ret.Append(SourceText.Substring(matches22[k].Index + matches22[k].Value.Length));
                                    }
                                }
                                else
                                {
                                    // Copies the gap up to the next tag: in a{$x}b{$y} the tags
                                    // sit at 1 and 6 and are four characters long, so after {$x}
                                    // the one character from index 5, b, is appended, and no tail
                                    // follows {$y}.
                                    ret.Append(SourceText.Substring(matches22[k].Index + matches22[k].Value.Length, matches22[k + 1].Index - (matches22[k].Index + matches22[k].Value.Length)));
                                }
                            }
                        }
                    }
                    else
                    {
                        ret.Append(SourceText);
                    }
                }
                else // is it has the inner table name?
                {
                    // A prefix ending in a dot, such as user., expands only that table's tags,
                    // matched case-insensitively, and the table name is the prefix with every dot
                    // removed.
                    if (TagPrefix[TagPrefix.Length-1] == '.') // eg. user.
                    {
                        tablename = TagPrefix.Replace(".", ""); // user
                        pattern = "\\{\\$" + tablename + "\\.\\S*?\\}"; // eg. "{$user.
                        Regex r11 = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        MatchCollection matches11 = r11.Matches(SourceText.ToString());
                        if (matches11.Count > 0)
                        {
                            if (matches11[0].Index > 0)
                            {
                                ret.Append(SourceText.Substring(0, matches11[0].Index));
                            }
                        
                            for (int k = 0; k < matches11.Count; k++)
                            {
                                var = matches11[k].Value.Replace("{$", "").Replace("}", "");
                                // The pattern guarantees a dot, so the column is the part after
                                // the first dot, while the table keeps the prefix's spelling:
                                // {$USER.Name} under prefix user. yields table user and column
                                // Name.
                                string[] varlist = var.Split(new string[] { "." }, StringSplitOptions.None);
                                if (varlist.Length > 1)
                                {
                                    colname = varlist[1];
                                }
                                string item2 = ResolveTag(matches11[k].Value, tablename, colname, var);
                                if (item2 != null)
                                {
                                    ret.Append(item2);
                                    if (k == matches11.Count - 1)
                                    {
                                        if (SourceText.Length > matches11[k].Index + matches11[k].Value.Length)
                                        {
                                            ret.Append(SourceText.Substring(matches11[k].Index + matches11[k].Value.Length));
                                        }
                                    }
                                    else
                                    {
                                        ret.Append(SourceText.Substring(matches11[k].Index + matches11[k].Value.Length, matches11[k + 1].Index - (matches11[k].Index + matches11[k].Value.Length)));
                                    }
                                }
                            }
                        }
                        else
                        {
                            ret.Append(SourceText);
                        }
                    }
                    else // eg. user
                    {
                        // Any other prefix expands only the exact tag {$prefix}, in any letter
                        // case, with column and full name both set to the prefix and an empty
                        // table.
                        pattern = "\\{\\$" + TagPrefix /* user */ + "\\}"; // "{$user}"
                        var = TagPrefix;
                        colname = TagPrefix;
                        Regex r02 = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        MatchCollection matches02 = r02.Matches(SourceText.ToString());
                        if (matches02.Count > 0)
                        {
                            if (matches02[0].Index > 0)
                            {
                                ret.Append(SourceText.Substring(0, matches02[0].Index));
                            }
                        
                            for (int k = 0; k < matches02.Count; k++)
                            {
                                string item = ResolveTag(matches02[k].Value, tablename, colname, var);
                                if (item != null)
                                {
                                    ret.Append(item);
                                    if (k == matches02.Count - 1)
                                    {
                                        if (SourceText.Length > matches02[k].Index + matches02[k].Value.Length)
                                        {
                                            ret.Append(SourceText.Substring(matches02[k].Index + matches02[k].Value.Length));
                                        }
                                    }
                                    else
                                    {
                                        ret.Append(SourceText.Substring(matches02[k].Index + matches02[k].Value.Length, matches02[k + 1].Index - (matches02[k].Index + matches02[k].Value.Length)));
                                    }
                                }
                            }
                        }
                        else
                        {
                            ret.Append(SourceText);
                        }
                    }
                }
            }
            else
            {
                ret.Append(SourceText);
            }

            return ret;
        }

        // private method argument is the $string is  $case1,  tablename is case2, colname is case3 ,case4  is case2.case3
        private string ResolveTag(string case1, string case2, string case3, string case4)
        {
            if (compileTagHandler != null)
            {
                if (context == null)
                {
                    context = new CompileContext();
                }
                context.Compiler = Compiler;
                context.Element = Element;
                // TagName, TagAttributes and TagFooter are lowercased, while TagContent keeps the
                // column's original case.
                context.TagName = case1.ToLower(); // {$string}
                context.TagAttributes = case2.ToLower(); // tablename
                context.TagContent = case3; // colname
                context.TagFooter = case4.ToLower(); // string
                context.IsHandled = false;
                
                if (result == null)
                {
                    result = new TagResult();
                }
                else
                {
                    // StopProcessing is reset for each tag, so handlers that check it first, as
                    // Asc.String and Catch.String do, skip only once another handler has answered
                    // this tag, and the flag never carries over to the next one.
                    result.Replacement = null;
                    result.IsReplaced = false;
                    result.StopProcessing = false;
                }
                
                compileTagHandler(context, result);
                
                // A null replacement removes the tag; when nothing replaced it, the original tag
                // text, in its original case, stays in the output.
                if (result.IsReplaced)
                {
                    if (result.Replacement == null)
                        return "";
                    else
                        return result.Replacement;
                }

                return case1;
            }

            return case1;
        }
    }
}
