/*
 * Turns markup text into generated C# statements. It finds the top-level element pairs, lets the
 * CompileElement event rewrite each one, and sends the text between them to CompileTags along with
 * the CompileTag handler. Execute matches open and close tags with regexes chosen by ElementSign,
 * then pairs each outermost open tag with its close tag by counting. Results go to Code, while
 * handlers add to Function and Member. Before an element is raised, Protect swaps its nested
 * top-level elements for `{--protectedN--}` placeholders. After the handler runs, RestoreCode or
 * RestoreFunction compiles those pieces with a child CompileElements, splices the results back,
 * and fills `{--replaceN--}` tokens from the handler's Replace array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace LordaTor.EQMLCompiler
{
    internal class CompileElements
    {
        public CodeCompiler Owner;
        public InCompileElement Parent;
        /// <summary>
        /// Element selector. Empty matches any tag. A value ending in ':' matches element names
        /// that start with it. Any other value matches one exact element name. Execute lowers it in
        /// place.
        /// </summary>
        public string ElementSign;
        public string Input;

        /// <summary>
        /// Raised once for each top-level element. Without subscribers, every element is emitted as
        /// a literal `result.Append(...)` statement.
        /// </summary>
        public event CompileElementEventHander CompileElement;
        public event CompileTagEventHander CompileTag;

        /// <summary>
        /// The element being compiled, kept so RestoreCode and RestoreFunction can read its Name
        /// and Replace after the handler has run.
        /// </summary>
        InCompileElement _inCompileElement;
        OutCompileElement _outCompileElement;
        /// <summary>
        /// Size of the placeholder array, taken from the open-tag count of the input that contained
        /// the current element.
        /// </summary>
        int _maxElementNo;

        /// <summary>
        /// Number of placeholders Protect has issued for the current element; placeholder N refers
        /// to _protectedString[N].
        /// </summary>
        int _protectedCount = 0;
        string[] _protectedString;

        /// <summary>
        /// Generated output. Code holds statements in document order, while Function and Member
        /// collect what handlers put into the matching OutCompileElement builders.
        /// </summary>
        public StringBuilder Function = new StringBuilder();
        public StringBuilder Member = new StringBuilder();
        public StringBuilder Code = new StringBuilder();

        public void Execute()
        {
            // Null or empty input leaves Code, Function and Member untouched.
            if (Input == null || Input.Length == 0)
            {
                return;
            }
            
            string openTagPattern = "";
            string closeTagPattern = "";
            Regex openRegex;
            Regex closeRegex;
            if (string.IsNullOrEmpty(ElementSign))
            {
                // Default mode: an open tag is either a bare `<name>` or any `<...` ending in a
                // double quote, optional whitespace and `>`. A tag with attributes therefore has
                // to end in a quoted value to match.
                openTagPattern = @"<\w*?>|<.*?""\s*?>";
                openRegex = new Regex(openTagPattern, RegexOptions.Singleline);
                
                closeTagPattern = @"</\w*?>";
                closeRegex = new Regex(closeTagPattern, RegexOptions.Singleline);
            }
            else if (ElementSign[ElementSign.Length - 1] == ':')
            {
                ElementSign = ElementSign.ToLower();
                // Prefix mode: with "asp:", both `<asp:label>` and `<asp:label id="x">` match, and
                // any close tag starting with `</asp:` counts as a closing tag.
                openTagPattern = "<" + ElementSign + @".*?>|<" + ElementSign + @".*?""\s*?>";
                openRegex = new Regex(openTagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                closeTagPattern = @"</" + ElementSign + @".*?>";
                closeRegex = new Regex(closeTagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            else
            {
                ElementSign = ElementSign.ToLower();
                // Exact mode: `<name>`, or `<name` followed by whitespace and more text up to `>`.
                // So `<names>` is not taken for `<name>`.
                openTagPattern = "<" + ElementSign + @">|<" + ElementSign + @"\s.*?(\s*?|""\s*?)>";
                openRegex = new Regex(openTagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                closeTagPattern = @"</" + ElementSign + @">";
                closeRegex = new Regex(closeTagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            MatchCollection openMatches = openRegex.Matches(Input);
            MatchCollection closeMatches = closeRegex.Matches(Input);

            if (openMatches == null && closeMatches == null)
            {
                return;
            }
            if (openMatches == null)
            {
                Exception exception = new Exception("开标签与闭标签个数不一致，开标签0个，闭标签" + closeMatches.Count + "个");
                throw exception;
            }
            if (closeMatches == null)
            {
                Exception exception = new Exception("开标签与闭标签个数不一致，开标签" + openMatches.Count + "个，闭标签0个");
                throw exception;
            }

            // Each open tag needs a close tag from the matching pattern. Unequal counts stop
            // compilation with an exception whose message carries both counts.
            if (openMatches.Count != closeMatches.Count)
            {
                Exception exception = new Exception("开标签与闭标签个数不一致，开标签" + openMatches.Count + "个，闭标签" + closeMatches.Count + "个");
                throw exception;
            }

            if (openMatches.Count > 0)
            {
                int exeIndex = 0;
                int totalNum = openMatches.Count;
                // 开标签索引
                int[] openIndex = new int[totalNum];
                // 闭标签索引
                int[] closeIndex = new int[totalNum];

                // 标签匹配查找
                for (int i = 0; i < totalNum; i++)
                {
                    // Open tags that start before the close of the last recorded pair are nested
                    // inside it. They are handled later when that element's protected content is
                    // compiled.
                    if (i > 0 && openMatches[i].Index < closeMatches[closeIndex[exeIndex - 1]].Index)
                    {
                        // 跳过已查找的
                        continue;
                    }

                    // An open tag's partner is the first later close where the opens counted from
                    // i that come before it equal the closes between the two. Take opens 0, 3, 14
                    // and closes 6, 10, 17 in `<a><a></a></a><a></a>`. Close 6 gives 2 opens and 1
                    // close, so it fails. Close 10 gives 2 and 2, so the pair is (0,1). Open 3 is
                    // skipped as nested. Open 14 pairs with close 17.
                    for (int j = 0; j < totalNum; j++)
                    {
                        if (closeMatches[j].Index > openMatches[i].Index)
                        {
                            int openNum = 0;
                            int closeNum = 0;
                            // 计算开始标签个数
                            for (int k = i; k < totalNum; k++)
                            {
                                if (openMatches[k].Index < closeMatches[j].Index)
                                {
                                    openNum++;
                                }
                            }
                            // 计算闭始标签个数
                            for (int k = 0; k <= j; k++)
                            {
                                if (closeMatches[k].Index <= closeMatches[j].Index && closeMatches[k].Index > openMatches[i].Index)
                                {
                                    closeNum++;
                                }
                            }
                            if (openNum == closeNum)
                            {
                                openIndex[exeIndex] = i;
                                closeIndex[exeIndex] = j;
                                exeIndex++;
                                break;
                            }
                        }
                    }
                }

                

                int allLength = Input.Length;
                // Text ahead of the first top-level element only goes through tag compilation. The
                // builder CompileTags returns is emptied once its text has been copied into Code.
                if (openMatches[0].Index > 0)
                {
                    CompileTags compileTags = new CompileTags();
                    compileTags.Owner = Owner;
                    compileTags.Parent = this.Parent;
                    compileTags.Input = Input.Substring(0,openMatches[openIndex[0]].Index);
                    compileTags.CompileTag += CompileTag;
                    StringBuilder result = compileTags.Execute();
                    Code.Append(result);
                    result.Remove(0,result.Length);
                }

                for (int i = 0; i < exeIndex; i++)
                {
                    int start = 0;
                    int length = 0;
                    start = openMatches[openIndex[i]].Index;
                    // The length runs from the open tag's start to the end of its matching close
                    // tag, so the element is compiled as one unit with both tags included.
                    length = (closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length) - start;
                    // totalNum becomes the size of the placeholder array used when this element's
                    // inner content is protected.
                    Code.Append(CompileOneElement(Input.Substring(start, length), totalNum));
                    // Between two elements, only the gap up to the next top-level open tag is
                    // tag-compiled. After the last element, the remainder of the input is.
                    if (i != exeIndex - 1)
                    {
                        start = closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length;
                        length = openMatches[openIndex[i + 1]].Index - start;
                        CompileTags compileTags = new CompileTags();
                        compileTags.Owner = Owner;
                        compileTags.Parent = this.Parent;
                        compileTags.Input = Input.Substring(start, length);
                        compileTags.CompileTag += CompileTag;
                        StringBuilder result = compileTags.Execute();
                        Code.Append(result);
                        result.Remove(0,result.Length);
                    }
                    else
                    {
                        start = closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length;
                        length = allLength - start;
                        CompileTags compileTags = new CompileTags();
                        compileTags.Owner = Owner;
                        compileTags.Parent = this.Parent;
                        compileTags.Input = Input.Substring(start, length);
                        compileTags.CompileTag += CompileTag;
                        StringBuilder result = compileTags.Execute();
                        Code.Append(result);
                        result.Remove(0, result.Length);
                    }
                }
            }
            else
            {
                // No element of the selected kind was found, so the whole input is tag-compiled as
                // plain text.
                CompileTags compileTags = new CompileTags();
                compileTags.Owner = Owner;
                compileTags.Parent = this.Parent;
                compileTags.Input = Input;
                compileTags.CompileTag += CompileTag;
                StringBuilder result = compileTags.Execute();
                Code.Append(result);
                result.Remove(0, result.Length);
            }
        }

        /// <summary>
        /// Empties all three outputs and the reused output builders, and drops the current element.
        /// The same child instance in RestoreCode and RestoreFunction can then compile the next
        /// protected piece without its earlier output.
        /// </summary>
        public void Clear()
        {
            Code.Remove(0, Code.Length);
            Function.Remove(0, Function.Length);
            Member.Remove(0, Member.Length);
            _inCompileElement = null;
            if (_outCompileElement != null)
            {
                _outCompileElement.Value.Remove(0, _outCompileElement.Value.Length);
                _outCompileElement.Function.Remove(0, _outCompileElement.Function.Length);
                _outCompileElement.Member.Remove(0, _outCompileElement.Member.Length);
                _outCompileElement = null;
            }
        }


        /// <summary>
        /// 编译最外层的标签
        /// </summary>
        /// <param name="outerElement">最外层标签对</param>
        /// <param name="maxCount">给定的最大替代字符串个数</param>
        StringBuilder CompileOneElement(string outerElement, int maxCount)
        {
            // Handler path, in order: wrap the element in a fresh InCompileElement, reset the
            // reused output, and protect nested elements. Then run the handler, collect its Member
            // text, and only after that restore placeholders.
            if (CompileElement != null)
            {
                _inCompileElement = new InCompileElement(outerElement,ElementSign);
                if (_outCompileElement == null)
                {
                    _outCompileElement = new OutCompileElement();
                }
                else
                {
                    _outCompileElement.Break = false;
                    _outCompileElement.IsTransfrom = false;
                    _outCompileElement.Value.Remove(0, _outCompileElement.Value.Length);
                    _outCompileElement.Function.Remove(0, _outCompileElement.Function.Length);
                    _outCompileElement.Member.Remove(0, _outCompileElement.Member.Length);
                }
                // Protect sizes its array from this, and placeholder numbering restarts at zero
                // for every element.
                _maxElementNo = maxCount;
                _protectedCount = 0;

                _inCompileElement.Owner = Owner;
                _inCompileElement.NET = this;
                _inCompileElement.Parent = Parent; 
                // Nested elements in the inner markup become `{--protectedN--}` placeholders, so
                // the handler sees only this element's own level. RestoreCode or RestoreFunction
                // compiles them after the handler returns.
                _inCompileElement.InnerEQML = Protect(_inCompileElement.InnerEQML);
                // Replace starts out null. If a handler sets it, its `{--replaceN--}` tokens are
                // substituted during restore.
                _inCompileElement.ID = "";
                _inCompileElement.Replace = null;
                CompileElement(_inCompileElement, _outCompileElement);
                Member.Append(_outCompileElement.Member);
                // When the handler produced Function text, placeholders are resolved there, and
                // Value is then returned without its own placeholders being restored.
                if (_outCompileElement.Function.Length > 0)
                {
                    RestoreFunction(_outCompileElement.Function);
                }
                if (_outCompileElement.IsTransfrom)
                {
                    // Value placeholders are restored only when no Function text exists, so each
                    // element's nested pieces are spliced into just one of the two.
                    if (_outCompileElement.Function.Length == 0 && _outCompileElement.Value.Length > 0)
                    {
                        RestoreCode(_outCompileElement.Value);
                    }
                    return _outCompileElement.Value;
                }
                // If the handler did not transform the element, a statement that writes the
                // original text literally is appended after anything the handler left in Value.
                // `<a x="1">` becomes result.Append("<a x=\"1\">");.
                _outCompileElement.Value.Append("result.Append(\"" + TransformString(outerElement) + "\");\r\n");
                return _outCompileElement.Value;
            }
            else
            {
                // Without an element handler, each element becomes that literal-append statement
                // inside a new output object.
                _outCompileElement = new OutCompileElement();
                _outCompileElement.Value.Append("result.Append(\"" + TransformString(outerElement) + "\");\r\n");
                return _outCompileElement.Value;
            }
        }

        /// <summary>
        /// 保护
        /// </summary>
        string Protect(string input)
        {
            // A new array is created for each element, so pieces stored for a previous element are
            // dropped.
            _protectedString = new string[_maxElementNo];
            StringBuilder protectString = new StringBuilder();
            string openTagPattern = "";
            string closeTagPattern = "";
            // Rebuilds the same three pattern forms as Execute; ElementSign has already been
            // lowered there.
            if (string.IsNullOrEmpty(ElementSign))
            {
                openTagPattern = @"<\w*?>|<.*?""\s*?>";
                closeTagPattern = @"</\w*?>";
            }
            else if (ElementSign[ElementSign.Length - 1] == ':')
            {
                openTagPattern = "<" + ElementSign + @".*?>|<" + ElementSign + @".*?""\s*?>";
                closeTagPattern = @"</" + ElementSign + @".*?>";
            }
            else
            {
                openTagPattern = "<" + ElementSign + @">|<" + ElementSign + @"\s.*?(\s*?|""\s*?)>";
                closeTagPattern = @"</" + ElementSign + @">";
            }
            Regex openRegex = new Regex(openTagPattern,RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex closeRegex = new Regex(closeTagPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection openMatches = openRegex.Matches(input);
            MatchCollection closeMatches = closeRegex.Matches(input);

            // Unbalanced or element-free inner markup is returned unchanged with no placeholders,
            // rather than raising an error as Execute does.
            if (openMatches == null || closeMatches == null || openMatches.Count != closeMatches.Count)
            {
                return input;
            }
            if (openMatches.Count > 0)
            {
                int exeIndex = 0;
                int totalNum = openMatches.Count;
                // 开标签索引
                int[] openIndex = new int[totalNum];
                // 闭标签索引
                int[] closeIndex = new int[totalNum];

                // 标签匹配查找
                for (int i = 0; i < totalNum; i++)
                {
                    if (i > 0 && openMatches[i].Index < closeMatches[closeIndex[exeIndex - 1]].Index)
                    {
                        // 跳过已查找的
                        continue;
                    }

                    for (int j = 0; j < totalNum; j++)
                    {
                        if (closeMatches[j].Index > openMatches[i].Index)
                        {
                            int openNum = 0;
                            int closeNum = 0;
                            // 计算开始标签个数
                            for (int k = i; k < totalNum; k++)
                            {
                                if (openMatches[k].Index < closeMatches[j].Index)
                                {
                                    openNum++;
                                }
                            }
                            // 计算闭始标签个数
                            for (int k = 0; k <= j; k++)
                            {
                                if (closeMatches[k].Index <= closeMatches[j].Index && closeMatches[k].Index > openMatches[i].Index)
                                {
                                    closeNum++;
                                }
                            }
                            if (openNum == closeNum)
                            {
                                openIndex[exeIndex] = i;
                                closeIndex[exeIndex] = j;
                                exeIndex++;
                                break;
                            }
                        }
                    }
                }

                int allLength = input.Length;
                // Top-level elements become placeholders and all other text is kept. Inner text
                // `x<a>y</a>z` turns into `x{--protected0--}z`, with `<a>y</a>` stored in slot 0.
                if (openMatches[0].Index > 0)
                {
                    protectString.Append(input.Substring(0,openMatches[openIndex[0]].Index));
                }
                for (int i = 0; i < exeIndex ; i++)
                {
                    int start = 0;
                    int length = 0;
                    start = openMatches[openIndex[i]].Index;
                    length = (closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length) - start;
                    protectString.Append(ProtectOneElement(input.Substring(start, length)));
                    if (i != exeIndex - 1)
                    {
                        start = closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length;
                        length = openMatches[openIndex[i + 1]].Index - start;
                        protectString.Append(input.Substring(start, length));
                    }
                    else
                    {
                        start = closeMatches[closeIndex[i]].Index + closeMatches[closeIndex[i]].Length;
                        length = allLength - start;
                        protectString.Append(input.Substring(start, length));
                    }
                }
            }
            else 
            {
                return input;
            }
            return protectString.ToString();
        }

        /// <summary>
        /// Compiles each stored piece with a child CompileElements whose Parent is the current
        /// element, and splices the child's Code in at that piece's placeholder. The child's
        /// Function and Member are added to this instance. Afterwards the handler's Replace entries
        /// are substituted in both result and Function.
        /// </summary>
        internal void RestoreCode(StringBuilder result)
        {
            //还原被保护的结构标签
            if (_protectedCount > 0)
            {
                CompileElements compileElements = new CompileElements();
                compileElements.Owner = Owner;
                compileElements.Parent = _inCompileElement;
                compileElements.ElementSign = ElementSign;
                compileElements.CompileElement += CompileElement;
                compileElements.CompileTag += CompileTag;
                for (int i = 0; i < _protectedCount; i++)
                {
                    compileElements.Input = _protectedString[i];
                    compileElements.Execute();
                    // Inside a "c#" element the placeholder sits in raw code, so child code goes
                    // in as is. Elsewhere it sits inside a string literal, so the splice closes
                    // the literal, inserts the code and opens a new one.
                    // result.Append("x{--protected0--}z"); becomes result.Append("x");, then the
                    // child code, then result.Append("z");.
                    if (_inCompileElement.Name == "c#")
                    {
                        result.Replace("{--protected" + i.ToString() + "--}", compileElements.Code.ToString());
                    }
                    else
                    {
                        result.Replace("{--protected" + i.ToString() + "--}", "\");\r\n" + compileElements.Code.ToString() + "            result.Append(\"");
                    }
                    Function.Append(compileElements.Function);
                    Member.Append(compileElements.Member);
                    // Clears the child so the next piece's Code, Function and Member start out
                    // empty.
                    compileElements.Clear();
                }
            }

            // Token N is replaced by Replace[N]; for example `{--replace0--}` becomes Replace[0].
            if (_inCompileElement.Replace != null)
            {
                for (int i = 0; i < _inCompileElement.Replace.Length; i++)
                {
                    result.Replace("{--replace" + i.ToString() + "--}", _inCompileElement.Replace[i]);
                    Function.Replace("{--replace" + i.ToString() + "--}", _inCompileElement.Replace[i]);
                }
            }
        }

        /// <summary>
        /// Works like RestoreCode but on the handler's Function text. Child Function output is
        /// gathered in subFunction and appended after the element's own restored function. Replace
        /// tokens are then applied again across all of Function, including earlier elements' text
        /// and the child functions.
        /// </summary>
        void RestoreFunction(StringBuilder result)
        {
            StringBuilder subFunction = new StringBuilder();
            //还原被保护的结构标签
            if (_protectedCount > 0)
            {
                CompileElements compileElements = new CompileElements();
                compileElements.Owner = Owner;
                compileElements.Parent = _inCompileElement;
                compileElements.ElementSign = ElementSign;
                compileElements.CompileElement += CompileElement;
                compileElements.CompileTag += CompileTag;
                for (int i = 0; i < _protectedCount; i++)
                {
                    compileElements.Input = _protectedString[i];
                    compileElements.Execute();
                    if (_inCompileElement.Name == "c#")
                    {
                        result.Replace("{--protected" + i.ToString() + "--}", compileElements.Code.ToString());
                    }
                    else
                    {
                        // Uses the same splice rule as RestoreCode: raw insertion for "c#", and
                        // closing and reopening the literal otherwise.
                        result.Replace("{--protected" + i.ToString() + "--}", "\");\r\n" + compileElements.Code.ToString() + "            result.Append(\"");
                    }                    
                    subFunction.Append(compileElements.Function);
                    Member.Append(compileElements.Member);                    
                    compileElements.Clear();
                }
            }

            if (_inCompileElement.Replace != null)
            {
                for (int i = 0; i < _inCompileElement.Replace.Length; i++)
                {
                    result.Replace("{--replace" + i.ToString() + "--}", _inCompileElement.Replace[i]);
                }
            }

            Function.Append(result);
            Function.Append(subFunction);
            if (_inCompileElement.Replace != null)
            {
                for (int i = 0; i < _inCompileElement.Replace.Length; i++)
                {
                    Function.Replace("{--replace" + i.ToString() + "--}", _inCompileElement.Replace[i]);
                }
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        string ProtectOneElement(string input)
        {
            // Stores the piece in the next free slot of the array Protect sized to _maxElementNo
            // and returns its numbered placeholder.
            _protectedString[_protectedCount] = input;
            string replaceString = "{--protected" + _protectedCount.ToString() + "--}";
            _protectedCount++;
            return replaceString;
        }

        /// <summary>
        /// Escapes text for a C# double-quoted literal. Backslashes are doubled first so the ones
        /// added for quotes and line breaks are not doubled again: `say "hi"` becomes `say \"hi\"`,
        /// and `\` becomes `\\`.
        /// </summary>
        private static string TransformString(string input)
        {
            input = input.Replace("\\", "\\\\");
            input = input.Replace("\"", "\\\"");
            input = input.Replace("\n", "\\n");
            input = input.Replace("\r", "\\r");
            return input;
        }
    }
}
