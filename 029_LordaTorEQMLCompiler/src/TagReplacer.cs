/*
 * Expands {$...} tags with the same three prefix modes and splicing as TagExpander, but leaves
 * SourceText untouched, so single quotes stay as written. ExpandTags picks tags by TagPrefix,
 * passes each to the TagCompiling subscribers through ResolveTag, and splices the answers into
 * Compiler.ExpandBuffer. TagExpander writes into the same buffer, so a result from either class is
 * overwritten by the next expansion on that compiler. TagResult carries a handler's answer and the
 * flag that tells later handlers to skip a tag.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LordaTor.EQMLCompiler
{
    // resolves the EQML tags eg. {$id}, keeping the quotes of the text.
    internal class TagReplacer
    {
        public CodeCompiler Compiler;
        public InCompileElement Element;
        public string TagPrefix;
        public string SourceText;
        /// <summary>
        /// Backing delegate for TagCompiling; without a subscriber, ExpandTags copies SourceText
        /// unchanged.
        /// </summary>
        private CompileTagEventHander compileTagHandler;
        /// <summary>
        /// Created on first use and refilled for every tag, so anything a handler keeps a reference
        /// to changes with the next tag.
        /// </summary>
        private CompileContext context;
        private TagResult result;

        public event CompileTagEventHander TagCompiling
        {
            add { compileTagHandler += value; }
            remove { compileTagHandler -= value; }
        }

        public StringBuilder ExpandTags()
        {
            // The output buffer is the compiler's shared ExpandBuffer, cleared on each call; the returned
            // builder is that same object.
            if (Compiler.ExpandBuffer.Length > 0)
            {
                Compiler.ExpandBuffer.Remove(0, Compiler.ExpandBuffer.Length);
            }

            StringBuilder ret = Compiler.ExpandBuffer;
            // Null or empty text yields the cleared, empty buffer.
            if (SourceText == null || SourceText == "") // don't need to deal empty string.
                return ret;

            if (compileTagHandler != null)
            {
                string pattern = "";
                string tablename = "";
                string colname = "";
                string var = "";
                // With no prefix every {$...} tag is a candidate: {$user.name} gives table user
                // and column name, while {$id} gives an empty table and column id.
                if (string.IsNullOrEmpty(TagPrefix))
                {
                    pattern = "\\{\\$\\S*?\\}"; // Set to {$string}
                    Regex regexAll = new Regex(pattern, RegexOptions.Singleline);
                    MatchCollection matchesAll = regexAll.Matches(SourceText.ToString());
                    if (matchesAll.Count > 0)
                    {
                        if (matchesAll[0].Index > 0)
                        {
                            ret.Append(SourceText.Substring(0, matchesAll[0].Index));
                        }

                        for (int k = 0; k < matchesAll.Count; k++)
                        {
                            var = matchesAll[k].Value.Replace("{$", "").Replace("}", ""); // remove the EQML mark {$ }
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

                            // ResolveTag never returns null here, so each tag contributes its
                            // answer followed by the text up to the next tag.
                            string resolved = ResolveTag(matchesAll[k].Value, tablename, colname, var);
                            if (resolved != null)
                            {
                                ret.Append(resolved);
                                // end is the first index after the tag: in ab{$x}c the tag starts
                                // at 2 and is four characters long, so end is 6 and c is the tail.
                                int end = matchesAll[k].Index + matchesAll[k].Value.Length;
                                if (k == matchesAll.Count - 1)
                                {
                                    if (SourceText.Length > end)
                                    {
                                        ret.Append(SourceText.Substring(end));
                                    }
                                }
                                else
                                {
                                    ret.Append(SourceText.Substring(end, matchesAll[k + 1].Index - end));
                                }
                            }
                        }
                    }
                    else
                    {
                        ret.Append(SourceText);
                    }
                }
                else if (TagPrefix[TagPrefix.Length - 1] == '.') // eg. user.
                {
                    tablename = TagPrefix.Replace(".", ""); // user
                    pattern = "\\{\\$" + tablename + "\\.\\S*?\\}"; // eg. "{$user.
                    Regex regexTable = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection matchesTable = regexTable.Matches(SourceText.ToString());
                    if (matchesTable.Count > 0)
                    {
                        if (matchesTable[0].Index > 0)
                        {
                            ret.Append(SourceText.Substring(0, matchesTable[0].Index));
                        }

                        for (int k = 0; k < matchesTable.Count; k++)
                        {
                            var = matchesTable[k].Value.Replace("{$", "").Replace("}", "");
                            // A matched tag always holds a dot, so the column is the text between
                            // the first and second dots: {$user.first.name} gives column first.
                            string[] varlist = var.Split(new string[] { "." }, StringSplitOptions.None);
                            if (varlist.Length > 1)
                            {
                                colname = varlist[1];
                            }
                            string resolved = ResolveTag(matchesTable[k].Value, tablename, colname, var);
                            if (resolved != null)
                            {
                                ret.Append(resolved);
                                int end = matchesTable[k].Index + matchesTable[k].Value.Length;
                                if (k == matchesTable.Count - 1)
                                {
                                    if (SourceText.Length > end)
                                    {
                                        ret.Append(SourceText.Substring(end));
                                    }
                                }
                                else
                                {
                                    ret.Append(SourceText.Substring(end, matchesTable[k + 1].Index - end));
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
                    // Any other prefix matches only {$prefix} itself, case-insensitively, with
                    // column and full name set to the prefix and no table.
                    pattern = "\\{\\$" + TagPrefix /* user */ + "\\}"; // "{$user}"
                    var = TagPrefix;
                    colname = TagPrefix;
                    Regex regexSingle = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection matchesSingle = regexSingle.Matches(SourceText.ToString());
                    if (matchesSingle.Count > 0)
                    {
                        if (matchesSingle[0].Index > 0)
                        {
                            ret.Append(SourceText.Substring(0, matchesSingle[0].Index));
                        }

                        for (int k = 0; k < matchesSingle.Count; k++)
                        {
                            string resolved = ResolveTag(matchesSingle[k].Value, tablename, colname, var);
                            if (resolved != null)
                            {
                                ret.Append(resolved);
                                int end = matchesSingle[k].Index + matchesSingle[k].Value.Length;
                                if (k == matchesSingle.Count - 1)
                                {
                                    if (SourceText.Length > end)
                                    {
                                        ret.Append(SourceText.Substring(end));
                                    }
                                }
                                else
                                {
                                    ret.Append(SourceText.Substring(end, matchesSingle[k + 1].Index - end));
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
            else
            {
                ret.Append(SourceText);
            }

            return ret;
        }

        // the $string is case1, tablename is case2, colname is case3, case4 is case2.case3
        private string ResolveTag(string case1, string case2, string case3, string case4)
        {
            if (compileTagHandler == null)
            {
                return case1;
            }

            if (context == null)
            {
                context = new CompileContext();
            }
            context.Compiler = Compiler;
            context.Element = Element;
            // TagName, TagAttributes and TagFooter are lowercased while TagContent keeps its case,
            // so {$User.Name} arrives as {$user.name}, user, Name and user.name.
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
                // Cleared before each tag, so a StopProcessing set for the previous tag cannot
                // make handlers skip this one and an old Replacement cannot carry over.
                result.Replacement = null;
                result.IsReplaced = false;
                result.StopProcessing = false;
            }

            // Every subscriber runs with the same objects; handlers that return early when
            // StopProcessing is set, like Asc.String and Catch.String, let the first answer stand.
            compileTagHandler(context, result);

            // Unanswered tags stay as written, so unknown tags pass through to the output
            // unchanged.
            if (!result.IsReplaced)
            {
                return case1;
            }

            // A handler that sets IsReplaced with a null Replacement deletes the tag.
            return result.Replacement ?? "";
        }
    }

    /// <summary>
    /// Holds one tag's answer; a new instance starts with an empty Replacement, which ResolveTag
    /// would also return for a null one.
    /// </summary>
    internal class TagResult
    {
        public bool IsReplaced;
        public bool StopProcessing;
        public string Replacement = "";
    }
}
