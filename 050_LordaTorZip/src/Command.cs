/*
 * Packs files and whole directory trees into a new ZIP archive, and extracts an archive into a
 * folder, using SharpZipLib. A walks the given paths. For each directory it calls AddDirectory,
 * which writes a folder entry and recurses; AddFile streams each file's bytes into the current
 * entry. Entry names are relative: the archive holds only the last path segment of each given path
 * and what lies beneath it. ToLocal is applied to every incoming path first, so
 * backslash-separated paths also work where the separator is '/'.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace LordaTor.Zip
{
    /// <summary>
    /// 压缩命令（仿 7-Zip 的 a、x 命令，ZIP 格式）
    /// </summary>
    public class Command
    {
        /// <summary>
        /// 把文件和目录加入新的压缩文件，压缩文件中的名称为各自的文件名或目录名（目录含全部子项）。
        /// </summary>
        /// <param name="zipPath">压缩文件的物理路径</param>
        /// <param name="physicalPaths">要压缩的文件或目录的物理路径</param>
        /// <param name="isDirectory">对应的路径是否为目录</param>
        public static void A(string zipPath, string[] physicalPaths, bool[] isDirectory)
        {
            // File.Create replaces any existing archive at this path. Disposing the
            // ZipOutputStream finishes the archive and closes the file.
            using (ZipOutputStream zipStream = new ZipOutputStream(System.IO.File.Create(ToLocal(zipPath))))
            {
                // isDirectory is read in step with physicalPaths by index, so when it is not null
                // it must be at least as long. When it is null, every path is added as a file.
                for (int index = 0; index < physicalPaths.Length; index++)
                {
                    // Trimming a trailing separator lets GetFileName return the folder's own name.
                    // For example, "data\img\" on a '/' system becomes "data/img/", then
                    // "data/img", giving the name "img".
                    string path = ToLocal(physicalPaths[index]).TrimEnd(Path.DirectorySeparatorChar);
                    string name = Path.GetFileName(path);
                    if (isDirectory != null && isDirectory[index])
                    {
                        // The trailing "/" marks the entry as a directory, and it becomes the
                        // prefix for everything inside it, e.g. "img/".
                        AddDirectory(zipStream, path, name + "/");
                    }
                    else
                    {
                        AddFile(zipStream, path, name);
                    }
                }
            }
        }

        /// <summary>
        /// 把压缩文件解压到目录（保留目录结构，含空目录，覆盖已有文件）。
        /// </summary>
        /// <param name="zipPath">压缩文件的物理路径</param>
        /// <param name="destFolder">目标目录的物理路径</param>
        public static void X(string zipPath, string destFolder)
        {
            // CreateEmptyDirectories makes the folder entries written by AddDirectory produce
            // folders even when they hold no files.
            new FastZip { CreateEmptyDirectories = true }.ExtractZip(ToLocal(zipPath), ToLocal(destFolder), null);
        }

        private static void AddDirectory(ZipOutputStream zipStream, string path, string name)
        {
            // The folder entry is written before its contents, so an empty directory still appears
            // in the archive.
            zipStream.PutNextEntry(new ZipEntry(name));
            foreach (string file in System.IO.Directory.GetFiles(path))
            {
                AddFile(zipStream, file, name + Path.GetFileName(file));
            }
            foreach (string directory in System.IO.Directory.GetDirectories(path))
            {
                // Names build up with each level: inside "img/", subfolder "sub" becomes
                // "img/sub/", and its file "a.png" becomes "img/sub/a.png".
                AddDirectory(zipStream, directory, name + Path.GetFileName(directory) + "/");
            }
        }

        private static void AddFile(ZipOutputStream zipStream, string path, string name)
        {
            ZipEntry entry = new ZipEntry(name);
            // Storing the file's last write time keeps its timestamp through extraction.
            entry.DateTime = System.IO.File.GetLastWriteTime(path);
            // PutNextEntry must come before the copy, because the bytes written to zipStream go
            // into the most recently opened entry.
            zipStream.PutNextEntry(entry);
            using (FileStream fileStream = System.IO.File.OpenRead(path))
            {
                fileStream.CopyTo(zipStream);
            }
        }

        private static string ToLocal(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
