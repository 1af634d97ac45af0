namespace LordaTor.IOUtility {
	/// <summary>
	/// 文件信息（<see cref="File.ReadInfo"/> 的结果）
	/// </summary>
	public class FileInfo {
		/// <summary>
		/// 文件名
		/// </summary>
		public string Name;
		/// <summary>
		/// 相对根目录的路径
		/// </summary>
		public string Path;
		/// <summary>
		/// 物理路径
		/// </summary>
		public string PhysicalPath;
		/// <summary>
		/// 扩展名（含“.”）
		/// </summary>
		public string Extension;
		/// <summary>
		/// 创建时间
		/// </summary>
		public LordaTor.DateTime CreationTime;
		/// <summary>
		/// 修改时间
		/// </summary>
		public LordaTor.DateTime LastWriteTime;
		/// <summary>
		/// 访问时间
		/// </summary>
		public LordaTor.DateTime LastAccessTime;
		/// <summary>
		/// 长度（字节）
		/// </summary>
		public long Length;

		/// <summary>
		/// 读取文件内容
		/// </summary>
		public string GetContent() {
			return File.ReadString( PhysicalPath );
		}
	}
}
