/*
 * Compiles a readpaging element into generated C# that lists a local or FTP folder one page at a
 * time and runs the element's inner markup against that page. Compile picks a unique ID and query
 * SID, registers the page-number parameter, declares per-element fields, and emits a ReadPagingN
 * method that calls BeginReadPagingN, renders the inner markup, then disposes the page.
 * BeginReadPagingN sets up the path fields through the owner's ReadTop, turns each filter
 * attribute into a local with a default, lets a request value override pageNo, and stores the read
 * result. Arithmetic and String map paging placeholders to members of the nearest enclosing
 * readpaging's fields, which relies on Compile assigning the final ID before the inner markup is
 * compiled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 編譯時所建立的元素
    /// </summary>
    internal class ReadPaging
    {
        //待命編號，未指定ID時使用
        public int No = 0;

        /// <summary>
        /// 編譯
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // Once Finished is set on OUT, this handler adds nothing for the element.
            if (OUT.Finished)
            {
                return;
            }

            //若 EQML 標籤是 readPaging
            //設定 pageSize ，設定 pageNo 
            //要有屬性 ID ，沒有 ID 自行建立一個 ID
            if (IN.Name == "readpaging")
            {
                // Every attribute is read up front and later tested with string.IsNullOrEmpty, so
                // an absent attribute and an empty one both take the default emitted further down.
                string ftpHost = IN.GetAttribute("ftphost");
                string ftpUserName = IN.GetAttribute("ftpusername");
                string ftpPassword = IN.GetAttribute("ftppassword");
                string ftpRootPath = IN.GetAttribute("ftprootpath");
                string rootPath = IN.GetAttribute("rootpath");
                string path = IN.GetAttribute("path");
                string isReadChild = IN.GetAttribute("isreadchild");
                string isGetDirectoryInfo = IN.GetAttribute("isgetdirectoryinfo");
                string isGetFileInfo = IN.GetAttribute("isgetfileinfo");
                string name = IN.GetAttribute("name");
                string content = IN.GetAttribute("content");
                string extension = IN.GetAttribute("extension");
                string minCreationTime = IN.GetAttribute("mincreationtime");
                string maxCreationTime = IN.GetAttribute("maxcreationtime");
                string minLastWriteTime = IN.GetAttribute("minlastwritetime");
                string maxLastWriteTime = IN.GetAttribute("maxlastwritetime");
                string minLastAccessTime = IN.GetAttribute("minlastaccesstime");
                string maxLastAccessTime = IN.GetAttribute("maxlastaccesstime");
                string minLength = IN.GetAttribute("minlength");
                string maxLength = IN.GetAttribute("maxlength");

                // These three drive the paging call itself rather than filtering the listed
                // entries.
                string order = IN.GetAttribute("order");
                string pageSize = IN.GetAttribute("pagesize");
                string pageNo = IN.GetAttribute("pageno");

                //用來加強 Xml 存取量預測值
                if (string.IsNullOrEmpty(pageSize))
                {
                    // The owner's size estimate grows by the inner markup length times the rows
                    // expected per page; with no pagesize the multiplier is 10, matching the
                    // default page size emitted below, so 200 characters of inner markup add 2000.
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;
                }
                else if (TagExpander.HasTemplateTokens(pageSize))
                {
                    // A pagesize containing template tokens is only known at run time, so the same
                    // default multiplier of 10 is used.
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;
                }
                else
                {
                    // Here pagesize is taken as a literal integer: 200 characters of inner markup
                    // with pagesize 25 add 5000. int.Parse throws a FormatException if the literal
                    // is not an integer.
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * int.Parse(pageSize);
                }


                //轉換後替換成的字串
                IN.Replace = new string[4];
                //特徵碼
                IN.Sign = new string[5];

                // The ID and SID are chosen in one of three ways. With an id attribute, SID is its
                // lowercase form and names the page parameter; the ID is kept unless "readpaging"
                // plus SID is already in UsedIds, in which case a numeric ID replaces it while SID
                // keeps the given name.
                if (IN.GetAttribute(ref IN.ID, "id"))
                {
                    // The lowercase SID, not the ID, is what later names the page parameter and
                    // goes into QuerySIDs.
                    IN.SID = IN.ID.ToLower();

                    //檢查編組是否被用過
                    if (IN.Owner.UsedIds.Contains("readpaging" + IN.SID))
                    {
                        // No is an instance field, so numbering continues across elements compiled
                        // by this object and does not restart; the loop stops at the first number
                        // whose "readpaging" key is unused.
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        } while (IN.Owner.UsedIds.Contains("readpaging" + IN.ID));                        
                    }
                }
                //沒有編組且未使用過標籤
                else if (IN.Owner.QuerySIDs.Contains("") == false)
                {
                    //尋找還沒被用到的 ID
                    do
                    {
                        // This is the first element without an id while SID "" is still free: it
                        // gets the next free number and the empty SID, so its page parameter is
                        // plain "pageno".
                        No++;
                        IN.ID = No.ToString();
                    } while (IN.Owner.UsedIds.Contains("readpaging" + IN.ID));

                    IN.SID = "";
                }
                //沒有編組且使用過，或是其他規則可能
                else
                {
                    //尋找還沒被用到的 ID
                    do
                    {
                        // Later elements without an id must avoid both used IDs and used SIDs,
                        // because SID "" is already claimed. With readpaging1 taken, this gives ID
                        // "2" and SID "readpaging2", so the parameter becomes "readpaging2pageno".
                        No++;
                        IN.ID = No.ToString();
                    } while (IN.Owner.UsedIds.Contains("readpaging" + IN.ID)
                        || IN.Owner.QuerySIDs.Contains("readpaging" + IN.ID));

                    IN.SID = "readpaging" + IN.ID.ToLower();
                }


                // ID "2" gives method ReadPaging2 and field prefix readPaging2, so the fields
                // become _readPaging2, _readPaging2RootPath and so on; a named id such as "List"
                // gives ReadPagingList.
                string methodName = "ReadPaging" + IN.ID;
                // ID is rewritten before CompileInner runs further down, so placeholders inside
                // the inner markup resolve through Arithmetic and String to the
                // this._readPaging... fields; moving this below the inner compile would make them
                // refer to the bare ID.
                IN.ID = "readPaging" + IN.ID;

                //紀錄編組
                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                // QuerySIDs receives the SID even when it is "", and that entry is what sends the
                // next element without an id into the third branch.
                IN.Owner.QuerySIDs.Add(IN.SID);
                
                //紀錄參數來源位置
                if (IN.Owner.RequestParameterNames.Contains(IN.SID + "pageno") == false)
                {
                    // The page parameter name, SID plus "pageno", is added to each list at most
                    // once. The generated Begin method reads this._request with that same name
                    // appended, and the URL placeholders pass the same name to GetUrl.
                    IN.Owner.RequestParameterNames.Add(IN.SID + "pageno");
                }
                if (IN.Owner.UrlParameterNames.Contains(IN.SID + "pageno") == false)
                {
                    IN.Owner.UrlParameterNames.Add(IN.SID + "pageno");
                }

                //去空白
                if (string.IsNullOrEmpty(rootPath) == false)
                {
                    // Trimming happens before IsEscapeTag examines rootPath below, so surrounding
                    // spaces do not change which branch is taken.
                    rootPath = rootPath.Trim();
                }

                if (string.IsNullOrEmpty(path) == false)
                {
                    path = path.Trim();
                    // A path of "/" is reduced to "", so the folder root is given as an empty
                    // relative path; " / " also becomes "" because trimming comes first.
                    if (path == "/")
                    {
                        path = "";
                    }
                }


                // Only the call is placed in the body at the element's position; the method it
                // calls is written to ExtraText.
                OUT.BodyText.Append("            this." + methodName + "(result);\r\n");

                // Each element's fields carry its own ID as prefix. The DataPaging field holds the
                // page that was read; the string fields hold the paths used by the read call and
                // returned by the String placeholders.
                OUT.FieldDeclarations.Append("        private LordaTor.DataPaging _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "RootPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Path;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "ParentPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalParentPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");

                // The generated ReadPagingN calls BeginReadPagingN and, only when that returns
                // true, runs the inner markup and then disposes the page and clears the field.
                OUT.ExtraText.Append("        private void " + methodName + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            if(this.Begin" + methodName + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");

                // The inner markup is compiled with IN as context, so its placeholders bind to
                // this element; its generated code runs inside the if block and appends to the
                // same result parameter.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                // The page is disposed and the field nulled right after the inner code, so the
                // owner's dispose code added below finds null and skips it.
                OUT.ExtraText.Append("            this._" + IN.ID + ".Dispose();\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                // The "{--replace2--}" marker is written verbatim after the if block, still inside
                // ReadPagingN; nothing in this method substitutes it.
                OUT.ExtraText.Append("            }\r\n{--replace2--}");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // The owner's dispose code releases the page if ReadPagingN was left before its
                // own cleanup ran, such as by an exception in the inner code; the null check
                // prevents a second Dispose.
                IN.Owner.DisposeCode.Append("            if(this._" + IN.ID + " != null)\r\n");
                IN.Owner.DisposeCode.Append("            {\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                IN.Owner.DisposeCode.Append("            }\r\n");

                // BeginReadPagingN declares its locals in a fixed order: FTP settings, path
                // fields, flags, filters, order, page size and number, then the read. Each later
                // statement uses locals declared before it.
                OUT.ExtraText.Append("        private bool Begin" + methodName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");

                //設定變數ftpHost
                if (string.IsNullOrEmpty(ftpHost) == false)
                {
                    // The ftp locals are declared only when ftphost is set, and every emitted use
                    // of them sits in a branch produced only in that same case. A missing user
                    // name, password or root path becomes "".
                    OUT.ExtraText.Append("            string ftpHost = " + IN.Owner.ToStringExpression(ftpHost, IN.Parent) + ";\r\n");

                    if (string.IsNullOrEmpty(ftpUserName))
                    {
                        OUT.ExtraText.Append("            string ftpUserName = \"\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string ftpUserName = " + IN.Owner.ToStringExpression(ftpUserName, IN.Parent) + ";\r\n");
                    }

                    if (string.IsNullOrEmpty(ftpPassword))
                    {
                        OUT.ExtraText.Append("            string ftpPassword = \"\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string ftpPassword = " + IN.Owner.ToStringExpression(ftpPassword, IN.Parent) + ";\r\n");
                    }

                    if (string.IsNullOrEmpty(ftpRootPath))
                    {
                        OUT.ExtraText.Append("            string ftpRootPath = \"\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string ftpRootPath = " + IN.Owner.ToStringExpression(ftpRootPath, IN.Parent) + ";\r\n");
                    }
                }

                // control is the path that ReadTop receives, always made relative to the owner's
                // current path.
                string control = null;

                // When rootPath is not an escape tag, control is the Sign[0] of the nearest
                // control ancestor, or the owner's current path if there is none.
                if (TagExpander.IsEscapeTag(rootPath) == false)
                {
                    control = IN.Owner.CurrentPath;

                    for (InCompileElement temp = IN.Parent; temp != null; temp = temp.Parent)
                    {
                        if (temp.Name == "control")
                        {
                            // Sign[0] of a control element is used as its path; break keeps the
                            // nearest one.
                            control = temp.Sign[0];
                            break;
                        }
                    }
                    // GetRelativePath turns the chosen path into one relative to CurrentPath
                    // before it reaches ReadTop.
                    control = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, control);
                }
                else
                {
                    //先找到 rootPath 所參考的 control
                    string ctrlName = rootPath.Remove(rootPath.Length - 1, 1).Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[1];

                    // For an escape-tag rootPath, ctrlName is the second dot-separated piece once
                    // the last character is dropped, so "{a.b}" gives "b"; fewer than two
                    // non-empty pieces would make index 1 throw. The walk then skips control
                    // ancestors whose own ctrlName attribute is also an escape tag and takes the
                    // first one with a concrete value.
                    control = IN.Owner.CurrentPath;
                    for (InCompileElement temp = IN.Parent; temp != null; temp = temp.Parent)
                    {
                        if (temp.Name == "control")
                        {
                            if (TagExpander.IsEscapeTag(temp.GetAttribute(ctrlName)) == false)
                            {
                                control = temp.Sign[0];
                                break;
                            }
                        }
                    }

                    control = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, control);
                }


                //設定根路徑
                if (string.IsNullOrEmpty(ftpHost))
                {
                    // Path setup has three cases, matching the three read calls further down. No
                    // ftphost uses Compile1; a literal ftphost uses Compile2; an ftphost that is a
                    // whole tag or has template tokens is known only at run time, so Compile3 and
                    // Compile4 are both emitted inside a generated check on ftpHost. The two
                    // three-way splits must stay in step.
                    IN.Owner.ReadTop.Compile1(IN, OUT, control, rootPath, path);
                }
                else if (TagExpander.IsWholeTag(ftpHost) == false && TagExpander.HasTemplateTokens(ftpHost) == false)
                {
                    IN.Owner.ReadTop.Compile2(IN, OUT, control, rootPath, path);
                }
                else
                {
                    // The ftpHost tested here is the generated local declared above, not the
                    // attribute text.
                    OUT.ExtraText.Append("            if (string.IsNullOrEmpty(ftpHost))\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    IN.Owner.ReadTop.Compile3(IN, OUT, control, rootPath, path);
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    IN.Owner.ReadTop.Compile4(IN, OUT, control, rootPath, path);
                    OUT.ExtraText.Append("            }\r\n");
                }


                //設定是否讀取子目錄
                if (string.IsNullOrEmpty(isReadChild))
                {
                    // isReadChild defaults to false. Flags use ToExpression, text filters
                    // ToStringExpression, times ToDateTimeExpression and sizes
                    // ToArithmeticExpression, each chosen to fit the C# type of the declared
                    // local.
                    OUT.ExtraText.Append("            bool isReadChild = false;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            bool isReadChild = " + IN.Owner.ToExpression(isReadChild, IN.Parent) + ";\r\n");
                }

                //設定是否讀取目錄資訊
                if (string.IsNullOrEmpty(isGetDirectoryInfo))
                {
                    // Both info flags default to true, unlike isReadChild.
                    OUT.ExtraText.Append("            bool isGetDirectoryInfo = true;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            bool isGetDirectoryInfo = " + IN.Owner.ToExpression(isGetDirectoryInfo, IN.Parent) + ";\r\n");
                }

                //設定是否讀取文件資訊
                if (string.IsNullOrEmpty(isGetFileInfo))
                {
                    OUT.ExtraText.Append("            bool isGetFileInfo = true;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            bool isGetFileInfo = " + IN.Owner.ToExpression(isGetFileInfo, IN.Parent) + ";\r\n");
                }

                //設定名稱條件
                if (string.IsNullOrEmpty(name))
                {
                    // Empty name, content and extension filters become "", not null.
                    OUT.ExtraText.Append("            string name = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string name = " + IN.Owner.ToStringExpression(name, IN.Parent) + ";\r\n");
                }

                //設定内容條件
                if (string.IsNullOrEmpty(content))
                {
                    OUT.ExtraText.Append("            string content = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string content = " + IN.Owner.ToStringExpression(content, IN.Parent) + ";\r\n");
                }

                //設定類型條件
                if (string.IsNullOrEmpty(extension))
                {
                    OUT.ExtraText.Append("            string extension = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string extension = " + IN.Owner.ToStringExpression(extension, IN.Parent) + ";\r\n");
                }

                //設定創建時間條件
                if (string.IsNullOrEmpty(minCreationTime))
                {
                    // Unset time bounds become null LordaTor.DateTime values rather than a default
                    // date.
                    OUT.ExtraText.Append("            LordaTor.DateTime minCreationTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime minCreationTime = " + IN.Owner.ToDateTimeExpression(minCreationTime, IN.Parent) + ";\r\n");
                }

                //設定創建時間條件
                if (string.IsNullOrEmpty(maxCreationTime))
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxCreationTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxCreationTime = " + IN.Owner.ToDateTimeExpression(maxCreationTime, IN.Parent) + ";\r\n");
                }

                //設定最後修改時間條件
                if (string.IsNullOrEmpty(minLastWriteTime))
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime minLastWriteTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime minLastWriteTime = " + IN.Owner.ToDateTimeExpression(minLastWriteTime, IN.Parent) + ";\r\n");
                }

                //設定最後修改時間條件
                if (string.IsNullOrEmpty(maxLastWriteTime))
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxLastWriteTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxLastWriteTime = " + IN.Owner.ToDateTimeExpression(maxLastWriteTime, IN.Parent) + ";\r\n");
                }

                //設定最後讀取時間條件
                if (string.IsNullOrEmpty(minLastAccessTime))
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime minLastAccessTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime minLastAccessTime = " + IN.Owner.ToDateTimeExpression(minLastAccessTime, IN.Parent) + ";\r\n");
                }

                //設定最後讀取時間條件
                if (string.IsNullOrEmpty(maxLastAccessTime))
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxLastAccessTime = null;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            LordaTor.DateTime maxLastAccessTime = " + IN.Owner.ToDateTimeExpression(maxLastAccessTime, IN.Parent) + ";\r\n");
                }

                //設定檔案大小
                if (string.IsNullOrEmpty(minLength))
                {
                    // Unset size bounds become 0.
                    OUT.ExtraText.Append("            int minLength = 0;\r\n");
                }
                else
                {
                    // Attribute values are converted with IN.Parent as context throughout, so a
                    // paging placeholder inside an attribute binds to an enclosing readpaging,
                    // never to this one, whose page has not been read yet.
                    OUT.ExtraText.Append("            int minLength = " + IN.Owner.ToArithmeticExpression(minLength, IN.Parent) + ";\r\n");
                }

                //設定檔案大小
                if (string.IsNullOrEmpty(maxLength))
                {
                    OUT.ExtraText.Append("            int maxLength = 0;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            int maxLength = " + IN.Owner.ToArithmeticExpression(maxLength, IN.Parent) + ";\r\n");
                }

                //設定排序式
                if (string.IsNullOrEmpty(order))
                {
                    // The order expression is stored on the per-element Order field, and the read
                    // call below passes that field.
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + IN.Owner.ToStringExpression(order, IN.Parent) + ";\r\n");
                }

                // The "{--replace1--}" marker is emitted verbatim between the order assignment and
                // the page-size local, at statement level inside BeginReadPagingN.
                OUT.ExtraText.Append("{--replace1--}");


                if (string.IsNullOrEmpty(pageSize))
                {
                    // Page size 10 and page 1 are the defaults for empty attributes; 10 is also
                    // the multiplier used in the size estimate above.
                    OUT.ExtraText.Append("            int pageSize = 10;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            int pageSize = " + IN.Owner.ToArithmeticExpression(pageSize, IN.Parent) + ";\r\n");
                }

                if (string.IsNullOrEmpty(pageNo))
                {
                    OUT.ExtraText.Append("            int pageNo = 1;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            int pageNo = " + IN.Owner.ToArithmeticExpression(pageNo, IN.Parent) + ";\r\n");
                }

                // A non-null request value overrides the computed pageNo. The field name reuses
                // the SID, so SID "" gives this._requestpageno and SID "readpaging2" gives
                // this._requestreadpaging2pageno. int.Parse throws a FormatException at run time
                // on a non-numeric value.
                OUT.ExtraText.Append("            if (this._request" + IN.SID + "pageno != null)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                pageNo = int.Parse(this._request" + IN.SID + "pageno.ToString());\r\n");
                OUT.ExtraText.Append("            }\r\n");


                //讀取分頁資料
                if (string.IsNullOrEmpty(ftpHost))
                {
                    // Local folders are read through the physical root path. FTP reads use the
                    // logical root path with the ftprootpath value prefixed to it.
                    OUT.ExtraText.Append("            this._" + IN.ID + " = LordaTor.IOUtility.Directory.ReadPaging("
                                + "this._" + IN.ID + "PhysicalRootPath, this._" + IN.ID + "Path, "
                                + "isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, "
                                + "minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, "
                                + "minLength, maxLength, "
                                + "this._" + IN.ID + "Order, "
                                + "pageSize, pageNo);\r\n");
                }
                else if (TagExpander.IsWholeTag(ftpHost) == false && TagExpander.HasTemplateTokens(ftpHost) == false)
                {
                    // With a literal ftphost only the FTP read is emitted, using a new Ftp client
                    // built from the three ftp locals.
                    OUT.ExtraText.Append("            this._" + IN.ID + " = new LordaTor.NetUtility.Ftp(ftpHost, ftpUserName, ftpPassword).ReadPaging("
                                + "ftpRootPath + this._" + IN.ID + "RootPath, this._" + IN.ID + "Path, "
                                + "isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, "
                                + "minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, "
                                + "minLength, maxLength, "
                                + "this._" + IN.ID + "Order, "
                                + "pageSize, pageNo);\r\n");
                }
                else
                {
                    // With an ftpHost known only at run time, both reads are emitted and the
                    // generated check picks one, mirroring the path setup above.
                    OUT.ExtraText.Append("            if (string.IsNullOrEmpty(ftpHost))\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + " = LordaTor.IOUtility.Directory.ReadPaging("
                                + "this._" + IN.ID + "PhysicalRootPath, this._" + IN.ID + "Path, "
                                + "isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, "
                                + "minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, "
                                + "minLength, maxLength, "
                                + "this._" + IN.ID + "Order, "
                                + "pageSize, pageNo);\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + " = new LordaTor.NetUtility.Ftp(ftpHost, ftpUserName, ftpPassword).ReadPaging("
                                + "ftpRootPath + this._" + IN.ID + "RootPath, this._" + IN.ID + "Path, "
                                + "isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, "
                                + "minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, "
                                + "minLength, maxLength, "
                                + "this._" + IN.ID + "Order, "
                                + "pageSize, pageNo);\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }


                // Begin returns true only when the read left a non-null page, and that is what
                // makes ReadPagingN skip the inner markup and cleanup otherwise.
                OUT.ExtraText.Append("            return this._" + IN.ID + " != null;\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // Handled and Finished are both set, so handlers that check Finished add nothing
                // further for this element.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        /// <summary>
        /// 編譯參數
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            // Maps a paging placeholder to a numeric C# expression on the DataPaging field of the
            // nearest readpaging at or above IN.Element; the search starts with the element
            // itself. If none is found, or the tag is not listed, OUT is left unchanged.
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement io = IN.Element;

            switch (IN.TagName)
            {
                // Inside a readpaging with ID readPaging1, {$pagesize} becomes
                // this._readPaging1.PageSize.
                case "{$pagesize}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageSize";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                // {$rowscount} reads RowsCount on the page object, while {$pagerowscount} below
                // counts Value.Rows.
                case "{$rowscount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".RowsCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagerowscount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // The row count of this page comes from Value.Rows.Count, not from a
                            // property of the page object itself.
                            OUT.Replacement = "this._" + io.ID + ".Value.Rows.Count";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                // {$linecount} maps to PageCount, the same expression as {$pagecount}.
                case "{$linecount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagecount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                // PrevPageNo and NextPageNo are used as they are; this code adds no range check of
                // its own.
                case "{$prevpageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PrevPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$nextpageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".NextPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;
            }
        }

        /// <summary>
        /// 編譯參數
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            // Uses the same nearest-readpaging search as Arithmetic, but every result is a string
            // expression. Path tags return the per-element string fields, numeric tags add
            // ToString(), and URL tags call GetUrl with the element's page parameter name.
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement io = IN.Element;

            switch (IN.TagName)
            {
                // The path placeholders read fields declared in Compile, so they hold values only
                // after BeginReadPagingN's path setup has run.
                case "{$rootpath}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "RootPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$physicalrootpath}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "PhysicalRootPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$path}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "Path";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$physicalpath}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "PhysicalPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$parentpath}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "ParentPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$physicalparentpath}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + "PhysicalParentPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$firstpageurl}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // The first page is the literal "1"; with SID "" this yields
                            // this.GetUrl("pageno", "1").
                            OUT.Replacement = "this.GetUrl(\"" + io.SID + "pageno\", \"1\")";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$prevpageurl}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // The previous and next URLs take their numbers from the page object
                            // at run time. With ID readPaging2 and SID readpaging2, this emits
                            // this.GetUrl("readpaging2pageno",
                            // this._readPaging2.PrevPageNo.ToString()).
                            OUT.Replacement = "this.GetUrl(\"" + io.SID + "pageno\", this._" + io.ID + ".PrevPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$nextpageurl}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + io.SID + "pageno\", this._" + io.ID + ".NextPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$lastpageurl}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // The last page URL uses PageCount as the page number.
                            OUT.Replacement = "this.GetUrl(\"" + io.SID + "pageno\", this._" + io.ID + ".PageCount.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagenourl}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // Passes null in place of a page number, together with the same
                            // parameter name.
                            OUT.Replacement = "this.GetUrl(\"" + io.SID + "pageno\", null)";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagenoname}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            // Yields the parameter name itself as a quoted literal, such as
                            // "readpaging2pageno".
                            OUT.Replacement = "\"" + io.SID + "pageno\"";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;


                // These numeric tags repeat the Arithmetic mappings with ToString() appended, so a
                // change to a mapping there needs the same change here.
                case "{$pagesize}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageSize.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$rowscount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".RowsCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagerowscount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".Value.Rows.Count.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pagecount}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$prevpageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PrevPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$pageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".PageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    break;

                case "{$nextpageno}":
                    while (io != null)
                    {
                        if (io.Name == "readpaging")
                        {
                            OUT.Replacement = "this._" + io.ID + ".NextPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        io = io.Parent;
                    }
                    // As in every case here, with no readpaging ancestor the loop ends at null and
                    // the break leaves OUT unchanged.
                    break;
            }
        }
    }
}
