/*
 * Expands `{$...}` placeholders in Input by raising the CompileTag event once for each
 * placeholder, then splicing the handler's answer back in between the untouched surrounding text.
 * Execute picks one of three regex patterns based on TagSign and walks the matches from left to
 * right. For each match it calls CompileOneTag, which fills a reused InCompileTag/OutCompileTag
 * pair, raises the event, and decides whether to replace or keep the placeholder. Output goes into
 * Owner.OperationResult, a builder shared through the owner, so every Execute call empties it
 * first. A caller must therefore read or copy the returned builder before the next Execute on the
 * same owner.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace LordaTor.EQMLCompiler
{
    internal class CompileCSharpOperation
    {
        /// <summary>
        /// Supplies OperationResult, the builder that Execute clears and returns, and is passed on
        /// to every tag handler through InCompileTag.Owner.
        /// </summary>
        public CodeCompiler Owner;
        /// <summary>
        /// Handed unchanged to each InCompileTag so a handler can see the enclosing element.
        /// </summary>
        public InCompileElement Parent;
        /// <summary>
        /// Selects the match mode. Empty matches any `{$...}` tag. A value ending in '.' matches
        /// tags under that header, such as "page." matching `{$page.title}`. Any other value
        /// matches one exact tag name. The last two modes ignore case.
        /// </summary>
        public string TagSign;
        /// <summary>
        /// Text to scan; null or empty gives an empty result.
        /// </summary>
        public string Input;

        /// <summary>
        /// Reused by CompileOneTag for every tag, so a handler that keeps a reference to either
        /// object sees it overwritten on the next tag.
        /// </summary>
        InCompileTag _inBindTag;
        OutCompileTag _outBindTag;
        /// <summary>
        /// When this has no subscribers, Execute copies Input through unchanged.
        /// </summary>
        public event CompileTagEventHander CompileTag;

        /// <summary>
        /// Returns the shared Owner.OperationResult builder rather than a new one.
        /// </summary>
        public StringBuilder Execute()
        {
            // Empties the shared builder so text left by an earlier operation on the same owner
            // does not end up in this result.
            if (Owner.OperationResult.Length > 0)
            {
                Owner.OperationResult.Remove(0, Owner.OperationResult.Length);
            }
            StringBuilder result = Owner.OperationResult;
            if (Input == null || Input == "")
            {
                return result;
            }
            if (CompileTag != null)
            {
                string tagPattern = "";
                string tagHeader = "";
                string tagName = "";
                string tagFullName = "";
                if (String.IsNullOrEmpty(TagSign))
                {
                    // Any `{$`…`}` with no whitespace inside counts as a tag. For "Hi
                    // {$user.name}!" the match sits at index 3 with length 12. "Hi " is copied
                    // first, and the handler gets header "user" and name "name". Since 3 + 12 = 15
                    // is less than the length 16, the trailing "!" is copied after the output.
                    tagPattern = @"\{\$\S*?\}";
                    Regex tagRegex = new Regex(tagPattern, RegexOptions.Singleline);
                    MatchCollection tagMatches = tagRegex.Matches(Input.ToString());
                    if (tagMatches.Count > 0)
                    {
                        // Text before the first tag is copied verbatim; later gaps are copied
                        // after each tag's output.
                        if (tagMatches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, tagMatches[0].Index));
                        }
                        for (int tagIndex = 0; tagIndex < tagMatches.Count; tagIndex++)
                        {
                            tagFullName = tagMatches[tagIndex].Value.Replace("{$", "").Replace("}", "");
                            // A dotted name uses only its first two parts, so "a.b.c" gives header
                            // "a" and name "b", while the full name keeps all three.
                            if (tagFullName.Contains("."))
                            {
                                string[] tags = tagFullName.Split('.');
                                if (tags.Length > 1)
                                {
                                    tagHeader = tags[0];
                                    tagName = tags[1];
                                }
                            }
                            else
                            {
                                // Undotted tags reset the header so a preceding dotted tag's
                                // header is not carried over.
                                tagHeader = "";
                                tagName = tagFullName;
                            }
                            string output = CompileOneTag(tagMatches[tagIndex].Value, tagHeader, tagName, tagFullName);
                            if (output != null)
                            {
                                result.Append(output);
                                // After the last tag, the rest of Input is copied. Otherwise only
                                // the gap up to the next match's start is copied, so each
                                // character outside tags is written once.
                                if (tagIndex == tagMatches.Count - 1)
                                {
                                    if (Input.Length > tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)
                                    {
                                        result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length,
                                        tagMatches[tagIndex + 1].Index - (tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)));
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
                    // Removes every dot, so "page." becomes the header "page", which is inserted
                    // into the pattern ahead of the required dot.
                    tagHeader = TagSign.Replace(".", "");
                    tagPattern = @"\{\$" + tagHeader + @"\.\S*?\}";
                    Regex tagRegex = new Regex(tagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection tagMatches = tagRegex.Matches(Input.ToString());
                    if (tagMatches.Count > 0)
                    {
                        if (tagMatches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, tagMatches[0].Index));
                        }
                        for (int tagIndex = 0; tagIndex < tagMatches.Count; tagIndex++)
                        {
                            tagFullName = tagMatches[tagIndex].Value.Replace("{$", "").Replace("}", "");
                            string[] tags = tagFullName.Split('.');
                            if (tags.Length > 1)
                            {
                                // The header passed on comes from TagSign, not from the matched
                                // text. A case-insensitive match such as `{$PAGE.x}` therefore
                                // still reports header "page".
                                tagName = tags[1];
                            }
                            string output = CompileOneTag(tagMatches[tagIndex].Value, tagHeader, tagName, tagFullName);
                            if (output != null)
                            {
                                result.Append(output);
                                if (tagIndex == tagMatches.Count - 1)
                                {
                                    if (Input.Length > tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)
                                    {
                                        result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length,
                                        tagMatches[tagIndex + 1].Index - (tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)));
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
                    // Exact mode: only `{$` + TagSign + `}` matches, with an empty header and
                    // TagSign as both name and full name for every match.
                    tagPattern = @"\{\$" + TagSign + @"\}";
                    tagFullName = TagSign;
                    tagName = TagSign;
                    Regex tagRegex = new Regex(tagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection tagMatches = tagRegex.Matches(Input.ToString());
                    if (tagMatches.Count > 0)
                    {
                        if (tagMatches[0].Index > 0)
                        {
                            result.Append(Input.Substring(0, tagMatches[0].Index));
                        }
                        for (int tagIndex = 0; tagIndex < tagMatches.Count; tagIndex++)
                        {
                            string output = CompileOneTag(tagMatches[tagIndex].Value, tagHeader, tagName, tagFullName);
                            if (output != null)
                            {
                                result.Append(output);
                                if (tagIndex == tagMatches.Count - 1)
                                {
                                    if (Input.Length > tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)
                                    {
                                        result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length));
                                    }
                                }
                                else
                                {
                                    result.Append(Input.Substring(tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length,
                                        tagMatches[tagIndex + 1].Index - (tagMatches[tagIndex].Index + tagMatches[tagIndex].Value.Length)));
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
                // With no handler attached, nothing can transform tags, so the input is returned
                // as is.
                result.Append(Input);
            }

            return result;
        }

        /// <summary>
        /// Fills the shared input object for one tag, raises CompileTag and returns the replacement
        /// text. That is the handler's Value when it sets IsTransfrom (an empty string if Value is
        /// null), and otherwise the original tag text.
        /// </summary>
        string CompileOneTag(string tag, string tagHeader, string tagName, string tagFullName)
        {
            if (CompileTag != null)
            {
                if (_inBindTag == null)
                {
                    _inBindTag = new InCompileTag();
                }
                _inBindTag.Owner = Owner;
                _inBindTag.Parent = Parent;
                // Tag, header and full name are lowered so handlers can compare without regard to
                // case, while Name keeps the casing found in the text or in TagSign.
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
                    // Resets the reused output so a flag or value the handler set for the previous
                    // tag cannot affect this one.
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
                    else
                    {
                        return _outBindTag.Value;
                    }
                }
                else
                {
                    // A tag the handler did not transform stays in the text exactly as matched;
                    // `{$Unknown}` remains `{$Unknown}`.
                    return tag;
                }
            }
            else
            {
                return tag;
            }
        }
    }
}
