/*
 * Thin wrappers over `System.IO.File` for existence checks, deletes, moves, copies, and reads and
 * writes of text or bytes. `ReadInfo` turns a path relative to a root into an
 * `IOUtility.FileInfo`, and that object reads its content back through `ReadString`.
 */
using System;
using System.IO;
using System.Text;

namespace LordaTor.IOUtility {
	/// <summary>
	/// 文件管理
	/// </summary>
	public class File {
		/// <summary>
		/// 判断文件是否存在
		/// </summary>
		public static bool Exists( string path ) {
			return System.IO.File.Exists( path );
		}

		/// <summary>
		/// 删除文件（不存在时不做任何事）
		/// </summary>
		public static void Delete( string path ) {
			if( System.IO.File.Exists( path ) ) {
				System.IO.File.Delete( path );
			}
		}

		/// <summary>
		/// 移动文件，overwrite 为 true 时覆盖已有的目标文件
		/// </summary>
		public static void Move( string sourcePath, string destPath, bool overwrite ) {
			// `System.IO.File.Move` throws when the destination exists, so with overwrite on, the
			// old target is deleted first.
			if( overwrite && System.IO.File.Exists( destPath ) ) {
				System.IO.File.Delete( destPath );
			}
			System.IO.File.Move( sourcePath, destPath );
		}

		/// <summary>
		/// 复制文件
		/// </summary>
		public static void Copy( string sourcePath, string destPath, bool overwrite ) {
			System.IO.File.Copy( sourcePath, destPath, overwrite );
		}

		/// <summary>
		/// 读取文本文件（UTF-8，有 BOM 时按 BOM）
		/// </summary>
		public static string ReadString( string path ) {
			// The UTF-8 default is used only when the file has no byte order mark. A BOM for
			// another encoding takes precedence.
			return System.IO.File.ReadAllText( path, Encoding.UTF8 );
		}

		/// <summary>
		/// 读取二进制文件
		/// </summary>
		public static byte[] ReadBytes( string path ) {
			return System.IO.File.ReadAllBytes( path );
		}

		/// <summary>
		/// 把流写入文件，append 为 true 时追加
		/// </summary>
		public static void Write( string path, bool append, Stream stream ) {
			using( FileStream fileStream = new FileStream( path, append ? FileMode.Append : FileMode.Create ) ) {
				// A seekable stream is rewound, so its whole content is written whatever position
				// the caller left it at. A non-seekable stream is copied from its current
				// position.
				if( stream.CanSeek ) {
					stream.Position = 0;
				}
				stream.CopyTo( fileStream );
			}
		}

		/// <summary>
		/// 把文本写入文件（UTF-8），append 为 true 时追加
		/// </summary>
		public static void WriteString( string path, bool append, string value ) {
			// `UTF8Encoding(false)` writes no byte order mark, even when the file is created.
			using( StreamWriter writer = new StreamWriter( path, append, new UTF8Encoding( false ) ) ) {
				writer.Write( value );
			}
		}

		/// <summary>
		/// 读取文件信息，路径含“..”或文件不存在时返回 null
		/// </summary>
		/// <param name="physicalRootPath">根目录物理路径</param>
		/// <param name="path">相对根目录的路径，如 a/b.txt</param>
		public static FileInfo ReadInfo( string physicalRootPath, string path ) {
			// Any segment that is exactly "..", split on either slash, gives null. For example,
			// "a/../b.txt" and "..\\x" both return null.
			if( path == null || Array.IndexOf( path.Split( '/', '\\' ), ".." ) >= 0 ) {
				return null;
			}
			// The root is concatenated without a separator, so `physicalRootPath` must end with
			// one.
			System.IO.FileInfo info = new System.IO.FileInfo( physicalRootPath + path.Replace( '/', '\\' ) );
			if( ! info.Exists ) {
				return null;
			}
			FileInfo result = new FileInfo();
			result.Name = info.Name;
			// The stored relative path always uses forward slashes, whichever separator the caller
			// passed.
			result.Path = path.Replace( '\\', '/' );
			result.PhysicalPath = info.FullName;
			result.Extension = info.Extension;
			result.CreationTime = new LordaTor.DateTime( info.CreationTime );
			result.LastWriteTime = new LordaTor.DateTime( info.LastWriteTime );
			result.LastAccessTime = new LordaTor.DateTime( info.LastAccessTime );
			result.Length = info.Length;
			return result;
		}
	}
}
