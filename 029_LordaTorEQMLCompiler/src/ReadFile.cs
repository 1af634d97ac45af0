/*
 * Compiles a readfile element into generated C# members and resolves the {$rootpath} and
 * {$physicalrootpath} placeholders inside it. Compile settles a unique ID and emits a call into
 * the body plus three fields. It also emits a method that runs the inner content only when its
 * Begin method succeeds, and that Begin method builds a URL-style root and a physical root, then
 * loads file info from the physical root and the path attribute. How the root is built depends on
 * its leading character and on whether it holds template tokens. String, a handler of the shape
 * ContentCompiler invokes, maps the two placeholders to the fields of the nearest enclosing
 * readfile, using the ID that Compile stored on that element.
 */
using System;
using System.Text;
using System.IO;

// 命名空间
namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 读取文件控件编译
    /// </summary>
    internal class ReadFile
    {
        // 控件编号
        public int No;

        /// <summary>
        /// Acts only on elements named readfile and returns at once when OUT is already finished;
        /// when it acts, it sets both Handled and Finished.
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            if (IN.Name == "readfile")
            {
                string RootPath = IN.GetAttribute("rootpath");
                string Path = IN.GetAttribute("path");
                // Trimmed only when present; a missing attribute stays null and is treated as
                // empty below.
                if (!string.IsNullOrEmpty(RootPath))
                {
                    RootPath = RootPath.Trim();
                }
                if (!string.IsNullOrEmpty(Path))
                {
                    Path = Path.Trim();
                }
                // Four slots are allocated; this method fills none of them and only writes the
                // {--replace1--} marker into the output.
                IN.Replace = new string[4];

                // A given id is kept unless its key is taken. Keys are lowercased with the
                // readfile prefix, matching what is stored below: id News checks readfilenews, and
                // IN.ID later becomes readFileNews and is stored as readfilenews.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("readfile" + IN.ID.ToLower()))
                    {
                        // On a clash the given id is discarded and replaced by the next counter
                        // number not yet used.
                        do
                        {
                            this.No += 1;
                            IN.ID = this.No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("readfile" + IN.ID));
                    }
                }
                else
                {
                    // Without an id the counter supplies one, skipping numbers already taken.
                    do
                    {
                        this.No += 1;
                        IN.ID = this.No.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("readfile" + IN.ID));
                }
                // With ID 2 the generated members are ReadFile2, BeginReadFile2, _readFile2,
                // _readFile2RootPath and _readFile2PhysicalRootPath. IN.ID keeps the readFile
                // prefix, which String relies on to build field names.
                string methodName = "ReadFile" + IN.ID;
                IN.ID = "readFile" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                // The body only calls the generated method, passing its result builder along.
                OUT.BodyText.Append("            this." + methodName + "(result);\r\n");

                OUT.FieldDeclarations.Append("        private LordaTor.IOUtility.FileInfo _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "RootPath;\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "PhysicalRootPath;\r\n");

                OUT.ExtraText.Append("        private void " + methodName + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            if (this.Begin" + methodName + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // Inner content is compiled with this element as its parent and is wrapped so it
                // renders only when the Begin method returns true.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                // The {--replace1--} marker sits after the guarded block and before the method's
                // closing brace.
                OUT.ExtraText.Append("            }\r\n{--replace1--}");
                OUT.ExtraText.Append("        }\r\n\r\n");

                OUT.ExtraText.Append("        private bool Begin" + methodName + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // offsetPath is the relative path from the page's folder to the folder of the
                // nearest enclosing control element (its Sign[0]), or to the page's own folder
                // when there is none. Relative roots are resolved from that location.
                string offsetPath = null;
                if (!TagExpander.IsEscapeTag(RootPath))
                {
                    string phypath = IN.Owner.CurrentPath;
                    InCompileElement ie = IN.Parent;
                    for (; ie != null; ie = ie.Parent)
                    {
                        if (ie.Name == "control")
                        {
                            phypath = ie.Sign[0];
                            break;
                        }
                    }
                    offsetPath = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, phypath);
                }
                else
                {
                    // Takes the second dot-separated part of the tag after dropping its last
                    // character, so {$control.root} gives root. A tag without a dot has no second
                    // part, and indexing [1] throws.
                    string attrname = RootPath.Remove(RootPath.Length - 1, 1).Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1];
                    string newphypath = IN.Owner.CurrentPath;
                    InCompileElement ie = IN.Parent;
                    // Only a control ancestor whose attribute of that name is a plain value
                    // supplies the folder; controls where it is itself a tag are passed over in
                    // favour of outer ones.
                    for (; ie != null; ie = ie.Parent)
                    {
                        if (ie.Name == "control")
                        {
                            if (!TagExpander.IsEscapeTag(ie.GetAttribute(attrname)))
                            {
                                newphypath = ie.Sign[0];
                                break;
                            }
                        }
                    }
                    offsetPath = CodeCompiler.GetRelativePath(IN.Owner.CurrentPath, newphypath);
                }
                // With no root attribute, the root is the directory path plus offsetPath, and the
                // owner's directory-path flags are set.
                if (string.IsNullOrEmpty(RootPath))
                {
                    IN.Owner._IsUsedDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalDirectoryPath = true;
                    if (offsetPath == "")
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath + \"" + offsetPath + "\";\r\n");
                        // Slashes become backslashes for the physical path: "\\\\" here is two
                        // backslash characters, which the generated string literal reads as one.
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + offsetPath.Replace("/", "\\\\") + "\";\r\n");
                    }
                }
                else if (!TagExpander.HasTemplateTokens(RootPath))
                {
                    // The root is made to end with '/', so a bare "/" trims to empty below and
                    // maps straight to the site base.
                    if (RootPath[RootPath.Length - 1] != '/')
                    {
                        RootPath += '/';
                    }
                    // A leading / selects the site root: "/img" becomes "img/", giving RootPath =
                    // _sitePath + "img/" and PhysicalRootPath = _physicalSitePath + img\ at run
                    // time.
                    if (RootPath[0] == '/')
                    {
                        IN.Owner._IsUsedSitePath = true;
                        IN.Owner._IsUsedPhysicalSitePath = true;
                        RootPath = RootPath.TrimStart('/');
                        if (RootPath == "")
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._sitePath;\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath;\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._sitePath + \"" + RootPath + "\";\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalSitePath + \"" + RootPath.Replace("/", "\\\\") + "\";\r\n");
                        }
                    }
                    else if (RootPath[0] == '|')
                    {
                        // A leading | selects the virtual directory; the marker is trimmed and the
                        // rest is appended with its trailing slash.
                        IN.Owner._IsUsedVirtualDirectoryPath = true;
                        IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                        RootPath = RootPath.TrimStart('|');
                        if (RootPath == "")
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._virtualDirectoryPath;\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath;\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._virtualDirectoryPath + \"" + RootPath + "\";\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalVirtualDirectoryPath + \"" + RootPath.Replace("/", "\\\\") + "\";\r\n");
                        }
                    }
                    else if (RootPath[0] == ':')
                    {
                        // A leading : selects the application root, so ":data" gives
                        // _applicationPath + "data/".
                        IN.Owner._IsUsedApplicationPath = true;
                        IN.Owner._IsUsedPhysicalApplicationPath = true;
                        RootPath = RootPath.TrimStart(':');
                        if (RootPath == "")
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._applicationPath;\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath;\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._applicationPath + \"" + RootPath + "\";\r\n");
                            OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalApplicationPath + \"" + RootPath.Replace("/", "\\\\") + "\";\r\n");
                        }
                    }
                    else
                    {
                        // Any other literal root is relative to the control's folder, so
                        // offsetPath is placed in front of it for both the URL and the physical
                        // path.
                        IN.Owner._IsUsedDirectoryPath = true;
                        IN.Owner._IsUsedPhysicalDirectoryPath = true;
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._directoryPath + \"" + offsetPath + RootPath + "\";\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + (offsetPath + RootPath).Replace("/", "\\\\") + "\";\r\n");
                    }
                }
                else
                {
                    // The root holds template tokens, so its prefix is known only at run time;
                    // every base path may be needed, and all eight flags are set.
                    IN.Owner._IsUsedSitePath = true;
                    IN.Owner._IsUsedPhysicalSitePath = true;
                    IN.Owner._IsUsedVirtualDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalVirtualDirectoryPath = true;
                    IN.Owner._IsUsedApplicationPath = true;
                    IN.Owner._IsUsedPhysicalApplicationPath = true;
                    IN.Owner._IsUsedDirectoryPath = true;
                    IN.Owner._IsUsedPhysicalDirectoryPath = true;
                    if (offsetPath == "")
                    {
                        // The generated code evaluates the expression, trims it and applies the
                        // literal-case rules at run time: empty gives the directory paths, a
                        // trailing slash is added, and the first character picks the base.
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(RootPath, IN.Parent) + ";\r\n");
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                        OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath == \"\")\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath;\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            else\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/')\r\n");
                        OUT.ExtraText.Append("                {\r\n");
                        OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath += '/';\r\n");
                        OUT.ExtraText.Append("                }\r\n");
                        OUT.ExtraText.Append("                if (this._" + IN.ID + "RootPath[0] == '/' )\r\n");
                        OUT.ExtraText.Append("                {\r\n");
                        OUT.ExtraText.Append("                    this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.TrimStart('/');\r\n");
                        // The physical path is built from the trimmed relative part before
                        // RootPath is overwritten with its base-prefixed form; reversing the two
                        // lines would put the URL base inside the physical path.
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
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = " + IN.Owner.ToStringExpression(RootPath, IN.Parent) + ";\r\n");
                        // The prefix test sees the evaluated root itself; offsetPath is added only
                        // before relative roots, and an empty root gives the control's folder.
                        OUT.ExtraText.Append("            this._" + IN.ID + "RootPath = this._" + IN.ID + "RootPath.Trim();\r\n");
                        // The emptiness test guards the index, which would throw on an empty
                        // string.
                        OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath != \"\" && this._" + IN.ID + "RootPath[this._" + IN.ID + "RootPath.Length - 1] != '/')\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath += '/';\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            if (this._" + IN.ID + "RootPath == \"\")\r\n");
                        OUT.ExtraText.Append("            {\r\n");
                        // An empty evaluated root falls back to the control's folder through
                        // offsetPath.
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath + \"" + offsetPath + "\";\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + \"" + offsetPath.Replace("/", "\\\\") + "\";\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                        OUT.ExtraText.Append("            else if (this._" + IN.ID + "RootPath[0] == '/')\r\n");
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
                        // offsetPath is joined before the physical path is derived, so both roots
                        // include the control's folder.
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = \"" + offsetPath + "\" + this._" + IN.ID + "RootPath;\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "PhysicalRootPath = this._physicalDirectoryPath + this._" + IN.ID + "RootPath.Replace(\"/\", \"\\\\\");\r\n");
                        OUT.ExtraText.Append("                this._" + IN.ID + "RootPath = this._directoryPath + this._" + IN.ID + "RootPath;\r\n");
                        OUT.ExtraText.Append("            }\r\n");
                    }
                }
                // A missing path attribute passes an empty string; otherwise the attribute becomes
                // a C# expression built from the parent element.
                if (string.IsNullOrEmpty(Path))
                {
                    OUT.ExtraText.Append("            string path = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string path = " + IN.Owner.ToStringExpression(Path, IN.Parent) + ";\r\n");
                }
                // Begin returns true only when ReadInfo returns an object, so a null result skips
                // the inner content.
                OUT.ExtraText.Append("            this._" + IN.ID + " = LordaTor.IOUtility.File.ReadInfo(this._" + IN.ID + "PhysicalRootPath, path);\r\n");
                OUT.ExtraText.Append("            return this._" + IN.ID + " != null;\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // Finished makes any later Compile call with the same OUT return at its first
                // check.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }

        /// <summary>
        /// Matches the (CompileContext, TagResult) shape that ContentCompiler invokes for each
        /// placeholder. It compares lowercase text because ExpandTag lowercases the TagName it
        /// passes.
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            // Does nothing when an earlier handler has already claimed this placeholder.
            if (OUT.StopProcessing)
            {
                return;
            }
            if (IN.TagName == "{$rootpath}")
            {
                // Walks up from the element being compiled to the nearest readfile and replaces
                // the placeholder with that element's field. ie.ID already carries the readFile
                // prefix, giving this._readFile2RootPath for ID 2.
                for (InCompileElement ie = IN.Element; ie != null; ie = ie.Parent)
                {
                    if (ie.Name == "readfile")
                    {
                        OUT.Replacement = "this._" + ie.ID + "RootPath";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        break;
                    }
                }
                // With no readfile ancestor the result stays untouched, so the placeholder is
                // emitted as literal text; the return skips the second test.
                return;
            }
            if (IN.TagName == "{$physicalrootpath}")
            {
                for (InCompileElement ie = IN.Element; ie != null; ie = ie.Parent)
                {
                    if (ie.Name == "readfile")
                    {
                        // Same search as above, pointing at the physical root field instead.
                        OUT.Replacement = "this._" + ie.ID + "PhysicalRootPath";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        break;
                    }
                }
            }
        }
    }
}
