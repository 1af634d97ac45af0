using System;
using System.Collections.Generic;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// pageurl标签的解释类
    /// </summary>
    internal class PageUrl
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int PageUrlCount = 0;

        /// <summary>
        /// 编译pageurl标签
        /// </summary>
        /// <param name="IN"></param>
        /// <param name="OUT"></param>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // An earlier handler has already finished this element, so no field or statement is
            // emitted. This method sets the same flag at its end so that later handlers stop at
            // this check in turn.
            if (OUT.Finished)
            {
                return;
            }
            // The name test is exact, so only elements named pageurl are compiled here. For any
            // other element OUT is left untouched and the element goes on to other handlers.
            if (IN.Name == "pageurl")
            {
                string tClassPath = IN.Owner.CurrentPath; //当前编译类的物理路径

                string tPagePath = IN.GetAttribute("pagepath");

                // When this is empty or missing, the default mode expression below is kept, and
                // the generated class then chooses between the static and the dynamic URL at
                // runtime.
                string tIsStatic = IN.GetAttribute("isstatic");

                string tStaticExtension = ".html";

                // Text inserted ahead of the file name in the static form only; dynamic URLs never
                // contain it. It reaches the emitters as written, neither trimmed nor lower-cased
                // here, and the rooted emitters strip their own prefix character from its start.
                string tStaticDirectoryPath = IN.GetAttribute("staticdirectorypath");


                // Mode text handed to every emitter. Each emitter compares it with the literals
                // true and false to fix a form at compile time. Any other text, this default
                // included, is pasted verbatim as the condition of a generated if statement.
                string tStaticCodeString = "this._isStaticMode"; //是否静态方式的代码


                // The compact parameter arrays stay null when no attribute survives the filter
                // below. The emitters only index them in their one- and many-parameter branches,
                // which are reached only when the count is at least one.
                string[] tAttributeNames = null;
                // Temporary arrays filled by GetAttributes with every attribute of the element;
                // the filter below blanks entries in place instead of removing them.
                string[] tAttributeNames_Temp = null;
                string[] tAttributeValues = null;
                string[] tAttributeValues_Temp = null;
                // Number of attributes that become URL parameters; every emitter branches on
                // whether this is zero, one or more than one.
                int tAttributeLength = 0;


                // Trim removes surrounding whitespace that would otherwise defeat the prefix
                // tests. Lower-casing makes the prefix and .esp tests case-insensitive and also
                // makes the path written into every generated URL lower case, e.g. /News/List.ESP
                // becomes /news/list.esp.
                tPagePath = tPagePath.Trim().ToLower();
                
                // An explicit isstatic value is turned into expression text in the parent
                // element's context. If that text comes out as exactly true or false the emitters
                // fix the form at compile time; otherwise it becomes the runtime condition.
                if (!string.IsNullOrEmpty(tIsStatic))
                {
                    tStaticCodeString = IN.Owner.ToExpression(tIsStatic, IN.Parent).ToString();
                }

                IN.GetAttribute(ref tStaticExtension, "staticextension");

                // Incremented before the ID is built, so numbering starts at one rather than zero.
                PageUrlCount++;
                
                // The ID names the generated field (_pageUrlN) and, in the many-parameter dynamic
                // shapes, the generated local flag (pageUrlNIsFirstKey). Both names must be unique
                // in the compiled class, which the counter provides.
                IN.ID = "pageUrl" + PageUrlCount;
                // The ID is registered in lower case. Any lookup in UsedIds therefore has to
                // lower-case the name before comparing.
                IN.Owner.UsedIds.Add(IN.ID.ToLower());//添加到编译类的所有ID集合中
                
                // Declares the field that the emitted body statements assign and that {$url}
                // resolves to. For the first element this writes private string _pageUrl1; into
                // the field declarations.
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + ";\r\n");



                // GetAttributes fills the two temporary arrays in parallel, so name i belongs to
                // value i. When it returns false nothing is collected and the count stays zero, so
                // the tag produces a parameterless URL.
                if (IN.GetAttributes(ref tAttributeNames_Temp, ref tAttributeValues_Temp))
                {
                    for (int j = 0; j < tAttributeNames_Temp.Length; j++)
                    {
                        // Reserved attributes, and any attribute whose value is empty, are
                        // excluded by blanking their name. The comparisons are exact, so only
                        // these four lower-case names are reserved. Dropping empty values here
                        // lets the emitters treat every literal parameter value as present and
                        // write it without a runtime test.
                        if (tAttributeNames_Temp[j] == "pagepath" ||
                            tAttributeNames_Temp[j] == "isstatic" ||
                            tAttributeNames_Temp[j] == "staticdirectorypath" ||
                            tAttributeNames_Temp[j] == "staticextension" ||
                            tAttributeValues_Temp[j] == "")
                        {
                            tAttributeNames_Temp[j] = "";
                        }
                        else
                        {
                            // Counts only the entries that will become parameters, so the arrays
                            // below can be allocated at their exact size.
                            tAttributeLength++;
                        }
                    }
                }
                // The second pass copies the surviving pairs in their original attribute order.
                // Example: pagepath, id=5, page with an empty value and sort=a give names [id,
                // sort] and values [5, a], with a count of two.
                if (tAttributeLength > 0)
                {
                    tAttributeNames = new string[tAttributeLength];
                    tAttributeValues = new string[tAttributeLength];
                    int j = 0;
                    for (int i = 0; i < tAttributeNames_Temp.Length; i++)
                    {
                        // A blank name is the marker the first pass left on excluded entries, so
                        // those are skipped here.
                        if (tAttributeNames_Temp[i] != "")
                        {
                            // j advances only on copied entries, so it ends equal to
                            // tAttributeLength and the compact arrays are filled completely.
                            tAttributeNames[j] = tAttributeNames_Temp[i];
                            tAttributeValues[j] = tAttributeValues_Temp[i];
                            j++;
                        }
                    }
                }
                
                //硬编好了决定性的变量，下面开始产生代码了
                if (tPagePath.StartsWith("http://"))
                {
                    //是以"http://"开头，则为绝对路径模式
                    this.GetHttpUrlCode(OUT.BodyText, IN, tPagePath, tStaticCodeString, tStaticDirectoryPath, tAttributeLength, tAttributeNames, tAttributeValues);
                }
                else if (tPagePath.StartsWith("/"))
                {
                    //是以"/"开头，则为站点模式
                    this.GetSiteUrlCode(OUT.BodyText, IN, tPagePath, tStaticCodeString, tStaticDirectoryPath, tAttributeLength, tAttributeNames, tAttributeValues);
                }
                else if (tPagePath.StartsWith("|"))
                {
                    //是以"|"开头，则为虚拟目录模式
                    this.GetVirtualDirectoryUrlCode(OUT.BodyText, IN, tPagePath, tStaticCodeString, tStaticDirectoryPath, tAttributeLength, tAttributeNames, tAttributeValues);
                }
                else if (tPagePath.StartsWith(":"))
                {
                    //是以":"开头，则为应用程序模式
                    this.GetApplicationUrlCode(OUT.BodyText, IN, tPagePath, tStaticCodeString, tStaticDirectoryPath, tAttributeLength, tAttributeNames, tAttributeValues);
                }
                else
                {
                    //以其他方式开头的则为当前路径模式
                    this.GetDirectoryUrlCode(OUT.BodyText, IN, tPagePath, tStaticCodeString, tStaticDirectoryPath, tAttributeLength, tAttributeNames, tAttributeValues);
                }
                

                //检测是否有子元素
                //如果有子元素则需要解释
                OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                // The inner EQML was appended after the URL statements, so code generated for
                // child content that reads the field through {$url} runs after the field is
                // assigned. Both flags are set last to mark the element as consumed, which stops
                // later handlers at the check at the top.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        /// <summary>
        /// 处理模块参数
        /// </summary>
        /// <param name="IN"></param>
        /// <param name="OUT"></param>
        public void String(CompileContext IN, TagResult OUT)
        {
            // Another handler has already replaced this token, so it is not replaced a second
            // time.
            if (OUT.StopProcessing)
            {
                return;
            }

            // Only the exact token {$url} is handled here; for any other tag OUT is left as it
            // was, for other handlers.
            if (IN.TagName == "{$url}")
            {
                //标记 {$url}

                InCompileElement tThisPaarent = IN.Element;

                // Starting at the element that holds the token, the loop climbs through Parent
                // links and binds to the nearest pageurl, so in nested pageurl tags the innermost
                // one wins. If no ancestor is a pageurl the loop ends with OUT untouched and
                // StopProcessing still false.
                while (tThisPaarent != null)
                {
                    if (tThisPaarent.Name == "pageurl")
                    {
                        // Replaced with the C# reference to that element's field, e.g.
                        // this._pageUrl2. This uses the ID that Compile assigned, so that element
                        // must already have been compiled.
                        OUT.Replacement = "this._" + tThisPaarent.ID;
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                    // Moves one level up; a null Parent ends the loop.
                    tThisPaarent = tThisPaarent.Parent;
                }
            }
        }


        /// <summary>
        /// 取得以"http://"开头的代码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="IN"></param>
        /// <param name="pagePath"></param>
        /// <param name="isStaticCode"></param>
        /// <param name="staticDirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="attributeNames"></param>
        /// <param name="attributeValues"></param>
        private void GetHttpUrlCode(StringBuilder code, InCompileElement IN, string pagePath, string isStaticCode, string staticDirectoryPath, int count, string[] attributeNames, string[] attributeValues)
        {



            // Splits the absolute URL into urlDirectoryPath (everything up to and including the
            // last slash), urlFileName (the base name) and urlRealFileName (the real extension,
            // with .esp mapped to .ashx). It then emits one of nine code shapes, picked by
            // parameter count (zero, one, more) and mode (true, false, runtime expression). The
            // static form here keeps the directory from pagepath and puts the static directory
            // after it; no root member of the generated class is read.
            string urlDirectoryPath = null;
            // Stays null for a directory URL. C# concatenation turns null into empty text, so the
            // generated literals simply omit it.
            string urlFileName = null;
            // Set only when the last segment has a dot. It is the extension used in the dynamic
            // form, e.g. .aspx, or .ashx for an .esp page.
            string urlRealFileName = null;
            // Extension of the static form, so list.esp appears as list.html there. The
            // zero-parameter branch clears it when no file name was parsed.
            string urlExtension = ".html";


            if (pagePath[pagePath.Length - 1] == '/')
            {
                //上面已经确认字符串小写了，所以只判断小写的样式即可
                urlDirectoryPath = pagePath;
            }
            else if (pagePath.Remove(0, 7).Contains("/"))
            {
                string tFileName = pagePath.Substring(pagePath.LastIndexOf('/') + 1);

                if (tFileName.Contains("."))
                {
                    // Pages named .esp are addressed as .ashx in the dynamic form; any other
                    // extension is kept as written.
                    if (tFileName.EndsWith(".esp"))
                    {
                        urlRealFileName = ".ashx";
                    }
                    else
                    {
                        // LastIndexOf takes the last dot, so a segment such as a.b.aspx keeps only
                        // .aspx as its real extension.
                        urlRealFileName = tFileName.Substring(tFileName.LastIndexOf('.'));
                    }
                    
                    urlDirectoryPath = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                    urlFileName = urlDirectoryPath.Substring(urlDirectoryPath.LastIndexOf('/') + 1);
                    // The cut keeps the slash, so the directory ends in / and the base name or
                    // static directory can be appended directly.
                    urlDirectoryPath = urlDirectoryPath.Substring(0, urlDirectoryPath.LastIndexOf('/') + 1);
                }
                else
                {
                    //这里是一个极限的情况
                    //最后一段没有扩展名时，作为目录处理
                    urlDirectoryPath = pagePath + "/";
                }
            }
            else
            {
                //最终进入这里的情况是http://.text或http://text
                urlDirectoryPath = pagePath + "/";
            }
            
            // With no parameters, a URL with no file name gets no .html either. Because null
            // concatenates as empty text, a pure directory then comes out as the directory alone,
            // with the static directory added in the static form.
            if (count == 0)
            {
                if (urlFileName == null)
                {
                    urlExtension = null;
                }

                // The mode text is exactly true, so only the static form is emitted and no runtime
                // test appears in the generated code.
                if (isStaticCode == "true")
                {
                    //静态代码

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        // A static directory with template tokens cannot sit inside a literal. So
                        // the directory, the runtime expression from ToStringExpression and the
                        // file name go out as three separate statements, and the third is dropped
                        // for a directory URL.
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        if (urlFileName != null)
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                }
                else
                {
                    //伪静态
                    
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // For any other mode text a generated if chooses at runtime. Its true branch
                    // repeats the static assignment and its else branch the dynamic one. With
                    // isstatic absent the condition is this._isStaticMode.
                    code.Append("            {\r\n");
                    //动态的情况是静态的反结果
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        // Same three-statement split as in the static-only branch, one indentation
                        // level deeper so it sits inside the generated if.
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        if (urlFileName != null)
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName + urlExtension + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    code.Append("            }\r\n");
                }
            }
            else if (count == 1)
            {
                // With one parameter the static form glues name and value straight onto the base
                // name with no separator and then adds .html. So list with id=5 gives list + id5 +
                // .html, that is listid5.html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    bool isFirst = false;

                    // isFirst is true while a generated assignment has been opened with a quote
                    // but not yet closed, so more literal text can join the same literal. Any step
                    // that switches to a runtime expression must first close it with a quote and a
                    // semicolon.
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        // With a tokenised static directory and no file name nothing is left open,
                        // so isFirst stays false and the parameter starts a statement of its own.
                        if (urlFileName != null)
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    else
                    {
                        // All-literal start: the line is left open after the base name, so the
                        // parameter text and the extension can continue the same literal.
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName);
                        isFirst = true;
                    }

                    // A value with template tokens becomes a runtime expression guarded by
                    // string.IsNullOrEmpty. An empty result at runtime drops both name and value,
                    // so list.html is produced instead of list, name, value and .html.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            // Closes the literal opened above, so the generated if starts after a
                            // complete statement.
                            code.Append("\";\r\n");
                        }
                        // The expression text is written twice, once in the test and once in the
                        // append, so the generated code evaluates it twice at runtime.
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                        // No literal is open after the generated if, so the extension below needs
                        // a new statement.
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // Literal value: name and value continue the open literal directly
                            // after the base name.
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            // Reached only when no literal is open, i.e. the static directory was
                            // tokenised and there is no file name, so a new literal statement is
                            // begun here.
                            code.Append("            this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    // Ends the URL with the static extension, inside the still-open literal or as
                    // a statement of its own.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                    }
                }
                else
                {
                    //伪静态
                    
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with one parameter: the static shape goes into the true
                    // branch of the generated if and the dynamic shape into the else branch.
                    // isFirst tracks only the literal of the static branch.
                    code.Append("            {\r\n");
                    //动态的情况是静态的反结果
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        if (urlFileName != null)
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName);
                        isFirst = true;
                    }

                    // Same tokenised-value rule as in the static-only branch: close any open
                    // literal, then emit a guarded append, here one level deeper.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                        // After the guarded append no literal is open, so the extension needs its
                        // own statement.
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    // The static branch always ends by closing its statement with a semicolon, so
                    // the generated closing brace and else can follow directly.
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    //这里是动态的情况
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        // Dynamic branch with a runtime value: the base URL first, then the
                        // guarded ?name= append.
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[0] + "=\"" + " + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                }
            }
            else
            {
                // Two or more parameters, static form: every pair is glued onto the base name in
                // attribute order with no separators. So id=5 and p=2 give list + id5p2 + .html.
                if (isStaticCode == "true")
                {
                    //静态代码
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        if (urlFileName != null)
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName);
                        isFirst = true;
                    }
                    

                    // For each parameter, a tokenised value closes any open literal and emits a
                    // guarded append, while a literal value continues the open literal or opens a
                    // new one. Pairs whose runtime value is empty drop out of the URL.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("            {\r\n");
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("            }\r\n");
                            // After the generated if no literal is open, so the next literal value
                            // or the extension must begin a new statement.
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                // Opens a new literal statement after a runtime value and marks it
                                // open again, so following literal pairs can join it.
                                code.Append("            this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    // Closes the static URL with the extension, wherever the loop left the
                    // literal.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // Dynamic form with many parameters: the first one decides how the
                        // generated flag pageUrlNIsFirstKey starts. At runtime the flag tells
                        // later parameters whether to write ? or &.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                // A runtime first value may turn out empty, so the flag starts
                                // true and the base URL is assigned without a query.
                                code.Append("            bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");

                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                // Set false once ?name=value has been written, so every later pair
                                // uses &.
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A literal first value always produces ?name=value, so the flag
                                // starts false and the base URL and first pair go out in one
                                // literal, e.g. list.ashx?id=5.
                                code.Append("            bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("            this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // Later runtime values choose their separator at runtime. With id and
                            // p both runtime: id empty and p 2 gives list.ashx?p=2, while id 5 and
                            // p 2 give list.ashx?id=5&p=2.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A literal later value still needs the runtime flag test, because
                                // an earlier runtime value may have been empty and left the flag
                                // true.
                                code.Append("            if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                                code.Append("            else\r\n");
                                code.Append("            {\r\n");
                                code.Append("                this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                            }
                        }
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with many parameters: the static loop fills the true branch
                    // and the dynamic loop the else branch. The flag variable is declared inside
                    // the else block, so it exists only in that branch.
                    code.Append("            {\r\n");

                    //伪静态为静态的反结果
                    bool isFirst = false;

                    // Static branch inside the generated if, built exactly like the static-only
                    // branch at one more indentation level.
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + "\";\r\n");
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        if (urlFileName != null)
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + staticDirectoryPath + urlFileName);
                        isFirst = true;
                    }

                    // Same pair-gluing loop as in the static-only branch, indented for the if
                    // block.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("                {\r\n");
                            code.Append("                    this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("                }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    // The static loop's last step always closes its statement, so the closing
                    // brace can follow directly.
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    // The dynamic loop below is the many-parameter dynamic shape again, one
                    // indentation level deeper.
                    code.Append("            {\r\n");
                    //第二个循环表示的是动态的
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                // Flag declared inside the generated else block, so it exists only
                                // while the dynamic URL is built.
                                code.Append("                bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");

                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " = \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                        this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                    else\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                            }
                        }
                    }
                    // Closes the generated else block that was opened before the dynamic loop.
                    code.Append("            }\r\n");
                }
            }
        }



        /// <summary>
        /// 取得以"/"开头的代码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="IN"></param>
        /// <param name="pagePath"></param>
        /// <param name="isStaticCode"></param>
        /// <param name="staticDirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="attributeNames"></param>
        /// <param name="attributeValues"></param>
        private void GetSiteUrlCode(StringBuilder code, InCompileElement IN, string pagePath, string isStaticCode, string staticDirectoryPath, int count, string[] attributeNames, string[] attributeValues)
        {

            
            // Builds URLs relative to the site root held by the generated class's _sitePath
            // member; the owner's _IsUsedSitePath flag is set before parsing. The static form is
            // _sitePath, then the static directory with leading slashes removed, then the base
            // name; the dynamic form appends the parsed directory, base name and real extension.
            // Example: /news/list.esp with static directory html/ gives _sitePath + html/list.html
            // or _sitePath + news/list.ashx.
            string urlDirectoryPath = null;
            string urlFileName = null;
            string urlRealFileName = null;

            // Static extension; the zero-parameter branch clears it when no base name was parsed.
            string urlExtension = ".html";


            //激活通过URL标记设定过绝对路径属性
            IN.Owner._IsUsedSitePath = true;


            // TrimStart removes every leading slash, so /news/ and //news/ parse the same.
            // pagepath / alone leaves an empty string, all parts stay null, and the dynamic URL is
            // just _sitePath.
            pagePath = pagePath.TrimStart('/');
            if (pagePath != "")
            {
                // Trailing slash after trimming: the rest is a directory such as news/, with no
                // base name.
                if (pagePath[pagePath.Length - 1] == '/')
                {
                    //上面已经确认字符串小写了，所以只判断小写的样式即可
                    urlDirectoryPath = pagePath;
                }
                else if (pagePath.Contains("/"))
                {
                    // The last segment decides file or directory, as in the absolute variant.
                    string tFileName = pagePath.Substring(pagePath.LastIndexOf('/') + 1);

                    if (tFileName.Contains("."))
                    {
                        // .esp pages are addressed as .ashx in the dynamic form.
                        if (tFileName.EndsWith(".esp"))
                        {
                            urlRealFileName = ".ashx";
                        }
                        else
                        {
                            urlRealFileName = tFileName.Substring(tFileName.LastIndexOf('.'));
                        }
                        
                        // Example: news/list.esp gives urlFileName list, urlDirectoryPath news/
                        // and urlRealFileName .ashx.
                        urlDirectoryPath = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                        urlFileName = urlDirectoryPath.Substring(urlDirectoryPath.LastIndexOf('/') + 1);
                        urlDirectoryPath = urlDirectoryPath.Substring(0, urlDirectoryPath.LastIndexOf('/') + 1);
                    }
                    else
                    {
                        // A dotless last segment such as news/archive is treated as a directory
                        // and gets a trailing slash, giving news/archive/.
                        urlDirectoryPath = pagePath + "/";
                    }
                }
                else if (pagePath.Contains("."))
                {
                    // A single dotted segment is a page at the site root: the directory becomes
                    // empty. So index.aspx gives base name index and real extension .aspx.
                    if (pagePath.EndsWith(".esp"))
                    {
                        urlRealFileName = ".ashx";
                    }
                    else
                    {
                        urlRealFileName = pagePath.Substring(pagePath.LastIndexOf('.'));
                    }
                    
                    urlDirectoryPath = "";
                    urlFileName = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                }
                else
                {
                    // A single dotless segment such as news is a directory, news/.
                    urlDirectoryPath = pagePath + "/";
                }
            }
            
            // Zero parameters: if no base name was parsed, the .html is dropped as well.
            if (count == 0)
            {
                if (urlFileName == null)
                {
                    urlExtension = null;
                }

                // Site static form: _sitePath, then the static directory, then base name and
                // extension; the directory part of pagepath is not used. Example: /news/list.esp
                // with html/ gives _sitePath + html/list.html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        // A tokenised static directory is trimmed of leading slashes by the
                        // generated TrimStart, mirroring the compile-time trim on the literal
                        // branch.
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        // Opens a literal with the trimmed static directory and marks it open.
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }

                    // With a base name, the file part either continues the open literal or, after
                    // a runtime static directory, becomes its own statement.
                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        // No base name: the open literal is closed as it stands, giving _sitePath
                        // plus the static directory, e.g. _sitePath + html/.
                        code.Append("\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        // Nothing was parsed from pagepath (pagepath /), so the dynamic URL is the
                        // bare site root.
                        code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                        // Dynamic form: the parsed path with its real extension is appended to the
                        // root, e.g. _sitePath + news/list.ashx.
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                }
                else
                {
                    //伪静态
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice: static shape in the true branch and dynamic shape in the
                    // else branch, each starting again from _sitePath.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        code.Append("\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");

                    // Else branch: the same empty test as in the dynamic-only branch, so pagepath
                    // / still yields the bare root.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                }
            }
            else if (count == 1)
            {
                // One parameter, static: site root, static directory, base name, then name and
                // value glued on and .html, e.g. _sitePath + html/listid5.html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            // The base name continues the open literal and leaves it open for the
                            // parameter.
                            code.Append(urlFileName);
                        }
                        else
                        {
                            // After a runtime static directory a new literal is opened for the
                            // base name.
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // A tokenised value closes any open literal and is appended by a generated
                    // guarded statement, so an empty runtime value leaves out both name and value.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    // The extension ends the static URL, either inside the open literal or as its
                    // own statement.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;
                    // isFirst here means the literal holding the parsed path is open. When
                    // pagepath yielded nothing, no path literal is written and the query follows
                    // the root directly, e.g. _sitePath + ?id=5.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        // The path literal is left open so a literal query can join it.
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // Closes the path literal with the query, e.g. news/list.ashx?id=5.
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            // No path literal: the query becomes a statement of its own after
                            // _sitePath.
                            code.Append("            this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                }
                else
                {
                    //伪静态
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with one parameter. Both branches reuse isFirst, which is
                    // reassigned before the dynamic part below.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch: the dynamic one-parameter shape, restarting from _sitePath.
                    code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                    code.Append("            }\r\n");
                }
            }
            else
            {
                // Many parameters, static: pairs are glued onto the base name in attribute order,
                // e.g. _sitePath + html/listid5p2.html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }


                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // Same per-pair switching between open literal and guarded runtime append as
                    // in the absolute variant.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("            {\r\n");
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("            }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("            this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // Many parameters, dynamic: the first parameter declares the generated
                        // flag, and its initial value records whether ? has already been written.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                                // The parsed path is appended only when pagepath produced any
                                // part; otherwise the query follows the site root directly.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // Literal first value: the flag starts false because the ? is
                                // written at once together with the path.
                                code.Append("            bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("            this._" + IN.ID + " = this._sitePath;\r\n");
                                // Example: news/list.ashx?id=5 appended to _sitePath.
                                code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // Later runtime values pick ? or & from the flag at runtime and clear
                            // it once a pair has been written.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A later literal value still consults the flag, since earlier
                                // runtime values may all have been empty.
                                code.Append("            if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                                code.Append("            else\r\n");
                                code.Append("            {\r\n");
                                code.Append("                this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                            }
                        }
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice, many parameters: static loop in the true branch, dynamic
                    // loop with its flag in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('/');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('/'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    
                    // Static pair loop for the true branch, as in the static-only case.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("                {\r\n");
                            code.Append("                    this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("                }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    // The dynamic loop below declares the flag inside this else block, so its
                    // scope ends with the block.
                    code.Append("            {\r\n");
                    //第二个循环表示的是动态的
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                                // The path is written only if pagepath gave any part, matching the
                                // dynamic-only branch.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " = this._sitePath;\r\n");
                                code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                        this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                    else\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                            }
                        }
                    }
                    // Closes the generated else block.
                    code.Append("            }\r\n");
                }
            }
        }

        /// <summary>
        /// 取得以"|"开头的代码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="IN"></param>
        /// <param name="pagePath"></param>
        /// <param name="isStaticCode"></param>
        /// <param name="staticDirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="attributeNames"></param>
        /// <param name="attributeValues"></param>
        private void GetVirtualDirectoryUrlCode(StringBuilder code, InCompileElement IN, string pagePath, string isStaticCode, string staticDirectoryPath, int count, string[] attributeNames, string[] attributeValues)
        {

            
            // Same parsing and code shapes as the site variant, but rooted at the generated
            // class's _virtualDirectoryPath member, with | as the character stripped from the
            // front of pagepath and of the static directory. The owner's
            // _IsUsedVirtualDirectoryPath flag is set before parsing. Example: |admin/edit.esp
            // with static directory html/ gives _virtualDirectoryPath + html/edit.html statically
            // or _virtualDirectoryPath + admin/edit.ashx dynamically.
            string urlDirectoryPath = null;
            string urlFileName = null;
            string urlRealFileName = null;
            
            string urlExtension = ".html";

            //激活通过URL标记设定过绝对路径属性
            IN.Owner._IsUsedVirtualDirectoryPath = true;


            // Removes every leading |. A bare | leaves an empty string, all parts stay null, and
            // the dynamic URL is just _virtualDirectoryPath.
            pagePath = pagePath.TrimStart('|');
            if (pagePath != "")
            {
                // Trailing slash: the rest is a directory, e.g. admin/, with no base name.
                if (pagePath[pagePath.Length - 1] == '/')
                {
                    //上面已经确认字符串小写了，所以只判断小写的样式即可
                    urlDirectoryPath = pagePath;
                }
                else if (pagePath.Contains("/"))
                {
                    // The last segment decides file or directory: with a dot it is a page, without
                    // one a directory.
                    string tFileName = pagePath.Substring(pagePath.LastIndexOf('/') + 1);

                    if (tFileName.Contains("."))
                    {
                        if (tFileName.EndsWith(".esp"))
                        {
                            urlRealFileName = ".ashx";
                        }
                        else
                        {
                            urlRealFileName = tFileName.Substring(tFileName.LastIndexOf('.'));
                        }
                        

                        // Example: admin/edit.esp gives urlDirectoryPath admin/, urlFileName edit
                        // and urlRealFileName .ashx.
                        urlDirectoryPath = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                        urlFileName = urlDirectoryPath.Substring(urlDirectoryPath.LastIndexOf('/') + 1);
                        urlDirectoryPath = urlDirectoryPath.Substring(0, urlDirectoryPath.LastIndexOf('/') + 1);
                    }
                    else
                    {
                        // A dotless last segment such as admin/tools becomes the directory
                        // admin/tools/.
                        urlDirectoryPath = pagePath + "/";
                    }
                }
                else if (pagePath.Contains("."))
                {
                    // A single dotted segment such as default.aspx is a page at the virtual
                    // directory root: empty directory, base name default, real extension .aspx.
                    if (pagePath.EndsWith(".esp"))
                    {
                        urlRealFileName = ".ashx";
                    }
                    else
                    {
                        urlRealFileName = pagePath.Substring(pagePath.LastIndexOf('.'));
                    }
                    
                    urlDirectoryPath = "";
                    urlFileName = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                }
                else
                {
                    // A single dotless segment such as admin becomes the directory admin/.
                    urlDirectoryPath = pagePath + "/";
                }
            }
            
            // Zero parameters: the .html is dropped when no base name was parsed.
            if (count == 0)
            {
                if (urlFileName == null)
                {
                    urlExtension = null;
                }

                // Static form: root, static directory with leading | removed, base name and
                // extension; the directory from pagepath is not part of it.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        // A runtime static directory is trimmed of leading | in the generated
                        // code, like the literal one at compile time.
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        // Opens a literal with the trimmed static directory; isFirst records that
                        // it still needs closing.
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        // No base name: the literal holding the static directory is closed as it
                        // stands.
                        code.Append("\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        // Nothing parsed from pagepath, so the dynamic URL is the bare virtual
                        // directory root.
                        code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                        // Dynamic path appended to the root, e.g. _virtualDirectoryPath +
                        // admin/edit.ashx.
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice: static shape in the true branch and dynamic shape in the
                    // else branch of the generated if.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        code.Append("\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch: the dynamic shape with the same empty test as the dynamic-only
                    // branch.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                }
            }
            else if (count == 1)
            {
                // One parameter, static: root, static directory, base name, glued name and value,
                // then .html, e.g. html/editid5.html after the root.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            // The base name stays in the open literal so a literal parameter can
                            // follow it.
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // A tokenised value closes the open literal and becomes a guarded runtime
                    // append.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    // Ends with .html, either joined to the open literal or as a new statement.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;
                    // isFirst marks an open path literal. An empty parse means the query is
                    // written straight after the root, e.g. _virtualDirectoryPath + ?id=5.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // Closes the path literal with the query, e.g. admin/edit.ashx?id=5.
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                }
                else
                {
                    //伪静态
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with one parameter; the static part uses isFirst first, and
                    // the dynamic part reassigns it.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch restarts from the virtual directory root for the dynamic
                    // one-parameter URL.
                    code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                    code.Append("            }\r\n");
                }

                return;
            }
            else
            {
                // Many parameters, static: each pair is glued onto the base name in attribute
                // order before .html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }


                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // A tokenised value closes any open literal; a literal one continues or
                    // reopens it.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("            {\r\n");
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("            }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("            this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // Many parameters, dynamic: the first parameter sets up the generated flag
                        // that chooses between ? and & at runtime.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                                // The parsed path is appended only if pagepath gave any part;
                                // otherwise the query follows the root.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A literal first value writes ?name=value at once, so the flag
                                // starts false.
                                code.Append("            bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("            this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                                code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // A later runtime value appends only when non-empty and uses ? or &
                            // according to the flag.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A later literal value is always appended but still reads the
                                // flag, because earlier values may have been empty.
                                code.Append("            if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                                code.Append("            else\r\n");
                                code.Append("            {\r\n");
                                code.Append("                this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                            }
                        }
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice, many parameters: static pairs in the true branch, flagged
                    // dynamic query in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart('|');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart('|'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    
                    // Static pair loop, identical in logic to the static-only branch.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("                {\r\n");
                            code.Append("                    this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("                }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    //第二个循环表示的是动态的
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // The first parameter declares the flag inside the generated else block.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                                // Path appended only when any part was parsed from pagepath.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " = this._virtualDirectoryPath;\r\n");
                                code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                        this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                    else\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                            }
                        }
                    }
                    // Closes the generated else block.
                    code.Append("            }\r\n");
                }
            }
        }

        /// <summary>
        /// 取得以":"开头的代码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="IN"></param>
        /// <param name="pagePath"></param>
        /// <param name="isStaticCode"></param>
        /// <param name="staticDirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="attributeNames"></param>
        /// <param name="attributeValues"></param>
        private void GetApplicationUrlCode(StringBuilder code, InCompileElement IN, string pagePath, string isStaticCode, string staticDirectoryPath, int count, string[] attributeNames, string[] attributeValues)
        {

            
            // Same shapes again, rooted at the generated class's _applicationPath member, with :
            // as the prefix stripped from pagepath and from the static directory. The owner's
            // _IsUsedApplicationPath flag is set before parsing. Example: :user/home.esp with
            // static directory html/ gives _applicationPath + html/home.html or _applicationPath +
            // user/home.ashx.
            string urlDirectoryPath = null;
            string urlFileName = null;
            string urlRealFileName = null;

            string urlExtension = ".html";

            //激活通过URL标记设定过绝对路径属性
            IN.Owner._IsUsedApplicationPath = true;


            // Removes every leading colon. A bare : leaves an empty string, and the dynamic URL is
            // just _applicationPath.
            pagePath = pagePath.TrimStart(':');
            if (pagePath != "")
            {
                // Trailing slash: the rest, e.g. user/, is a directory with no base name.
                if (pagePath[pagePath.Length - 1] == '/')
                {
                    //上面已经确认字符串小写了，所以只判断小写的样式即可
                    urlDirectoryPath = pagePath;
                }
                else if (pagePath.Contains("/"))
                {
                    // The last segment decides file or directory by whether it contains a dot.
                    string tFileName = pagePath.Substring(pagePath.LastIndexOf('/') + 1);

                    if (tFileName.Contains("."))
                    {
                        if (tFileName.EndsWith(".esp"))
                        {
                            urlRealFileName = ".ashx";
                        }
                        else
                        {
                            urlRealFileName = tFileName.Substring(tFileName.LastIndexOf('.'));
                        }
                        

                        // Example: user/home.esp gives urlDirectoryPath user/, urlFileName home
                        // and urlRealFileName .ashx.
                        urlDirectoryPath = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                        urlFileName = urlDirectoryPath.Substring(urlDirectoryPath.LastIndexOf('/') + 1);
                        urlDirectoryPath = urlDirectoryPath.Substring(0, urlDirectoryPath.LastIndexOf('/') + 1);
                    }
                    else
                    {
                        // A dotless last segment such as user/profile becomes the directory
                        // user/profile/.
                        urlDirectoryPath = pagePath + "/";
                    }
                }
                else if (pagePath.Contains("."))
                {
                    // A single dotted segment is a page at the application root, e.g. start.aspx
                    // gives an empty directory, base name start and real extension .aspx.
                    if (pagePath.EndsWith(".esp"))
                    {
                        urlRealFileName = ".ashx";
                    }
                    else
                    {
                        urlRealFileName = pagePath.Substring(pagePath.LastIndexOf('.'));
                    }
                    
                    urlDirectoryPath = "";
                    urlFileName = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                }
                else
                {
                    // A single dotless segment such as user becomes the directory user/.
                    urlDirectoryPath = pagePath + "/";
                }
            }
            
            // Zero parameters: the .html is dropped when no base name was parsed.
            if (count == 0)
            {
                if (urlFileName == null)
                {
                    urlExtension = null;
                }

                // Static form: application root, static directory with leading colons removed,
                // base name and extension; the directory from pagepath is not used.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        // A runtime static directory is trimmed of leading colons in the generated
                        // code, mirroring the compile-time trim.
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        // Opens a literal with the trimmed static directory and marks it open.
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        // No base name: only the static directory follows the root.
                        code.Append("\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        // Nothing parsed: the dynamic URL is the bare application root.
                        code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                        // Dynamic path appended to the root, e.g. user/home.ashx.
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice: static shape in the true branch and dynamic shape in the
                    // else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName + urlExtension + "\";\r\n");
                        }
                    }
                    else if (isFirst)
                    {
                        code.Append("\";\r\n");
                    }
                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch: the dynamic shape with the same empty test as the dynamic-only
                    // branch.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                }
            }
            else if (count == 1)
            {
                // One parameter, static: root, static directory, base name, glued pair and .html,
                // e.g. html/homeid5.html after the root.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            // The base name continues the open literal for the parameter that
                            // follows.
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // A tokenised value closes the literal and becomes a guarded runtime append.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    // The extension is joined to the open literal or written as its own statement.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;
                    // isFirst marks an open path literal. With nothing parsed the query comes
                    // straight after the root.
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        // Path literal left open so a literal query can be joined to it.
                        code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // Closes the path literal with the query, e.g. user/home.ashx?id=5.
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                }
                else
                {
                    //伪静态
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with one parameter: the static part in the true branch, the
                    // dynamic part in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch restarts from the application root for the dynamic one-parameter
                    // URL.
                    code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                    if (string.IsNullOrEmpty(urlDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                    code.Append("            }\r\n");
                }

                return;
            }
            else
            {
                // Many parameters, static: pairs glued onto the base name in attribute order, then
                // .html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }


                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }

                    // Per pair, a tokenised value closes the literal and adds a guarded append,
                    // while a literal one continues or reopens a literal.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("            {\r\n");
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("            }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("            this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // Many parameters, dynamic: the first parameter declares the generated
                        // flag and decides its start value.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                                // The parsed path is appended only if pagepath gave any part.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A literal first value writes ? immediately, so the flag starts
                                // false.
                                code.Append("            bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("            this._" + IN.ID + " = this._applicationPath;\r\n");
                                code.Append("            this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // A later runtime value appends with ? or & depending on the flag at
                            // runtime.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + "+= \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + "+= \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A later literal value also consults the flag, since earlier
                                // runtime values may have been empty.
                                code.Append("            if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                                code.Append("            else\r\n");
                                code.Append("            {\r\n");
                                code.Append("                this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                            }
                        }
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice, many parameters: static pair loop in the true branch and
                    // flagged dynamic loop in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                    bool isFirst = false;
                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += (" + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ").TrimStart(':');\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath.TrimStart(':'));
                        isFirst = true;
                    }

                    if (urlFileName != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileName);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileName);
                            isFirst = true;
                        }
                    }
                    
                    // Static pair loop, same logic as the static-only branch.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("                {\r\n");
                            code.Append("                    this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("                }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    //第二个循环表示的是动态的
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // The first parameter declares the flag inside the generated else block.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                                // Path appended only when pagepath gave any part.
                                if (!string.IsNullOrEmpty(urlDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "\";\r\n");
                                }

                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                // Literal first value: path and ?name=value in one literal, flag
                                // false.
                                code.Append("                bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " = this._applicationPath;\r\n");
                                code.Append("                this._" + IN.ID + " += \"" + urlDirectoryPath + urlFileName + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // Later runtime values choose ? or & at runtime through the flag.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                        this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                    else\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                            }
                        }
                    }
                    // Closes the generated else block.
                    code.Append("            }\r\n");
                }
            }
        }

        /// <summary>
        /// 取得以其他开头的代码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="IN"></param>
        /// <param name="pagePath"></param>
        /// <param name="isStaticCode"></param>
        /// <param name="staticDirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="attributeNames"></param>
        /// <param name="attributeValues"></param>
        private void GetDirectoryUrlCode(StringBuilder code, InCompileElement IN, string pagePath, string isStaticCode, string staticDirectoryPath, int count, string[] attributeNames, string[] attributeValues)
        {

            //获得文件名等动态数据
            string urlDirectoryPath = IN.Owner.CurrentPath; //当前编译类的物理路径
            // Builds URLs relative to the generated class's _directoryPath member, using pagepath
            // without stripping any prefix; the owner's _IsUsedDirectoryPath flag is set before
            // parsing. Here urlFileName holds the directory part parsed from pagepath and
            // urlFileAppendString the base name. urlDirectoryPath starts as the owner's
            // CurrentPath and may be replaced by an enclosing control's path, and the resulting
            // relative path is written in front of everything else.
            string urlFileName = null;
            // Real extension for the dynamic form, with .esp mapped to .ashx, as in the other
            // emitters.
            string urlRealFileName = null;
            // Base name of the page, e.g. list for sub/list.esp; the static form appends it after
            // the static directory.
            string urlFileAppendString = null;
            // Static extension; the zero-parameter branch clears it when no base name was parsed.
            string urlExtension = ".html";

            //激活通过URL标记设定过绝对路径属性
            IN.Owner._IsUsedDirectoryPath = true;


            // An empty pagepath leaves every part null, so only the root and the relative path can
            // appear in the URL.
            if (pagePath != "")
            {
                // A trailing slash makes the whole pagepath a directory, kept in urlFileName, with
                // no base name.
                if (pagePath[pagePath.Length - 1] == '/')
                {
                    //上面已经确认字符串小写了，所以只判断小写的样式即可
                    urlFileName = pagePath;
                }
                else if (pagePath.Contains("/"))
                {
                    // The last segment decides file or directory by whether it contains a dot.
                    string tFileName = pagePath.Substring(pagePath.LastIndexOf('/') + 1);

                    if (tFileName.Contains("."))
                    {
                        if (tFileName.EndsWith(".esp"))
                        {
                            urlRealFileName = ".ashx";
                        }
                        else
                        {
                            urlRealFileName = tFileName.Substring(tFileName.LastIndexOf('.'));
                        }
                        
                        // Example: sub/list.esp gives urlFileName sub/, urlFileAppendString list
                        // and urlRealFileName .ashx.
                        urlFileName = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                        urlFileAppendString = urlFileName.Substring(urlFileName.LastIndexOf('/') + 1);
                        urlFileName = urlFileName.Substring(0, urlFileName.LastIndexOf('/') + 1);
                    }
                    else
                    {
                        // A dotless last segment such as sub/more becomes the directory sub/more/.
                        urlFileName = pagePath + "/";
                    }
                }
                else if (pagePath.Contains("."))
                {
                    // A single dotted segment such as list.aspx is a page in the current
                    // directory: empty directory part, base name list, real extension .aspx.
                    if (pagePath.EndsWith(".esp"))
                    {
                        urlRealFileName = ".ashx";
                    }
                    else
                    {
                        urlRealFileName = pagePath.Substring(pagePath.LastIndexOf('.'));
                    }
                    
                    urlFileName = "";
                    urlFileAppendString = pagePath.Substring(0, pagePath.LastIndexOf('.'));
                }
                else
                {
                    // A single dotless segment such as sub becomes the directory sub/.
                    urlFileName = pagePath + "/";
                }
            }
            

            //向上查找所在的control元素
            InCompileElement tParent = IN.Parent;
            // The nearest enclosing "control" element supplies the path passed to
            // GetRelativePath in place of the class path. If there is none, the class's own
            // CurrentPath is used.
            while (tParent != null)
            {
                if (tParent.Name == "control")
                {
                    // Only the first control found going up counts, and its first Sign entry is
                    // the path used from here on.
                    urlDirectoryPath = tParent.Sign[0];
                    break;
                }
                tParent = tParent.Parent;
            }

            // tClassDirectoryPath is the text GetRelativePath returns for the class's CurrentPath
            // and the chosen path; the emitters leave it out wherever it is empty.
            string tClassDirectoryPath = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, urlDirectoryPath);

            // Zero parameters: without a base name the static form gets no .html.
            if (count == 0)
            {
                if (urlFileAppendString == null)
                {
                    urlExtension = null;
                }

                // Directory static form: _directoryPath, the relative path, the static directory,
                // then base name and extension; the directory part of pagepath is not used.
                // Example: sub/list.esp with html/ and an empty relative path gives _directoryPath
                // + html/list.html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        // The relative path opens a literal only when it is non-empty; otherwise
                        // the static directory opens it.
                        code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            // A tokenised static directory closes any open literal and is appended
                            // as a runtime expression; unlike the rooted variants no TrimStart is
                            // applied.
                            code.Append("\";\r\n");
                        }
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // A literal static directory continues the literal opened by the
                            // relative path.
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            // With no relative path, the static directory opens the literal
                            // itself.
                            code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    // With a base name, it and the extension finish the literal or form their own
                    // statement after a runtime static directory.
                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileAppendString + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileAppendString + urlExtension + "\";\r\n");
                            isFirst = true;
                        }
                    }
                    else if (isFirst)
                    {
                        // No base name: whatever literal is open is closed as it stands.
                        code.Append("\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    if (string.IsNullOrEmpty(tClassDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlFileAppendString) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        // All four parts empty means the dynamic URL is just _directoryPath.
                        code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                        // Dynamic relative URL: relative path, pagepath directory, base name and
                        // real extension, e.g. _directoryPath + sub/list.ashx when the relative
                        // path is empty.
                        code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "\";\r\n");
                    }

                }
                else
                {
                    //伪静态    
                    
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice: static shape in the true branch and dynamic shape in the
                    // else branch of the generated if.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");


                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileAppendString + urlExtension + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileAppendString + urlExtension + "\";\r\n");
                            isFirst = true;
                        }
                    }
                    else if (isFirst)
                    {
                        code.Append("\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch: the same four-part empty test as the dynamic-only branch.
                    if (string.IsNullOrEmpty(tClassDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlFileAppendString) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "\";\r\n");
                    }
                    code.Append("            }\r\n");
                }
            }
            else if (count == 1)
            {
                // One parameter, static: root, relative path, static directory, base name, glued
                // pair and .html, e.g. html/listid5.html after the root.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            // The base name continues the open literal for the parameter that
                            // follows.
                            code.Append(urlFileAppendString);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileAppendString);
                            isFirst = true;
                        }
                    }

                    // A tokenised value closes the literal and becomes a guarded runtime append
                    // that drops name and value when empty.
                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }
                    // Ends with .html, joined to the open literal or as a statement of its own.
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                    bool isFirst = false;
                    // isFirst marks an open path literal. With all parts empty the query follows
                    // _directoryPath directly.
                    if (string.IsNullOrEmpty(tClassDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlFileAppendString) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        // Path literal left open so a literal query can join it.
                        code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("            {\r\n");
                        code.Append("                this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("            }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            // Closes the path literal with the query, e.g. sub/list.ashx?id=5.
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                }
                else
                {
                    //伪静态
                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice with one parameter: static part in the true branch and
                    // dynamic part, restarting from _directoryPath, in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");


                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileAppendString);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileAppendString);
                            isFirst = true;
                        }
                    }


                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"" + attributeNames[0] + "\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(attributeNames[0] + attributeValues[0]);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[0] + attributeValues[0]);
                            isFirst = true;
                        }
                    }

                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    code.Append("            {\r\n");
                    // Else branch restarts from _directoryPath for the dynamic one-parameter URL.
                    code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");
                    if (string.IsNullOrEmpty(tClassDirectoryPath) && string.IsNullOrEmpty(urlFileName) && string.IsNullOrEmpty(urlFileAppendString) && string.IsNullOrEmpty(urlRealFileName))
                    {
                        isFirst = false;
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(attributeValues[0]))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ") == false)\r\n");
                        code.Append("                {\r\n");
                        code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[0] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[0], IN.Parent) + ";\r\n");
                        code.Append("                }\r\n");
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append("?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + "+= \"?" + attributeNames[0] + "=" + attributeValues[0] + "\";\r\n");
                        }
                    }
                    code.Append("            }\r\n");
                }
            }
            else
            {
                // Many parameters, static: each pair is glued onto the base name in attribute
                // order before .html.
                if (isStaticCode == "true")
                {
                    //静态代码

                    code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("            this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileAppendString);
                        }
                        else
                        {
                            code.Append("            this._" + IN.ID + " += \"" + urlFileAppendString);
                            isFirst = true;
                        }
                    }

                    // Per pair, a tokenised value closes the literal and adds a guarded append; a
                    // literal value continues or reopens a literal.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("            {\r\n");
                            code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("            }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("            this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("            this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }
                }
                else if (isStaticCode == "false")
                {
                    //动态代码

                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        // Many parameters, dynamic: the first parameter declares the generated
                        // flag and sets whether ? is still to be written.
                        if (i == 0)
                        {
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                                // The relative path and parsed parts are appended only when at
                                // least one of them is non-empty.
                                if (!string.IsNullOrEmpty(tClassDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlFileAppendString) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A literal first value writes the path and ?name=value at once,
                                // so the flag starts false.
                                code.Append("            bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("            this._" + IN.ID + " = this._directoryPath;\r\n");
                                code.Append("            this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // A later runtime value appends only when non-empty, with ? or &
                            // chosen from the flag.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("            if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                                code.Append("            }\r\n");
                            }
                            else
                            {
                                // A later literal value still reads the flag, since earlier
                                // runtime values may have been empty.
                                code.Append("            if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("            {\r\n");
                                code.Append("                " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                                code.Append("            else\r\n");
                                code.Append("            {\r\n");
                                code.Append("                this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("            }\r\n");
                            }
                        }
                    }
                }
                else
                {
                    //伪静态

                    code.Append("            if (" + isStaticCode + ")\r\n");
                    // Runtime choice, many parameters: static pair loop in the true branch and
                    // flagged dynamic loop in the else branch.
                    code.Append("            {\r\n");
                    code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");

                    bool isFirst = false;

                    if (!string.IsNullOrEmpty(tClassDirectoryPath))
                    {
                        code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath);
                        isFirst = true;
                    }

                    if (TagExpander.HasTemplateTokens(staticDirectoryPath))
                    {
                        if (isFirst)
                        {
                            code.Append("\";\r\n");
                        }
                        code.Append("                this._" + IN.ID + " += " + IN.Owner.ToStringExpression(staticDirectoryPath, IN.Parent) + ";\r\n");
                        isFirst = false;
                    }
                    else
                    {
                        if (isFirst)
                        {
                            code.Append(staticDirectoryPath);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + staticDirectoryPath);
                            isFirst = true;
                        }
                    }

                    if (urlFileAppendString != null)
                    {
                        if (isFirst)
                        {
                            code.Append(urlFileAppendString);
                        }
                        else
                        {
                            code.Append("                this._" + IN.ID + " += \"" + urlFileAppendString);
                            isFirst = true;
                        }
                    }


                    
                    // Static pair loop, same logic as the static-only branch at one more
                    // indentation level.
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (TagExpander.HasTemplateTokens(attributeValues[i]))
                        {
                            if (isFirst)
                            {
                                code.Append("\";\r\n");
                            }
                            code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                            code.Append("                {\r\n");
                            code.Append("                    this._" + IN.ID + " += \"" + attributeNames[i] + "\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                            code.Append("                }\r\n");
                            isFirst = false;
                        }
                        else
                        {
                            if (isFirst)
                            {
                                code.Append(attributeNames[i] + attributeValues[i]);
                            }
                            else
                            {
                                code.Append("                this._" + IN.ID + " += \"" + attributeNames[i] + attributeValues[i]);
                                isFirst = true;
                            }
                        }
                    }
                    if (isFirst)
                    {
                        code.Append(urlExtension + "\";\r\n");
                    }
                    else
                    {
                        code.Append("                this._" + IN.ID + " += \"" + urlExtension + "\";\r\n");
                    }

                    code.Append("            }\r\n");
                    code.Append("            else\r\n");
                    // The dynamic loop below declares its flag inside this generated else block.
                    code.Append("            {\r\n");
                    //第二个循环表示的是动态的
                    for (int i = 0; i < attributeNames.Length; i++)
                    {
                        if (i == 0)
                        {
                            // The first parameter decides the flag's start value, as in the
                            // dynamic-only branch.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                bool " + IN.ID + "IsFirstKey = true;\r\n");
                                code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");
                                // Path appended only when any of the four parts is non-empty.
                                if (!string.IsNullOrEmpty(tClassDirectoryPath) || !string.IsNullOrEmpty(urlFileName) || !string.IsNullOrEmpty(urlFileAppendString) || !string.IsNullOrEmpty(urlRealFileName))
                                {
                                    code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "\";\r\n");
                                }
                                
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                // Literal first value: path and query in one literal, flag false.
                                code.Append("                bool " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                this._" + IN.ID + " = this._directoryPath;\r\n");
                                code.Append("                this._" + IN.ID + " += \"" + tClassDirectoryPath + urlFileName + urlFileAppendString + urlRealFileName + "?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                            }
                        }
                        else
                        {
                            // Later runtime values pick ? or & at runtime and clear the flag once
                            // a pair is written.
                            if (TagExpander.HasTemplateTokens(attributeValues[i]))
                            {
                                code.Append("                if (string.IsNullOrEmpty(" + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ") == false)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    if (" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                        this._" + IN.ID + " += \"?" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                    else\r\n");
                                code.Append("                    {\r\n");
                                code.Append("                        this._" + IN.ID + " += \"&" + attributeNames[i] + "=\" + " + IN.Owner.ToStringExpression(attributeValues[i], IN.Parent) + ";\r\n");
                                code.Append("                    }\r\n");
                                code.Append("                }\r\n");
                            }
                            else
                            {
                                // A later literal value is always appended, choosing its separator
                                // from the flag.
                                code.Append("                if(" + IN.ID + "IsFirstKey)\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    " + IN.ID + "IsFirstKey = false;\r\n");
                                code.Append("                    this._" + IN.ID + " += \"?" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                                code.Append("                else\r\n");
                                code.Append("                {\r\n");
                                code.Append("                    this._" + IN.ID + " += \"&" + attributeNames[i] + "=" + attributeValues[i] + "\";\r\n");
                                code.Append("                }\r\n");
                            }
                        }
                    }
                    // Closes the generated else block, ending the runtime-choice shape.
                    code.Append("            }\r\n");
                }
            }
        }

    }
}
