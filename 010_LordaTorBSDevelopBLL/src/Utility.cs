/*
 * Builds zip archives of a web application folder and writes MSBuild project files into them, plus
 * two helpers: one copies connection settings into a new config file, one splits control markup.
 * ZipDirectory copies the folder as it stands. ZipDirectory1, ZipDirectory2 and ZipDirectory3
 * instead cut the folder into one, one-per-folder, or one-per-source-file C# projects. Each
 * project walker routes files through the ZipFile overloads. Those overloads filter by extension
 * or by library name. The walkers collect the accepted .cs entry paths in an ArrayList, which
 * CreateCsproj then turns into Compile items. Every physical and relative path is built by plain
 * concatenation, so callers must pass folder paths that already end in a backslash.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.EQMLCompiler;

namespace LordaTor.BSDevelop.BLL
{
    using DateTime = System.DateTime;

	public class Utility
	{
        /// <summary>
        /// Creates application.config in the application folder from the connection entries of
        /// develop.config in the development folder. It does this only when application.config is
        /// absent, so an existing file is never overwritten.
        /// </summary>
        public static void GenerateApplicationConfigFile(string physicalBSDevelopPath,string physicalApplicationPath)
        {
            if (!IOUtility.File.Exists(physicalApplicationPath + "application.config"))
            {
                string[] names = null;
                int[] maxPoolSizes = null;
                string[] types = null;
                string[] connectionStrings = null;
                // The four arrays start as null and are filled by the read through ref. They are
                // then handed unchanged to the write, so names, pool sizes, types and connection
                // strings stay matched by index.
                ConnectionPool.ReadConnectionConfigFile(physicalBSDevelopPath + "develop.config", ref names, ref maxPoolSizes, ref types, ref connectionStrings);
                ConnectionPool.WriteConnectionConfigFile(physicalApplicationPath + "application.config", names, maxPoolSizes, types, connectionStrings);
            }
        }

        /// <summary>
        /// 返回内容内的eqml:controlbody标签内实际要执行的字符串.
        /// 想让从eqml:controlattribute标签内读到东西请将eqml:controlattribute标签放在eqml:controlbody外.
        /// 然后自己输出然后自己编写一套默认值的机制.
        /// </summary>
        public static string GetControlData(out string[] attributeIsRequired, out string[] attributeType, out string[] attributeName, out string[] attributeDefaultValue, out string[] attributeTitle, string input)
        {
            // The controlbody tags are removed wherever they occur, so whatever surrounded them
            // becomes part of the text that is split below.
            input = input.Replace("<eqml:controlbody>", "").Replace("</eqml:controlbody>", "");
            // Splitting on the closing attribute tag leaves one piece per attribute plus a final
            // piece holding the body. For example, "<eqml:controlattribute
            // name=\"a\">1</eqml:controlattribute>body" gives two pieces, so each output array
            // gets length 1 and "body" is returned. With no attribute tags there is a single
            // piece, every array is empty and the whole text is returned.
            string[] parametersArray = input.Split(new string[] { "</eqml:controlattribute>" }, StringSplitOptions.None);
            input = parametersArray[parametersArray.Length - 1];
            attributeIsRequired = new string[parametersArray.Length - 1];
            attributeType = new string[parametersArray.Length - 1];
            attributeName = new string[parametersArray.Length - 1];
            attributeDefaultValue = new string[parametersArray.Length - 1];
            attributeTitle = new string[parametersArray.Length - 1];
            for (int ii = 0; ii < parametersArray.Length - 1; ii++)
            {
                // The split removed the closing tag, so it is appended again here so that each
                // piece is a complete element again before it is parsed with the "eqml:" prefix.
                // The element's inner text becomes the default value.
                InCompileElement eqmlElement = new InCompileElement(parametersArray[ii] + "</eqml:controlattribute>", "eqml:");
                attributeIsRequired[ii] = eqmlElement.GetAttribute("isrequired");
                attributeType[ii] = eqmlElement.GetAttribute("type");
                attributeName[ii] = eqmlElement.GetAttribute("name");
                attributeDefaultValue[ii] = eqmlElement.InnerEQML;
                attributeTitle[ii] = eqmlElement.GetAttribute("title");
            }
            return input;
        }
        /// <summary>
        /// Adds a directory tree to the archive, mirroring it under the relative path given.
        /// Subfolders are visited before the folder's own files. Files pass through the
        /// three-argument ZipFile filter.
        /// </summary>
        internal static void ZipDirectory(string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            // The development subfolder at the archive root is never packed. The match is exact,
            // so a folder of that name deeper in the tree is still included.
            if (path == "BSDevelop\\")
            {
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(physicalPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            // A folder with no files and no subfolders gets an entry named by its path, which ends
            // in a backslash. This keeps empty folders in the archive.
            if (fileInfos.Length == 0 && directoryInfos.Length == 0)
            {
                ZipEntry zipEntry = new ZipEntry(path);
                zipOutputStream.PutNextEntry(zipEntry);
            }
            if (directoryInfos.Length > 0)
            {
                for (int ii = 0; ii < directoryInfos.Length; ii++)
                {
                    ZipDirectory(physicalPath + directoryInfos[ii].Name + "\\", path + directoryInfos[ii].Name + "\\", zipOutputStream);
                }
            }
            for (int ii = 0; ii < fileInfos.Length; ii++)
            {
                ZipFile(fileInfos[ii].FullName, path + fileInfos[ii].Name, zipOutputStream);
            }
        }
        /// <summary>
        /// Packs the tree as a single project rooted at dllName. .cs files go under dllName\ and
        /// are recorded in paths. The root bin folder is replaced by its allowed assemblies under
        /// dllName\bin\Release\.
        /// </summary>
        internal static void ZipDirectory1(string dllName,string physicalPath, string path, ZipOutputStream zipOutputStream, ArrayList paths)
        {
            if (path == "BSDevelop\\")
            {
                return;
            }
            // Only the root bin folder matches this exact relative path. Its libraries are copied
            // through ZipBinDirectory with dllName as the project folder instead of being walked
            // like other folders.
            if (path == "bin\\")
            {
                ZipBinDirectory(dllName, dllName, physicalPath, "bin\\Release\\", zipOutputStream);
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(physicalPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            if (directoryInfos.Length > 0)
            {
                for (int ii = 0; ii < directoryInfos.Length; ii++)
                {
                    ZipDirectory1(dllName, physicalPath + directoryInfos[ii].Name + "\\", path + directoryInfos[ii].Name + "\\", zipOutputStream, paths);
                }
            }
            for (int ii = 0; ii < fileInfos.Length; ii++)
            {
                // The five-argument overload keeps only .cs files, so every other file in the tree
                // is left out of this archive.
                ZipFile(dllName, fileInfos[ii].FullName, path + fileInfos[ii].Name, zipOutputStream, paths);
            }
        }
        /// <summary>
        /// Makes one project for each folder that directly holds files. The root bin folder and the
        /// development folder are skipped, as they are not sources.
        /// </summary>
        internal static void ZipDirectory2(string dllName, string physicalApplicationPath, string physicalBSDevelopPath, string physicalBinPath, string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            if (path == "BSDevelop\\" || path == "bin\\")
            {
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(physicalPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            if (directoryInfos.Length > 0)
            {
                for (int ii = 0; ii < directoryInfos.Length; ii++)
                {
                    // The parent path plus the subfolder's name is passed as the relative path
                    // here. Each level's project name is therefore built from the full relative
                    // path.
                    ZipDirectory2(dllName, physicalApplicationPath, physicalBSDevelopPath, physicalBinPath, physicalPath + directoryInfos[ii].Name + "\\", path + directoryInfos[ii].Name + "\\", zipOutputStream);
                }
            }
            // Folders holding only subfolders produce no project of their own.
            if (fileInfos.Length > 0)
            {
                // The project name joins dllName and the relative path with dots, passes the
                // result through Text.ToLetters and trims trailing dots. For example, "App" with
                // "Admin\\Pages\\" gives "App.Admin.Pages." before the helper, and the trailing
                // dot is trimmed afterwards. At the root, the empty path gives "App.", which is
                // trimmed to "App" in the same way.
                string space = Text.ToLetters(dllName + "." + path.Replace("\\", ".")).TrimEnd(new char[] { '.' });
                ArrayList paths = new ArrayList();
                // Each project gets its own copy of the allowed bin assemblies, so each can be
                // built alone.
                ZipBinDirectory(dllName, space, physicalBinPath, "bin\\Release\\", zipOutputStream);
                for (int ii = 0; ii < fileInfos.Length; ii++)
                {
                    // Only the bare file name is passed as the relative path, so the .cs files sit
                    // directly under the project folder. That matches the Compile entries recorded
                    // in paths.
                    ZipFile(space, fileInfos[ii].FullName, fileInfos[ii].Name, zipOutputStream, paths);
                }
                // The project file is written last because it needs the complete paths list filled
                // by the loop above.
                ZipFile(CreateCsproj(physicalBSDevelopPath, physicalBinPath, space, paths), space + "\\" + space + ".csproj", zipOutputStream);
            }
        }
        /// <summary>
        /// Makes one project per .cs file, skipping the same two root folders as ZipDirectory2.
        /// Files with any other extension are ignored.
        /// </summary>
        internal static void ZipDirectory3(string dllName, string physicalBSDevelopPath, string physicalBinPath, string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            if (path == "BSDevelop\\" || path == "bin\\")
            {
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(physicalPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            if (directoryInfos.Length > 0)
            {
                for (int ii = 0; ii < directoryInfos.Length; ii++)
                {
                    ZipDirectory3(dllName, physicalBSDevelopPath, physicalBinPath, physicalPath + directoryInfos[ii].Name + "\\", path + directoryInfos[ii].Name + "\\", zipOutputStream);
                }
            }
            for (int ii = 0; ii < fileInfos.Length; ii++)
            {
                string name = fileInfos[ii].Name;
                if (name.EndsWith(".cs"))
                {
                    string space = Text.ToLetters(dllName + "." + path.Replace("\\", ".")).TrimEnd(new char[] { '.' });
                    // The class part is the file name up to its last dot, passed through
                    // Text.ToLetters. It is added to the folder-based name, so "Admin\\User.cs"
                    // under "App" becomes roughly "App.Admin" plus "." plus "User".
                    string className = Text.ToLetters(name.Substring(0, name.LastIndexOf('.')));
                    ArrayList paths = new ArrayList();
                    // The bin assemblies, the single source file and the project file are all
                    // placed under the same per-file project folder.
                    ZipBinDirectory(dllName, space + "." + className, physicalBinPath, "bin\\Release\\", zipOutputStream);
                    ZipFile(space + "." + className, fileInfos[ii].FullName, fileInfos[ii].Name, zipOutputStream, paths);
                    ZipFile(CreateCsproj(physicalBSDevelopPath, physicalBinPath, space + "." + className, paths), space + "." + className + "\\" + space + "." + className + ".csproj", zipOutputStream);
                }
            }
        }
        /// <summary>
        /// Walks the bin tree and builds relative paths under "bin\\Release\\". Every file is
        /// handed to the dllName/space overload, which copies only accepted assemblies into the
        /// project folder named by space.
        /// </summary>
        internal static void ZipBinDirectory(string dllName, string space, string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(physicalPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            if (directoryInfos.Length > 0)
            {
                for (int ii = 0; ii < directoryInfos.Length; ii++)
                {
                    ZipBinDirectory(dllName, space, physicalPath + directoryInfos[ii].Name + "\\", path + directoryInfos[ii].Name + "\\", zipOutputStream);
                }
            }
            for (int ii = 0; ii < fileInfos.Length; ii++)
            {
                ZipFile(dllName, space, fileInfos[ii].FullName, path + fileInfos[ii].Name, zipOutputStream);
            }
        }
        /// <summary>
        /// Copies one file into the archive under the given relative path, unless the filter
        /// rejects it. This is the filter used for the plain folder copy.
        /// </summary>
        internal static void ZipFile(string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            // The checks use the lower-cased path, so extension and name matching here ignores
            // case. Files ending in .esp, .esc, .cs or .ldb are not packed.
            string lowerPath = path.ToLower();
            if (lowerPath.EndsWith(".esp"))
            {
                return;
            }
            if (lowerPath.EndsWith(".esc"))
            {
                return;
            }
            if (lowerPath.EndsWith(".cs"))
            {
                return;
            }
            if (lowerPath.EndsWith(".ldb"))
            {
                return;
            }
            // These names are compared against the whole relative path. They therefore only match
            // setup.zip at the archive root and the four assemblies directly inside the root bin
            // folder.
            if (lowerPath == "setup.zip" || lowerPath == "bin\\lordator.eqmlcompiler.dll" || lowerPath == "bin\\lordator.bsdevelop.web.dll" || lowerPath == "bin\\lordator.bsdevelop.bll.dll" || lowerPath == "bin\\lordator.bsdevelop.dal.dll")
            {
                return;
            }
            // The file is streamed in 4096-byte chunks until Read returns 0. Each entry is stamped
            // with the current time, not the file's own time.
            byte[] buffer = new byte[4096];
            ZipEntry zipEntry = new ZipEntry(path);
            zipEntry.DateTime = DateTime.Now;
            zipOutputStream.PutNextEntry(zipEntry);
            using (FileStream fileStream = File.OpenRead(physicalPath))
            {
                int readNumber;
                do
                {
                    readNumber = fileStream.Read(buffer, 0, buffer.Length);
                    zipOutputStream.Write(buffer, 0, readNumber);
                }
                while (readNumber > 0);
            }
        }
        /// <summary>
        /// Writes an in-memory byte array as a single entry. The project walkers use it to store
        /// the project file built by CreateCsproj.
        /// </summary>
        internal static void ZipFile(byte[] buffer, string path, ZipOutputStream zipOutputStream)
        {
            ZipEntry zipEntry = new ZipEntry(path);
            zipEntry.DateTime = DateTime.Now;
            zipOutputStream.PutNextEntry(zipEntry);
            zipOutputStream.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Copies a file only when its relative path ends in ".cs". The extension check is
        /// case-sensitive. The file is stored under the space folder, and its relative path is
        /// recorded for the project's Compile items.
        /// </summary>
        internal static void ZipFile(string space, string physicalPath, string path, ZipOutputStream zipOutputStream, ArrayList paths)
        {
            if (path.EndsWith(".cs"))
            {
                // Forward slashes are turned into backslashes so the recorded path matches the
                // backslash form used for the archive entry.
                paths.Add(path.Replace("/", "\\"));
                byte[] buffer = new byte[4096];
                ZipEntry zipEntry = new ZipEntry(space + "\\" + path);
                zipEntry.DateTime = DateTime.Now;
                zipOutputStream.PutNextEntry(zipEntry);
                using (FileStream fileStream = File.OpenRead(physicalPath))
                {
                    int readNumber;
                    do
                    {
                        readNumber = fileStream.Read(buffer, 0, buffer.Length);
                        zipOutputStream.Write(buffer, 0, readNumber);
                    }
                    while (readNumber > 0);
                }
            }
        }
        /// <summary>
        /// Copies only files whose path ends in ".dll", checked case-sensitively, into the project
        /// folder named by space. The rules below decide which libraries are kept.
        /// </summary>
        internal static void ZipFile(string dllName, string space, string physicalPath, string path, ZipOutputStream zipOutputStream)
        {
            if (path.EndsWith(".dll"))
            {
                string lowerPath = path.ToLower();
                // These assemblies are always left out of the project folder.
                if (lowerPath == "bin\\release\\lordator.eqmlcompiler.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.web.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.bll.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.dal.dll")
                {
                    return;
                }
                // A library is kept if it is one of the listed shared libraries, or if its path
                // does not start with "bin\\release\\" plus dllName in lower case. With dllName
                // "App", "app.bll.dll" is dropped, while "lordator.dll" and "other.dll" are kept.
                // Assemblies in bin subfolders fail the exact list checks, so they are kept only
                // when they pass the prefix test.
                if (!(lowerPath == "bin\\release\\lordator.dll" || lowerPath == "bin\\release\\lordator.dbutility.dll" || lowerPath == "bin\\release\\mysql.data.dll" || lowerPath == "bin\\release\\lordator.ioutility.dll" || lowerPath == "bin\\release\\lordator.netutility.dll" || lowerPath == "bin\\release\\lordator.webutility.dll" || lowerPath == "bin\\release\\lordator.easydemo.bll.dll" || lowerPath == "bin\\release\\lordator.easydemo.dal.dll" || !lowerPath.StartsWith("bin\\release\\" + dllName.ToLower())))
                {
                    return;
                }
                byte[] buffer = new byte[4096];
                // The entry sits under the project folder, so a kept library lands at
                // space\bin\Release\name.dll. That is the location the HintPath in CreateCsproj
                // points to.
                ZipEntry zipEntry = new ZipEntry(space + "\\" + path);
                zipEntry.DateTime = DateTime.Now;
                zipOutputStream.PutNextEntry(zipEntry);
                using (FileStream fileStream = File.OpenRead(physicalPath))
                {
                    int readNumber;
                    do
                    {
                        readNumber = fileStream.Read(buffer, 0, buffer.Length);
                        zipOutputStream.Write(buffer, 0, readNumber);
                    }
                    while (readNumber > 0);
                }
            }
        }
        /// <summary>
        /// Returns the UTF-8 bytes of an MSBuild project file that builds a library named
        /// assemblyName. It references the standard framework assemblies, the allowed libraries
        /// found in physicalBinPath, and each path collected in paths as a Compile item.
        /// </summary>
        internal static byte[] CreateCsproj(string physicalBSDevelopPath, string physicalBinPath, string assemblyName, ArrayList paths)
        {
            XmlDocument xmlDocument = IOUtility.ConfigFile.Read(physicalBSDevelopPath + "develop.config");
            // The prefix used to exclude the project's own assemblies is read from the first
            // dllname element's value attribute in develop.config. It is not taken from any
            // parameter.
            string dllName = xmlDocument.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            stringBuilder.Append("<Project ToolsVersion=\"3.5\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n");
            stringBuilder.Append("  <PropertyGroup>\r\n");
            stringBuilder.Append("    <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\r\n");
            stringBuilder.Append("    <Platform Condition=\" '$(Platform)' == '' \">AnyCPU</Platform>\r\n");
            stringBuilder.Append("    <ProductVersion>9.0.21022</ProductVersion>\r\n");
            stringBuilder.Append("    <SchemaVersion>2.0</SchemaVersion>\r\n");
            // The project GUID is a fixed constant, so every generated project file carries the
            // same one.
            stringBuilder.Append("    <ProjectGuid>{5B8DFAFA-E8BC-4F23-9D3F-945F4B6AD02B}</ProjectGuid>\r\n");
            stringBuilder.Append("    <OutputType>Library</OutputType>\r\n");
            stringBuilder.Append("    <AppDesignerFolder>Properties</AppDesignerFolder>\r\n");
            stringBuilder.Append("    <RootNamespace>" + assemblyName + "</RootNamespace>\r\n");
            stringBuilder.Append("    <AssemblyName>" + assemblyName + "</AssemblyName>\r\n");
            stringBuilder.Append("    <TargetFrameworkVersion>v2.0</TargetFrameworkVersion>\r\n");
            stringBuilder.Append("    <FileAlignment>512</FileAlignment>\r\n");
            stringBuilder.Append("  </PropertyGroup>\r\n");
            stringBuilder.Append("  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">\r\n");
            stringBuilder.Append("    <DebugSymbols>true</DebugSymbols>\r\n");
            stringBuilder.Append("    <DebugType>full</DebugType>\r\n");
            stringBuilder.Append("    <Optimize>false</Optimize>\r\n");
            stringBuilder.Append("    <OutputPath>bin\\Debug\\</OutputPath>\r\n");
            stringBuilder.Append("    <DefineConstants>DEBUG;TRACE</DefineConstants>\r\n");
            stringBuilder.Append("    <ErrorReport>prompt</ErrorReport>\r\n");
            stringBuilder.Append("    <WarningLevel>4</WarningLevel>\r\n");
            stringBuilder.Append("  </PropertyGroup>\r\n");
            stringBuilder.Append("  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">\r\n");
            stringBuilder.Append("    <DebugType>pdbonly</DebugType>\r\n");
            stringBuilder.Append("    <Optimize>true</Optimize>\r\n");
            stringBuilder.Append("    <OutputPath>bin\\Release\\</OutputPath>\r\n");
            stringBuilder.Append("    <DefineConstants>TRACE</DefineConstants>\r\n");
            stringBuilder.Append("    <ErrorReport>prompt</ErrorReport>\r\n");
            stringBuilder.Append("    <WarningLevel>4</WarningLevel>\r\n");
            stringBuilder.Append("  </PropertyGroup>\r\n");
            stringBuilder.Append("  <ItemGroup>\r\n");
            stringBuilder.Append("    <Reference Include=\"System\" />\r\n");
            stringBuilder.Append("    <Reference Include=\"System.Data\" />\r\n");
            stringBuilder.Append("    <Reference Include=\"System.Drawing\" />\r\n");
            stringBuilder.Append("    <Reference Include=\"System.Web\" />\r\n");
            stringBuilder.Append("    <Reference Include=\"System.Xml\" />\r\n");
            // Only the top level of the bin folder is listed here. Assemblies in subfolders get no
            // Reference entry, even though ZipBinDirectory may copy them.
            FileInfo[] fileInfos = new DirectoryInfo(physicalBinPath).GetFiles();
            if (fileInfos.Length > 0)
            {
                string dllPath = "bin\\release\\" + dllName.ToLower();
                for (int ii = 0; ii < fileInfos.Length; ii++)
                {
                    if (fileInfos[ii].Name.EndsWith(".dll"))
                    {
                        string lowerPath = "bin\\release\\" + fileInfos[ii].Name.ToLower();
                        if (!(lowerPath == "bin\\release\\lordator.eqmlcompiler.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.web.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.bll.dll" || lowerPath == "bin\\release\\lordator.bsdevelop.dal.dll"))
                        {
                            // This applies the same exclusion and keep rules as the dllName/space
                            // ZipFile overload. Each referenced library therefore matches one that
                            // was copied into the project's bin\Release folder.
                            if (lowerPath == "bin\\release\\lordator.dll" || lowerPath == "bin\\release\\lordator.dbutility.dll" || lowerPath == "bin\\release\\mysql.data.dll" || lowerPath == "bin\\release\\lordator.ioutility.dll" || lowerPath == "bin\\release\\lordator.netutility.dll" || lowerPath == "bin\\release\\lordator.webutility.dll" || lowerPath == "bin\\release\\lordator.easydemo.bll.dll" || lowerPath == "bin\\release\\lordator.easydemo.dal.dll" || !lowerPath.StartsWith(dllPath))
                            {
                                stringBuilder.Append("    <Reference Include=\"" + fileInfos[ii].Name.Substring(0, fileInfos[ii].Name.LastIndexOf('.')) + ", Version=0.0.0.0, Culture=neutral, processorArchitecture=MSIL\">\r\n");
                                stringBuilder.Append("      <SpecificVersion>False</SpecificVersion>\r\n");
                                stringBuilder.Append("      <HintPath>bin\\Release\\" + fileInfos[ii].Name + "</HintPath>\r\n");
                                stringBuilder.Append("    </Reference>\r\n");
                            }
                        }
                    }
                }
            }
            stringBuilder.Append("  </ItemGroup>\r\n");
            stringBuilder.Append("  <ItemGroup>\r\n");
            // Each collected path becomes one Compile item, in collection order. An empty list
            // leaves the item group empty.
            for (int ii = 0; ii < paths.Count; ii++)
            {
                stringBuilder.Append("    <Compile Include=\"" + paths[ii].ToString() + "\" />\r\n");
            }
            stringBuilder.Append("  </ItemGroup>\r\n");
            stringBuilder.Append("  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\r\n");
            // This block is written inside an XML comment, so the BeforeBuild and AfterBuild
            // targets have no effect on the build.
            stringBuilder.Append("  <!-- To modify your build process, add your task inside one of the targets below and uncomment it. \r\n");
            stringBuilder.Append("       Other similar extension points exist, see Microsoft.Common.targets.\r\n");
            stringBuilder.Append("  <Target Name=\"BeforeBuild\">\r\n");
            stringBuilder.Append("  </Target>\r\n");
            stringBuilder.Append("  <Target Name=\"AfterBuild\">\r\n");
            stringBuilder.Append("  </Target>\r\n");
            stringBuilder.Append("  -->\r\n");
            stringBuilder.Append("</Project>\r\n");
            // The XML header declares utf-8, so the text is encoded as UTF-8.
            return Encoding.UTF8.GetBytes(stringBuilder.ToString());
        }
	}
}
