/*
 * Compiles a readtop template tag into generated C# that fills a DataTable through LordaTor's
 * ReadTop, from a local directory root or an FTP host, and then renders the tag's inner template
 * while that table is loaded. Compile claims a unique id and appends to shared buffers a body
 * call, per-tag fields, a render method, a Begin method and cleanup code. Inside Begin, Compile1
 * or Compile3 emit local root and sub path setup, and Compile2 or Compile4 emit FTP setup; a host
 * known only at run time gets both, in two branches. String and Arithmetic resolve path and
 * row-count tokens to fields of the nearest enclosing readtop, which relies on Compile renaming
 * the id first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using LordaTor;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// Handler for the readtop tag and its tokens. Its only own state is No; everything else is
    /// read from or written to the element (IN), its Owner, or the output objects passed in, so
    /// each call works on whatever those objects hold when it runs.
    /// </summary>
    internal class ReadTop
    {
        /// <summary>
        /// Last number handed out for an automatic id. It only grows and is never reset here, so
        /// each new automatic id starts its search just above the last one this instance gave out,
        /// across all readtop tags it compiles.
        /// </summary>
        public int No;
        /// <summary>
        /// Entry point for one element. It does nothing unless the element is named readtop and no
        /// earlier handler has finished the output. Generated text goes to four places: a call in
        /// OUT.BodyText, field declarations in OUT.FieldDeclarations, two methods in OUT.ExtraText,
        /// and cleanup in the owner's DisposeCode.
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // An earlier handler already produced output for this element, so appending here would
            // emit a second copy of fields and methods.
            if (OUT.Finished) return;
            // Exact, case-sensitive comparison against the lower-case name; any other element name
            // leaves OUT and the owner untouched.
            if (IN.Name == "readtop")
            {
                // All attributes are read up front as raw text. Each one that is missing or empty
                // takes a fixed default further down, tested through string.IsNullOrEmpty.
                string ftpHost = IN.GetAttribute("ftphost");
                string ftpUserName = IN.GetAttribute("ftpusername");
                string ftpPassword = IN.GetAttribute("ftppassword");
                string ftpRootPath = IN.GetAttribute("ftprootpath");
                string rootPath = IN.GetAttribute("rootpath");
                string path = IN.GetAttribute("path");
                // The three switches are converted later with ToExpression rather than
                // ToStringExpression, because they become bool locals in the generated code.
                string isReadChild = IN.GetAttribute("isreadchild");
                string isGetDirectoryInfo = IN.GetAttribute("isgetdirectoryinfo");
                string isGetFileInfo = IN.GetAttribute("isgetfileinfo");
                string name = IN.GetAttribute("name");
                string content = IN.GetAttribute("content");
                string extension = IN.GetAttribute("extension");
                // The six time bounds are converted later with ToDateTimeExpression into
                // LordaTor.DateTime locals.
                string minCreationTime = IN.GetAttribute("mincreationtime");
                string maxCreationTime = IN.GetAttribute("maxcreationtime");
                string minLastWriteTime = IN.GetAttribute("minlastwritetime");
                string maxLastWriteTime = IN.GetAttribute("maxlastwritetime");
                string minLastAccessTime = IN.GetAttribute("minlastaccesstime");
                string maxLastAccessTime = IN.GetAttribute("maxlastaccesstime");
                // Length bounds are converted later with ToArithmeticExpression and become int
                // locals.
                string minLength = IN.GetAttribute("minlength");
                string maxLength = IN.GetAttribute("maxlength");
                // The sort order is the only filter stored in a field, _<id>Order, instead of a
                // local of the Begin method.
                string order = IN.GetAttribute("order");

                // The top value both weights EstimatedLength below and becomes the generated int top.
                string Top = IN.GetAttribute("top");
                // Adds to EstimatedLength a weight of inner template length times the expected row count. With
                // no top, or a top that holds template tokens, 10 rows are assumed: 200 inner
                // characters add 2000. A literal top of 5 adds 1000. A literal top that is not an
                // integer makes int.Parse throw at compile time.
                if (string.IsNullOrEmpty(Top)) IN.Owner.EstimatedLength += (IN.InnerEQML.Length * 10);
                else if (TagExpander.HasTemplateTokens(Top)) IN.Owner.EstimatedLength += (IN.InnerEQML.Length * 10);
                else IN.Owner.EstimatedLength += (IN.InnerEQML.Length * int.Parse(Top));

                // Fresh arrays on this element; Compile leaves every slot null. The Sign array of
                // an enclosing control element is read further down, where its first slot supplies
                // a path.
                IN.Replace = new string[3];
                IN.Sign = new string[5];

                // A given id is kept unless "readtop" plus its lower-cased form is already in UsedIds.
                // On a clash, or with no id, the next free counter number is taken. Example: ids 1
                // and 2 taken, No at 0, gives id 3.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    // The check lower-cases the id because UsedIds stores lower-cased SIDs. Two tags
                    // whose ids differ only in case therefore count as a duplicate.
                    if (IN.Owner.UsedIds.Contains("readtop" + IN.ID.ToLower()))
                    {
                        // Numbering resumes from No, so on a clash the new id is the first free
                        // number above the last one handed out, not the clashing name with a
                        // suffix. Example: No at 4 and readtop5 already used: No ends at 6 and the
                        // id becomes 6.
                        do { this.No++; IN.ID = No.ToString(); } while (IN.Owner.UsedIds.Contains("readtop" + IN.ID));
                    }
                }
                else
                {
                    // Same search for a tag without an id. The candidate is a plain number, which
                    // has no letters to lower-case, so comparing "readtop" plus it matches the
                    // stored SID form directly.
                    do { this.No++; IN.ID = No.ToString(); } while (IN.Owner.UsedIds.Contains("readtop" + IN.ID));
                }
                // Naming scheme, shown for id 3: method ReadTop3 and BeginReadTop3, field stem
                // readTop3 giving _readTop3, _readTop3Path and the rest, SID readtop3. A given id
                // such as Files gives ReadTopFiles, readTopFiles and readtopfiles.
                string MethodName = "ReadTop" + IN.ID;
                // From here on IN.ID carries the readTop prefix. String and Arithmetic build field
                // names from conl.ID, so they depend on this rename having happened before the
                // inner template is compiled below.
                IN.ID = "readTop" + IN.ID;
                IN.SID = IN.ID.ToLower();
                // Registering the SID is what lets the collision checks above see this tag when
                // the next readtop is compiled; QuerySIDs receives the same name.
                IN.Owner.UsedIds.Add(IN.SID);
                IN.Owner.QuerySIDs.Add(IN.SID);

                // Trimming here means a whitespace-only rootpath becomes empty and later takes the
                // no-rootpath branch of Compile1 or Compile3, falling back to the current
                // directory.
                if (!string.IsNullOrEmpty(rootPath)) rootPath = rootPath.Trim();
                if (!string.IsNullOrEmpty(path))
                {
                    // A path of exactly / means the root itself, so it is turned into empty and
                    // later yields Path "" with PhysicalPath equal to PhysicalRootPath.
                    path = path.Trim();
                    if (path == "/") path = "";
                }

                // Only this one call goes into the body, for example this.ReadTop3(result); the
                // work happens in the generated method, which receives the same result builder.
                OUT.BodyText.Append("            this." + MethodName + "(result);\r\n");
                // Per-tag fields, all named from the _readTopN stem: the loaded table, then
                // relative and physical forms of the root, the sub path and its parent, and the
                // order string.
                OUT.FieldDeclarations.Append("        private System.Data.DataTable _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "RootPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Path;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "ParentPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalParentPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");
                // Generated render method. It runs Begin first, and only when that returns true
                // does it run the compiled inner template and then release the table.
                OUT.ExtraText.Append("        private void " + MethodName + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            if(this.Begin" + MethodName + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // The inner template is compiled at this point, with this element passed as
                // context, so tokens inside it can find this readtop by climbing parents and
                // resolve to the fields declared above.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                // Disposing and nulling after the inner output keeps the table alive for
                // everything the inner template reads, and the null makes the cleanup check in
                // DisposeCode skip it.
                OUT.ExtraText.Append("            this._" + IN.ID + ".Dispose();\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + " = null;\r\n");
                // The {--replace2--} marker is appended literally after the closing brace of the
                // if block; nothing in this method fills it.
                OUT.ExtraText.Append("            }\r\n{--replace2--}");
                OUT.ExtraText.Append("        }\r\n\r\n");
                // Also appends cleanup to DisposeCode that disposes the table if it is still set. This
                // covers the case where the inner template does not reach the Dispose above.
                IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                IN.Owner.DisposeCode.Append("            {\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                IN.Owner.DisposeCode.Append("            }\r\n");
                // Generated Begin method. Its order is fixed: FTP credential locals, then root and
                // sub path fields, then filter locals and the order field, then top, then the read
                // itself, whose result decides the return value.
                OUT.ExtraText.Append("        private bool Begin" + MethodName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // Credential locals exist in the generated method only when a host attribute is
                // given; empty user name, password or FTP root become empty strings. The FTP paths
                // from Compile2 and Compile4 and the FTP read all refer to these locals by name.
                if (!string.IsNullOrEmpty(ftpHost))
                {
                    OUT.ExtraText.Append("            string ftpHost = " + IN.Owner.ToStringExpression(ftpHost, IN.Parent) + ";\r\n");
                    if (string.IsNullOrEmpty(ftpUserName)) OUT.ExtraText.Append("            string ftpUserName = \"\";\r\n");
                    else OUT.ExtraText.Append("            string ftpUserName = " + IN.Owner.ToStringExpression(ftpUserName, IN.Parent) + ";\r\n");
                    if (string.IsNullOrEmpty(ftpPassword)) OUT.ExtraText.Append("            string ftpPassword = \"\";\r\n");
                    else OUT.ExtraText.Append("            string ftpPassword = " + IN.Owner.ToStringExpression(ftpPassword, IN.Parent) + ";\r\n");
                    if (string.IsNullOrEmpty(ftpRootPath)) OUT.ExtraText.Append("            string ftpRootPath = \"\";\r\n");
                    else OUT.ExtraText.Append("            string ftpRootPath = " + IN.Owner.ToStringExpression(ftpRootPath, IN.Parent) + ";\r\n");
                }
                // basePath holds the relative prefix that the local path builders put before a
                // relative rootpath or use alone when rootpath is missing.
                string basePath = null;
                // When rootpath is not an escape tag, the nearest enclosing control element sets
                // the base. When it is one, the base comes from the nearest control element whose
                // attribute, named inside the escape tag, is itself not an escape tag.
                if (!TagExpander.IsEscapeTag(rootPath))
                {
                    // Default when no control tag encloses this one; GetRelativePath is then given CurrentPath
                    // twice.
                    string rootName = IN.Owner.CurrentPath;
                    // Starts at the direct parent, so the element itself is never tested; the
                    // first control ancestor wins and its Sign[0] becomes the target passed to
                    // GetRelativePath.
                    InCompileElement conl = IN.Parent;
                    while (conl != null)
                    {
                        if (conl.Name == "control")
                        {
                            rootName = conl.Sign[0];
                            break;
                        }
                        conl = conl.Parent;
                    }
                    basePath = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, rootName);
                }
                else
                {
                    // Drops the last character, splits what remains on dots and takes the second
                    // non-empty piece as an attribute name. A value that yields fewer than two
                    // pieces makes the index throw at compile time.
                    string rootName = rootPath.Remove(rootPath.Length - 1, 1).Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1];
                    // Default target when no qualifying control ancestor is found, the same
                    // default as in the other branch.
                    string controlPath = IN.Owner.CurrentPath;
                    InCompileElement conl = IN.Parent;
                    while (conl != null)
                    {
                        // A control ancestor is skipped when its own attribute of that name is
                        // again an escape tag, so the search keeps climbing to one that holds a
                        // real value.
                        if (conl.Name == "control" && TagExpander.IsEscapeTag(conl.GetAttribute(rootName)) == false)
                        {
                            controlPath = conl.Sign[0];
                            break;
                        }
                        conl = conl.Parent;
                    }
                    basePath = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, controlPath);
                }
                // Chooses how paths and the read are generated: no host means local only, a plain
                // literal host means FTP only, and a host given as a whole tag or with template
                // tokens is tested at run time, so both builders are emitted, each in its own
                // branch.
                if (string.IsNullOrEmpty(ftpHost))
                {
                    this.Compile1(IN, OUT, basePath, rootPath, path);
                }
                else if (!TagExpander.IsWholeTag(ftpHost) && !TagExpander.HasTemplateTokens(ftpHost))
                {
                    this.Compile2(IN, OUT, basePath, rootPath, path);
                }
                else
                {
                    // This generated test reads the ftpHost local declared above, so a host
                    // expression that evaluates to an empty string at run time takes the local
                    // branch.
                    OUT.ExtraText.Append("            if (string.IsNullOrEmpty(ftpHost))\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    this.Compile3(IN, OUT, basePath, rootPath, path);
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    this.Compile4(IN, OUT, basePath, rootPath, path);
                    OUT.ExtraText.Append("            }\r\n");
                }
                // Defaults for the switches: child reading off, directory info on, file info on.
                if (string.IsNullOrEmpty(isReadChild)) OUT.ExtraText.Append("            bool isReadChild = false;\r\n");
                else OUT.ExtraText.Append("            bool isReadChild = " + IN.Owner.ToExpression(isReadChild, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(isGetDirectoryInfo)) OUT.ExtraText.Append("            bool isGetDirectoryInfo = true;\r\n");
                else OUT.ExtraText.Append("            bool isGetDirectoryInfo = " + IN.Owner.ToExpression(isGetDirectoryInfo, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(isGetFileInfo)) OUT.ExtraText.Append("            bool isGetFileInfo = true;\r\n");
                else OUT.ExtraText.Append("            bool isGetFileInfo = " + IN.Owner.ToExpression(isGetFileInfo, IN.Parent) + ";\r\n");
                // Missing name, content and extension filters become empty strings in the
                // generated code; how an empty filter is applied is left to the called ReadTop.
                if (string.IsNullOrEmpty(name)) OUT.ExtraText.Append("            string name = \"\";\r\n");
                else OUT.ExtraText.Append("            string name = " + IN.Owner.ToStringExpression(name, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(content)) OUT.ExtraText.Append("            string content = \"\";\r\n");
                else OUT.ExtraText.Append("            string content = " + IN.Owner.ToStringExpression(content, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(extension)) OUT.ExtraText.Append("            string extension = \"\";\r\n");
                else OUT.ExtraText.Append("            string extension = " + IN.Owner.ToStringExpression(extension, IN.Parent) + ";\r\n");
                // A null LordaTor.DateTime bound means that bound is not applied. The generated
                // call always receives all six date arguments.
                if (string.IsNullOrEmpty(minCreationTime)) OUT.ExtraText.Append("            LordaTor.DateTime minCreationTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime minCreationTime = " + IN.Owner.ToDateTimeExpression(minCreationTime, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(maxCreationTime)) OUT.ExtraText.Append("            LordaTor.DateTime maxCreationTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime maxCreationTime = " + IN.Owner.ToDateTimeExpression(maxCreationTime, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(minLastWriteTime)) OUT.ExtraText.Append("            LordaTor.DateTime minLastWriteTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime minLastWriteTime = " + IN.Owner.ToDateTimeExpression(minLastWriteTime, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(maxLastWriteTime)) OUT.ExtraText.Append("            LordaTor.DateTime maxLastWriteTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime maxLastWriteTime = " + IN.Owner.ToDateTimeExpression(maxLastWriteTime, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(minLastAccessTime)) OUT.ExtraText.Append("            LordaTor.DateTime minLastAccessTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime minLastAccessTime = " + IN.Owner.ToDateTimeExpression(minLastAccessTime, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(maxLastAccessTime)) OUT.ExtraText.Append("            LordaTor.DateTime maxLastAccessTime = null;\r\n");
                else OUT.ExtraText.Append("            LordaTor.DateTime maxLastAccessTime = " + IN.Owner.ToDateTimeExpression(maxLastAccessTime, IN.Parent) + ";\r\n");
                // Missing length bounds become 0 in the generated code.
                if (string.IsNullOrEmpty(minLength)) OUT.ExtraText.Append("            int minLength = 0;\r\n");
                else OUT.ExtraText.Append("            int minLength = " + IN.Owner.ToArithmeticExpression(minLength, IN.Parent) + ";\r\n");
                if (string.IsNullOrEmpty(maxLength)) OUT.ExtraText.Append("            int maxLength = 0;\r\n");
                else OUT.ExtraText.Append("            int maxLength = " + IN.Owner.ToArithmeticExpression(maxLength, IN.Parent) + ";\r\n");
                // Set on the field, not a local, before the read; the read call below passes this
                // field as its order argument.
                if (string.IsNullOrEmpty(order)) OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n");
                else OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + IN.Owner.ToStringExpression(order, IN.Parent) + ";\r\n");
                // The {--replace1--} marker is appended literally between the order assignment and
                // top; this method does not fill it.
                OUT.ExtraText.Append("{--replace1--}");
                // Unlike the EstimatedLength weighting above, top is emitted through
                // ToArithmeticExpression, so a templated top is evaluated at run time here. A
                // missing top becomes 0.
                if (string.IsNullOrEmpty(Top)) OUT.ExtraText.Append("            int top = 0;\r\n");
                else OUT.ExtraText.Append("            int top = " + IN.Owner.ToArithmeticExpression(Top, IN.Parent) + ";\r\n");
                // The local read receives the physical root, with backslashes, and the relative
                // sub path, which keeps forward slashes. The FTP read receives ftpRootPath joined
                // to the relative root. Both calls pass the same filter arguments in the same
                // order.
                if (string.IsNullOrEmpty(ftpHost)) OUT.ExtraText.Append("            this._" + IN.ID + " = LordaTor.IOUtility.Directory.ReadTop(this._" + IN.ID + "PhysicalRootPath, this._" + IN.ID + "Path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, this._" + IN.ID + "Order, top);\r\n");
                else if (!TagExpander.IsWholeTag(ftpHost) && !TagExpander.HasTemplateTokens(ftpHost)) OUT.ExtraText.Append("            this._" + IN.ID + " = new LordaTor.NetUtility.Ftp(ftpHost, ftpUserName, ftpPassword).ReadTop(ftpRootPath + this._" + IN.ID + "RootPath, this._" + IN.ID + "Path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, this._" + IN.ID + "Order, top);\r\n");
                else
                {
                    OUT.ExtraText.Append("            if (string.IsNullOrEmpty(ftpHost))\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + " = LordaTor.IOUtility.Directory.ReadTop(this._" + IN.ID + "PhysicalRootPath, this._" + IN.ID + "Path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, this._" + IN.ID + "Order, top);\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    // In the runtime-host branch ftpRootPath is prefixed to RootPath in the call.
                    // The literal-host branch above does the same.
                    OUT.ExtraText.Append("                this._" + IN.ID + " = new LordaTor.NetUtility.Ftp(ftpHost, ftpUserName, ftpPassword).ReadTop(ftpRootPath + this._" + IN.ID + "RootPath, this._" + IN.ID + "Path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, this._" + IN.ID + "Order, top);\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }
                // A null table from the read makes Begin return false, so the render method skips
                // both the inner template and the Dispose.
                OUT.ExtraText.Append("            return this._" + IN.ID + " != null;\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");
                // Both flags are set together: Handled reports the element as consumed, Finished
                // makes any later Compile call on the same output return at once.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
        /// <summary>
        /// Resolves a token used in string context to a C# expression. It starts at the token's own
        /// element and climbs parents until it meets a readtop, so inside nested readtop tags the
        /// innermost one wins. With no readtop ancestor, or an unlisted token, OUT is left as it
        /// was.
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) return;
            InCompileElement conl = IN.Element;
            // Tag names are matched exactly, braces and dollar sign included.
            string name = IN.TagName;

            switch (name)
            {
                // Each path token maps to one field of the found tag, and the cases below follow
                // the same pattern. Example: inside readTop3, {$physicalpath} becomes
                // this._readTop3PhysicalPath.
                case "{$rootpath}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "RootPath";
                            OUT.IsReplaced = true;
                            // StopProcessing both ends this search and makes later String or
                            // Arithmetic calls on the same OUT return at once.
                            OUT.StopProcessing = true;
                            // This break leaves only the while loop; the switch's own break
                            // follows it.
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                case "{$physicalrootpath}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "PhysicalRootPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                case "{$path}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "Path";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                case "{$physicalpath}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "PhysicalPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                case "{$parentpath}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "ParentPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                case "{$physicalparentpath}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + "PhysicalParentPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
                // In string context the row count is emitted with ToString, for example
                // this._readTop3.Rows.Count.ToString(). It reads the table field, which is set by
                // Begin and disposed and nulled right after the inner template, so it holds a
                // table only while that template runs.
                case "{$rowscount}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + ".Rows.Count.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
            }
        }
        /// <summary>
        /// Arithmetic counterpart of String. Only {$rowscount} is recognized here, so path tokens
        /// in arithmetic context are not replaced by this class.
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing) return;
            InCompileElement conl = IN.Element;
            string name = IN.TagName;
            switch (name)
            {
                // Yields a bare int expression, for example this._readTop3.Rows.Count, usable in
                // comparisons and sums.
                case "{$rowscount}":
                    while (conl != null)
                    {
                        if (conl.Name == "readtop")
                        {
                            OUT.Replacement = "this._" + conl.ID + ".Rows.Count";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            break;
                        }
                        conl = conl.Parent;
                    }
                    break;
            }
        }
        /// <summary>
        /// Emits local root and sub path setup at the indentation of the Begin method body. Each
        /// branch sets RootPath with forward slashes and PhysicalRootPath with backslashes, and
        /// sets the owner's _IsUsed flags for every base field the emitted code reads. Compile3
        /// produces the same code one level deeper.
        /// </summary>
        internal void Compile1(InCompileElement IN, CompileOutput OUT, string basePath, string rootPath, string path)
        {
            // No rootpath: the current directory plus basePath, marked through _IsUsedDirectoryPath/_IsUsedPhysicalDirectoryPath.
            if (string.IsNullOrEmpty(rootPath))
            {
                IN.Owner._IsUsedDirectoryPath = true;
                IN.Owner._IsUsedPhysicalDirectoryPath = true;
                // An empty basePath means the base fields are used alone, with no extra literal.
                if (basePath == "")
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath + \"" + basePath + "\";\r\n");
                    // Replace turns each / into two backslash characters inside the emitted string
                    // literal, which the generated code reads as one backslash. Example: a
                    // basePath of sub/ gives RootPath _directoryPath plus "sub/", and the physical
                    // root ends in sub followed by a single backslash at run time.
                    OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + (basePath.Replace("/", "\\\\")) + "\";\r\n");
                }
            }
            else if (TagExpander.HasTemplateTokens(rootPath) == false)
            {
                // Adds a closing / so joined paths stay well formed, except for a bare | or :,
                // which stays one character so that trimming the prefix below leaves empty and the
                // base field is used alone. Example: docs becomes docs/, while | stays |.
                if (rootPath[rootPath.Length - 1] != '/' && rootPath != "|" && rootPath != ":") rootPath = rootPath + '/';
                // The first character picks the base: / the site, | the virtual directory, : the
                // application, anything else the current directory plus basePath. Example: /files
                // becomes files/ after trimming, giving _sitePath plus "files/".
                if (rootPath[0] == '/')
                {
                    IN.Owner._IsUsedSitePath = true;
                    IN.Owner._IsUsedPhysicalSitePath = true;
                    // TrimStart removes every leading slash, so //a is treated the same as /a.
                    rootPath = rootPath.TrimStart('/');
                    // Only a rootpath of / itself arrives here empty, meaning the site root.
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._sitePath;\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._sitePath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else if (rootPath[0] == '|')
                {
                    IN.Owner._IsUsedVirtualDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                    // Example: |img becomes img/ after trimming, giving _virtualDirectoryPath plus
                    // "img/".
                    rootPath = rootPath.TrimStart('|');
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._virtualDirectoryPath;\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._virtualDirectoryPath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else if (rootPath[0] == ':')
                {
                    IN.Owner._IsUsedApplicationPath = true;
                    IN.Owner._IsUsedPhysicalApplicationPath = true;
                    // Example: :data becomes data/ after trimming, giving _applicationPath plus
                    // "data/".
                    rootPath = rootPath.TrimStart(':');
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._applicationPath;\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._applicationPath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else
                {
                    IN.Owner._IsUsedDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalDirectoryPath = true;
                    // Relative rootpath with basePath in front. Example: basePath sub/ and
                    // rootpath docs give _directoryPath plus "sub/docs/".
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath + \"" + basePath + rootPath + "\";\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + ((basePath + rootPath).Replace("/", "\\\\")) + "\";\r\n");
                }
            }
            else
            {
                // The prefix is only known at run time, so all four base pairs are flagged for the
                // generated code.
                IN.Owner._IsUsedSitePath = true;
                IN.Owner._IsUsedPhysicalSitePath = true;
                IN.Owner._IsUsedVirtualDirectoryPath = true;
                IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                IN.Owner._IsUsedApplicationPath = true;
                IN.Owner._IsUsedPhysicalApplicationPath = true;
                IN.Owner._IsUsedDirectoryPath = true;
                IN.Owner._IsUsedPhysicalDirectoryPath = true;
                if (basePath == "")
                {
                    // The emitted code repeats the literal rules at run time: evaluate, trim, and
                    // fall back to the current directory when empty.
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                    OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath == \"\")\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    // Runtime copy of the trailing-slash rule; reading the last character is safe
                    // because the empty value was handled just above.
                    OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/' && this._" + IN.ID + "RootPath != \"|\" && this._" + IN.ID + "RootPath != \":\")\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath += '/';\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[0] == '/' )\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('/');\r\n");
                    // The physical root is built from the trimmed relative part before RootPath
                    // gets its base in front; swapping these two lines would put the URL base
                    // inside the physical path. The same order holds in every runtime branch.
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath+this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._sitePath+this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else if (this._" + IN.ID + "RootPath[0] == '|')\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('|');\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._virtualDirectoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else if (this._" + IN.ID + "RootPath[0] == ':')\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart(':');\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._applicationPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._directoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                    // Unlike the branch above, no empty-value check is emitted here; basePath is
                    // joined in front of the trimmed value before the prefix and trailing-slash
                    // tests.
                    OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = \"" + basePath + "\" + this._" + IN.ID + "RootPath.Trim();\r\n");
                    OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/' && this._" + IN.ID + "RootPath != \"|\" && this._" + IN.ID + "RootPath != \":\")\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath += '/';\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath[0] == '/')\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('/');\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._sitePath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else if (this._" + IN.ID + "RootPath[0] == '|')\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('|');\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._virtualDirectoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else if (this._" + IN.ID + "RootPath[0] == ':')\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart(':');\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._applicationPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    OUT.ExtraText.Append("            else\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                }
            }
            // Empty path: the listing starts at the root, so the physical path equals the physical
            // root.
            if (string.IsNullOrEmpty(path))
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(path) == false)
            {
                // For a literal path, Path gets a closing / and ParentPath keeps everything up to
                // the last / before it, or becomes empty. Example: a/b gives Path a/b/ and
                // ParentPath a/; a gives a/ and empty; a/b/ gives a/b/ and a/.
                string parentPath = null;
                if (path[path.Length - 1] == '/')
                {
                    parentPath = path.TrimEnd('/');
                }
                else
                {
                    parentPath = path;
                    path = path + '/';
                }
                // The plus one keeps the separating slash at the end of the parent.
                if (Text.Contains(parentPath, "/")) parentPath = parentPath.Substring(0, parentPath.LastIndexOf('/') + 1); else parentPath = "";
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = \"" + path + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "ParentPath = \"" + parentPath + "\";\r\n");
                // Physical forms are the physical root plus the relative part with slashes turned
                // into backslashes, as for roots above.
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + \"" + (path.Replace("/", "\\\\")) + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + \"" + (parentPath.Replace("/", "\\\\")) + "\";\r\n");
            }
            else
            {
                // Runtime path: trimmed, / mapped to empty, and then the same Path and ParentPath
                // rules as the literal case, evaluated in the generated code.
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = " + IN.Owner.ToStringExpression(path, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("            if (string.IsNullOrEmpty(this._" + IN.ID + "Path) == false)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = this._" + IN.ID + "Path.Trim();\r\n");
                OUT.ExtraText.Append("                if (this._" + IN.ID + "Path == \"/\")\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("            if (string.IsNullOrEmpty(this._" + IN.ID + "Path))\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("            else\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // Reading the last character is safe because only a non-empty Path reaches this
                // branch.
                OUT.ExtraText.Append("                if (this._" + IN.ID + "Path[this._" + IN.ID + "Path.Length - 1] == '/')\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path.TrimEnd('/');\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path += '/';\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                if (LordaTor.Text.Contains(this._" + IN.ID + "ParentPath, \"/\"))\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "ParentPath.Substring(0, this._" + IN.ID + "ParentPath.LastIndexOf('/') + 1);\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = \"\";\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "Path.Replace(\"/\", \"\\\\\");\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "ParentPath.Replace(\"/\", \"\\\\\");\r\n");
                OUT.ExtraText.Append("            }\r\n");
            }
        }
        /// <summary>
        /// Emits FTP root and sub path setup for a literal host. RootPath stays relative, with no
        /// site or directory base, and PhysicalRootPath is an ftp URL built from the ftpHost and
        /// ftpRootPath locals of the Begin method, so there is no backslash conversion and no
        /// _IsUsed flag. Compile4 emits the same code one level deeper.
        /// </summary>
        internal void Compile2(InCompileElement IN, CompileOutput OUT, string basePath, string rootPath, string path)
        {
            if (string.IsNullOrEmpty(rootPath))
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = \"\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(rootPath) == false)
            {
                if (rootPath[rootPath.Length - 1] != '/') rootPath = rootPath + '/';
                OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = \"" + rootPath + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath + \"" + rootPath + "\";\r\n");
            }
            else
            {
                // Runtime root: trimmed; empty falls back to the bare FTP root, otherwise a
                // closing / is added before the URL is built.
                OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath == \"\")\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = \"\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath;\r\n");
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("            else\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/')\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath += '/';\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath + this._" + IN.ID + "RootPath;\r\n");
                OUT.ExtraText.Append("            }\r\n");
            }
            if (string.IsNullOrEmpty(path))
            {
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(path) == false)
            {
                string parentPath = null;
                if (path[path.Length - 1] == '/')
                {
                    parentPath = path.TrimEnd('/');
                }
                else
                {
                    parentPath = path;
                    path = path + '/';
                }
                if (Text.Contains(parentPath, "/")) parentPath = parentPath.Substring(0, parentPath.LastIndexOf('/') + 1); else parentPath = "";
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = \"" + path + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "ParentPath = \"" + parentPath + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + \"" + path + "\";\r\n");
                OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + \"" + parentPath + "\";\r\n");
            }
            else
            {
                // Runtime path, the same steps as the runtime branch of Compile1 without the
                // backslash conversion.
                OUT.ExtraText.Append("            this._" + IN.ID + "Path = " + IN.Owner.ToStringExpression(path, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("            if (string.IsNullOrEmpty(this._" + IN.ID + "Path) == false)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = this._" + IN.ID + "Path.Trim();\r\n");
                OUT.ExtraText.Append("                if (this._" + IN.ID + "Path == \"/\")\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("            if (string.IsNullOrEmpty(this._" + IN.ID + "Path))\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.ExtraText.Append("            }\r\n");
                OUT.ExtraText.Append("            else\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                if (this._" + IN.ID + "Path[this._" + IN.ID + "Path.Length - 1] == '/')\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path.TrimEnd('/');\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path += '/';\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                if (LordaTor.Text.Contains(this._" + IN.ID + "ParentPath, \"/\"))\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = this._" + IN.ID + "ParentPath.Substring(0, this._" + IN.ID + "ParentPath.LastIndexOf('/') + 1);\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "ParentPath = \"\";\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "ParentPath;\r\n");
                OUT.ExtraText.Append("            }\r\n");
            }
        }
        /// <summary>
        /// Local path setup used when the host is an expression: its output sits inside the
        /// generated block for an empty ftpHost, hence the deeper indentation. Its branches and
        /// _IsUsed flags match Compile1 step for step, so a change to one needs the same change in
        /// the other.
        /// </summary>
        internal void Compile3(InCompileElement IN, CompileOutput OUT, string basePath, string rootPath, string path)
        {
            // No rootpath: the current directory, plus basePath when that is not empty.
            if (string.IsNullOrEmpty(rootPath))
            {
                IN.Owner._IsUsedDirectoryPath = true;
                IN.Owner._IsUsedPhysicalDirectoryPath = true;
                if (basePath == "")
                {
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath + \"" + basePath + "\";\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + (basePath.Replace("/", "\\\\")) + "\";\r\n");
                }
            }
            else if (TagExpander.HasTemplateTokens(rootPath) == false)
            {
                // Same trailing-slash rule as Compile1: a bare | or : stays one character so its
                // trimmed form is empty.
                if (rootPath[rootPath.Length - 1] != '/' && rootPath != "|" && rootPath != ":") rootPath = rootPath + '/';
                // Prefix dispatch as in Compile1: / site, | virtual directory, : application,
                // otherwise current directory plus basePath.
                if (rootPath[0] == '/')
                {
                    IN.Owner._IsUsedSitePath = true;
                    IN.Owner._IsUsedPhysicalSitePath = true;
                    rootPath = rootPath.TrimStart('/');
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._sitePath;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._sitePath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else if (rootPath[0] == '|')
                {
                    IN.Owner._IsUsedVirtualDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                    rootPath = rootPath.TrimStart('|');
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._virtualDirectoryPath;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._virtualDirectoryPath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else if (rootPath[0] == ':')
                {
                    IN.Owner._IsUsedApplicationPath = true;
                    IN.Owner._IsUsedPhysicalApplicationPath = true;
                    rootPath = rootPath.TrimStart(':');
                    if (rootPath == "")
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._applicationPath;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._applicationPath + \"" + rootPath + "\";\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + \"" + (rootPath.Replace("/", "\\\\")) + "\";\r\n");
                    }
                }
                else
                {
                    // Relative rootpath joined after basePath, with the physical form converted to
                    // backslashes.
                    IN.Owner._IsUsedDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalDirectoryPath = true;
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath + \"" + basePath + rootPath + "\";\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + ((basePath + rootPath).Replace("/", "\\\\")) + "\";\r\n");
                }
            }
            else
            {
                // Template rootpath: all four base pairs are flagged, since the prefix is chosen
                // at run time.
                IN.Owner._IsUsedSitePath = true;
                IN.Owner._IsUsedPhysicalSitePath = true;
                IN.Owner._IsUsedVirtualDirectoryPath = true;
                IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                IN.Owner._IsUsedApplicationPath = true;
                IN.Owner._IsUsedPhysicalApplicationPath = true;
                IN.Owner._IsUsedDirectoryPath = true;
                IN.Owner._IsUsedPhysicalDirectoryPath = true;
                if (basePath == "")
                {
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                    OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath == \"\")\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/' && this._" + IN.ID + "RootPath != \"|\" && this._" + IN.ID + "RootPath != \":\")\r\n");
                    OUT.ExtraText.Append("                    {\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath += '/';\r\n");
                    OUT.ExtraText.Append("                    }\r\n");
                    OUT.ExtraText.Append("                    if (this._" + IN.ID + "RootPath[0] == '/' )\r\n");
                    OUT.ExtraText.Append("                    {\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('/');\r\n");
                    // As in Compile1, the physical root comes from the trimmed relative part
                    // before RootPath gets its base.
                    OUT.ExtraText.Append("                        this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath+this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._sitePath+this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                    }\r\n");
                    OUT.ExtraText.Append("                    else if (this._" + IN.ID + "RootPath[0] == '|')\r\n");
                    OUT.ExtraText.Append("                    {\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('|');\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._virtualDirectoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                    }\r\n");
                    OUT.ExtraText.Append("                    else if (this._" + IN.ID + "RootPath[0] == ':')\r\n");
                    OUT.ExtraText.Append("                    {\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart(':');\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._applicationPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                    }\r\n");
                    OUT.ExtraText.Append("                    else\r\n");
                    OUT.ExtraText.Append("                    {\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath = this._directoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                    }\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                    // basePath is joined in front of the trimmed runtime value, with no
                    // empty-value check before it.
                    OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = \"" + basePath + "\" + this._" + IN.ID + "RootPath.Trim();\r\n");
                    OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/' && this._" + IN.ID + "RootPath != \"|\" && this._" + IN.ID + "RootPath != \":\")\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath += '/';\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[0] == '/')\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('/');\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._sitePath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else if (this._" + IN.ID + "RootPath[0] == '|')\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('|');\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._virtualDirectoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else if (this._" + IN.ID + "RootPath[0] == ':')\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart(':');\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._applicationPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                    OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._directoryPath + this._" + IN.ID + "RootPath;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                }
            }
            // Empty path: the listing starts at the root.
            if (string.IsNullOrEmpty(path))
            {
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(path) == false)
            {
                // Literal path rules as in Compile1. Example: docs/old gives Path docs/old/ and
                // ParentPath docs/.
                string parentPath = null;
                if (path[path.Length - 1] == '/')
                {
                    parentPath = path.TrimEnd('/');
                }
                else
                {
                    parentPath = path;
                    path = path + '/';
                }
                if (Text.Contains(parentPath, "/")) parentPath = parentPath.Substring(0, parentPath.LastIndexOf('/') + 1); else parentPath = "";
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = \"" + path + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "ParentPath = \"" + parentPath + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + \"" + (path.Replace("/", "\\\\")) + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + \"" + (parentPath.Replace("/", "\\\\")) + "\";\r\n");
            }
            else
            {
                // Runtime path handling as in Compile1, nested one level deeper.
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = " + IN.Owner.ToStringExpression(path, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("                if (string.IsNullOrEmpty(this._" + IN.ID + "Path) == false)\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path = this._" + IN.ID + "Path.Trim();\r\n");
                OUT.ExtraText.Append("                    if (this._" + IN.ID + "Path == \"/\")\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                if (string.IsNullOrEmpty(this._" + IN.ID + "Path))\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    if (this._" + IN.ID + "Path[this._" + IN.ID + "Path.Length - 1] == '/')\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path.TrimEnd('/');\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    else\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "Path += '/';\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    if (LordaTor.Text.Contains(this._" + IN.ID + "ParentPath, \"/\"))\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "ParentPath.Substring(0, this._" + IN.ID + "ParentPath.LastIndexOf('/') + 1);\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    else\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = \"\";\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "Path.Replace(\"/\", \"\\\\\");\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "ParentPath.Replace(\"/\", \"\\\\\");\r\n");
                OUT.ExtraText.Append("                }\r\n");
            }
        }
        /// <summary>
        /// FTP path setup used when the host is an expression: its output sits in the generated
        /// else block, reached when ftpHost is not empty at run time. It matches Compile2 step for
        /// step, including the ftp URL built from the ftpHost and ftpRootPath locals.
        /// </summary>
        internal void Compile4(InCompileElement IN, CompileOutput OUT, string basePath, string rootPath, string path)
        {
            if (string.IsNullOrEmpty(rootPath))
            {
                // No rootpath: the relative root is empty and the physical root is the bare FTP
                // URL.
                OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = \"\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(rootPath) == false)
            {
                // Literal rootpath: only a closing / is added; | and : are not treated as prefixes
                // on this path.
                if (rootPath[rootPath.Length - 1] != '/') rootPath = rootPath + '/';
                OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = \"" + rootPath + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath + \"" + rootPath + "\";\r\n");
            }
            else
            {
                // Runtime root: trimmed, empty falls back to the bare FTP URL, otherwise a closing
                // / is added before building it.
                OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(rootPath, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath == \"\")\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = \"\";\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath;\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/')\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "RootPath += '/';\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalRootPath = \"ftp://\" + ftpHost + \"/\" + ftpRootPath + this._" + IN.ID + "RootPath;\r\n");
                OUT.ExtraText.Append("                }\r\n");
            }
            // Empty path: the physical path is the physical root URL.
            if (string.IsNullOrEmpty(path))
            {
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
            }
            else if (TagExpander.HasTemplateTokens(path) == false)
            {
                // Literal path, same Path and ParentPath rules with forward slashes kept. Example:
                // a gives Path a/ and an empty ParentPath, so PhysicalParentPath equals the root
                // URL.
                string parentPath = null;
                if (path[path.Length - 1] == '/')
                {
                    parentPath = path.TrimEnd('/');
                }
                else
                {
                    parentPath = path;
                    path = path + '/';
                }
                if (Text.Contains(parentPath, "/")) parentPath = parentPath.Substring(0, parentPath.LastIndexOf('/') + 1); else parentPath = "";
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = \"" + path + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "ParentPath = \"" + parentPath + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + \"" + path + "\";\r\n");
                OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + \"" + parentPath + "\";\r\n");
            }
            else
            {
                // Runtime path: trimmed, / mapped to empty, then the same parent rules at run
                // time.
                OUT.ExtraText.Append("                this._" + IN.ID + "Path = " + IN.Owner.ToStringExpression(path, IN.Parent) + ";\r\n");
                OUT.ExtraText.Append("                if (string.IsNullOrEmpty(this._" + IN.ID + "Path) == false)\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "Path = this._" + IN.ID + "Path.Trim();\r\n");
                OUT.ExtraText.Append("                    if (this._" + IN.ID + "Path == \"/\")\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "Path = \"\";\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                if (string.IsNullOrEmpty(this._" + IN.ID + "Path))\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath;\r\n");
                OUT.ExtraText.Append("                }\r\n");
                OUT.ExtraText.Append("                else\r\n");
                OUT.ExtraText.Append("                {\r\n");
                OUT.ExtraText.Append("                    if (this._" + IN.ID + "Path[this._" + IN.ID + "Path.Length - 1] == '/')\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path.TrimEnd('/');\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    else\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "Path += '/';\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    if (LordaTor.Text.Contains(this._" + IN.ID + "ParentPath, \"/\"))\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = this._" + IN.ID + "ParentPath.Substring(0, this._" + IN.ID + "ParentPath.LastIndexOf('/') + 1);\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                OUT.ExtraText.Append("                    else\r\n");
                OUT.ExtraText.Append("                    {\r\n");
                OUT.ExtraText.Append("                        this._" + IN.ID + "ParentPath = \"\";\r\n");
                OUT.ExtraText.Append("                    }\r\n");
                // Forward slashes are kept, so the URL forms simply append the relative parts to
                // the root URL.
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "Path;\r\n");
                OUT.ExtraText.Append("                    this._" + IN.ID + "PhysicalParentPath = this._" + IN.ID + "PhysicalRootPath + this._" + IN.ID + "ParentPath;\r\n");
                OUT.ExtraText.Append("                }\r\n");
            }
        }
    }
}
