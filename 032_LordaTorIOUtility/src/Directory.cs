using System;
using System.Data;
using System.IO;

namespace LordaTor.IOUtility {
	/// <summary>
	/// 目录管理
	/// </summary>
	public class Directory {
		/// <summary>
		/// 信息
		/// </summary>
		private static DataTable	_info;

		/// <summary>
		/// 构造函数
		/// </summary>
		static Directory() {
			// The shared table is only a column template. Every search clones it, which copies the
			// schema without rows, so concurrent searches never write to this instance.
			_info = new DataTable("datatable");

			_info.Columns.Add("CreationTime");
			_info.Columns.Add("Extension");
			_info.Columns.Add("IsFile");
			_info.Columns.Add("LastAccessTime");
			_info.Columns.Add("LastWriteTime");
			_info.Columns.Add("Length");
			_info.Columns.Add("Name");
			_info.Columns.Add("Path");
			_info.Columns.Add("PhysicalPath");

			// Columns without an explicit type stay strings. Directory rows leave Extension and
			// Length as DBNull because those columns have no meaning for folders.
			_info.Columns["CreationTime"].DataType		= Type.GetType("System.DateTime");
			_info.Columns["IsFile"].DataType			= Type.GetType("System.Boolean");
			_info.Columns["LastWriteTime"].DataType		= Type.GetType("System.DateTime");
			_info.Columns["LastAccessTime"].DataType	= Type.GetType("System.DateTime");
			// Length is Int64 like FileInfo.Length, so a file above 2 GB keeps its size.
			_info.Columns["Length"].DataType			= Type.GetType("System.Int64");
		}


		/// <summary>
		/// Creates every missing folder along the path. A folder that already exists is left as it
		/// is.
		/// </summary>
		public static void Create( string physicalPath ) {
			System.IO.Directory.CreateDirectory(physicalPath);
		}


		/// <summary>
		/// Recursive delete: everything under the folder goes with it.
		/// </summary>
		public static void Delete( string physicalPath ) {
			System.IO.Directory.Delete(physicalPath, true);
		}


		/// <summary>
		/// Both paths are joined to child names by plain concatenation, so physicalDestPath must
		/// end with a backslash. The recursive call below keeps that rule by appending "\\".
		/// Existing destination files are replaced only when overwrite is true; otherwise they are
		/// left untouched.
		/// </summary>
		public static void Copy( string physicalSourcePath, string physicalDestPath, bool overwrite ) {
			// 获取源文件目录下全部的文件
			string[]	sourceFiles = System.IO.Directory.GetFiles(physicalSourcePath);
			// 获取源文件目录下全部目录
			string[]	sourceDirectorys = System.IO.Directory.GetDirectories(physicalSourcePath);
			// 如果目标目录不存在就创建
			if( ! System.IO.Directory.Exists(physicalDestPath) ) {
				// The source listing is taken before this point, so a destination created inside
				// the source tree does not show up in the file and folder lists for this level.
				System.IO.Directory.CreateDirectory(physicalDestPath);
			} else {
				// 如果源目录和目标目录是相同的直接返回
				if( physicalSourcePath.ToLower() == physicalDestPath.ToLower() ) {
					// The paths are compared case-insensitively as whole strings, so "C:\A\" and
					// "c:\a\" count as the same folder. "C:\A" and "C:\A\" do not. This check only
					// runs when the destination already exists.
					return;
				}
			}
			// 复制文件
			if( sourceFiles.Length > 0 ) {
				string destFile = null;
				for( int i = 0; i < sourceFiles.Length; i ++ ) {
					// The file name is the text after the last backslash or slash. For example,
					// "D:\src\a.txt" with destination "E:\dst\" gives "E:\dst\a.txt".
					destFile = physicalDestPath + sourceFiles[i].Substring( sourceFiles[i].LastIndexOfAny(new char[] { '\\', '/' }) + 1 );
					if( System.IO.File.Exists(destFile) ) {
						// 如果已经存在是否覆盖
						if( overwrite ) {
							System.IO.File.Copy(sourceFiles[i], destFile, true);
						}
					} else {
						System.IO.File.Copy(sourceFiles[i], destFile, true);
					}
				}
			}
			// 复制目录
			if( sourceDirectorys.Length > 0 ) {
				for( int i = 0; i < sourceDirectorys.Length; i ++ ) {
					// Depth-first: each subfolder is fully copied before the next one starts. The
					// trailing "\\" keeps the destination-path rule for the next level.
					Directory.Copy(
						sourceDirectorys[i],
						physicalDestPath + sourceDirectorys[i].Substring( sourceDirectorys[i].LastIndexOfAny(new char[] { '\\', '/' }) + 1 ) + "\\",
						overwrite
					);
				}
			}
		}




		/// <summary>
		/// When the destination is missing, the whole tree is moved in one call, and overwrite has
		/// no effect. Otherwise the source is merged file by file into the existing destination.
		/// Source files that are not moved because overwrite is false stay where they are, and the
		/// source folders themselves are not removed.
		/// </summary>
		public static void Move( string physicalSourcePath, string physicalDestPath, bool overwrite ) {
			// 如果目标目录不存在就直接移动
			if( ! System.IO.Directory.Exists(physicalDestPath) ) {
				// A single move of the whole directory, with no merging. The same-path check below
				// is not reached in this case.
				System.IO.Directory.Move(physicalSourcePath, physicalDestPath);
				return;
			}
			// 如果源目录和目标目录相同不进行任何操作 
			if( physicalSourcePath.ToLower() == physicalDestPath.ToLower() ) {
				return;
			}
			// 获取源目录下的全部文件
			string[]	sourceFiles		= System.IO.Directory.GetFiles(physicalSourcePath);
			if( sourceFiles.Length > 0 ) {
				string	destFile = null;
				for( int i = 0; i < sourceFiles.Length; i ++ ) {
					// As in Copy, physicalDestPath must end with a backslash for this
					// concatenation to produce a path inside it.
					destFile	= physicalDestPath + sourceFiles[i].Substring(
						sourceFiles[i].LastIndexOf( "\\" ) + 1
					);
					// 如果目标文件已经存在就判断能否覆盖
					if( System.IO.File.Exists(destFile) ) {
						// 可以覆盖就先删除已经存在的目标文件，再移动文件
						if( overwrite ) {
							// File.Move fails when the target exists, so the existing file has to
							// be deleted first. If the move then fails, the old target is already
							// gone.
							System.IO.File.Delete(destFile);
							System.IO.File.Move( sourceFiles[i], destFile);
						}
					} else {
						System.IO.File.Move( sourceFiles[i], destFile);
					}
				}
			}
			// 获取源目录下的全部子目录
			string[]	sourceDirctorys = System.IO.Directory.GetDirectories(physicalSourcePath);
			if( sourceDirctorys.Length > 0 ) {
				for( int i = 0; i < sourceDirctorys.Length; i ++ ) {
					// Each subfolder goes through the same rule. It moves whole if it is missing
					// at the destination, and is merged if it already exists there.
					Directory.Move(
						sourceDirctorys[i],
						physicalDestPath + sourceDirctorys[i].Substring( sourceDirctorys[i].LastIndexOf("\\") + 1 ) + "\\",
						overwrite
					);
				}
			}
		}


		public static bool Exists( string physicalPath ) {
			return System.IO.Directory.Exists(physicalPath);
		}


		/// <summary>
		/// Returns a total in bytes of file lengths only. Folder entries add nothing, and with
		/// isIncludeChild false only the top level is counted. For example, files of 100 and 250
		/// bytes plus a subfolder holding 50 give 350, or 400 with children.
		/// </summary>
		public static long GetSize( string physicalPath, bool isIncludeChild ) {
			long						result = 0;
			System.IO.DirectoryInfo		directoryInfo	= new DirectoryInfo(physicalPath);
			System.IO.FileInfo[]		files			= directoryInfo.GetFiles();
			if( files.Length > 0 ) {
				for( int i = 0; i < files.Length; i ++ ) {
					result += files[i].Length;
				}
			}
			if( isIncludeChild ) {
				System.IO.DirectoryInfo[]	directories		= directoryInfo.GetDirectories();
				if( directories.Length > 0 ) {
					for( int i = 0; i < directories.Length; i ++ ) {
						result += Directory.GetSize( directories[i].FullName, isIncludeChild);
					}
				}
			}
			return result;
		}



		private static DataTable ReadTopNoOrder( string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, int top ) {
			// Returns null rather than an empty table when nothing matches, so callers must check
			// for null.
			DataTable	data	= _info.Clone();
			ReadTopNoOrder2( data, physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, top);
			if( data.Rows.Count > 0 ) {
				return data;
			}
			data.Dispose();
			return null;
		}


		/// <summary>
		/// Depth-first walk that adds matches in the order they are found: this folder's subfolders
		/// first, then its files, then each subfolder's contents. A top of zero or less means no
		/// limit, because the row count never equals it after an add. Once top rows are held, every
		/// level returns without reading further.
		/// </summary>
		private static void ReadTopNoOrder2( DataTable data, string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, int top ) {
			// A recursive call can start with the table already full, so this stops it before any
			// directory listing is done.
			if( data.Rows.Count == top && top > 0 ) {
				return;
			}
			DirectoryInfo	directoryInfo	= new DirectoryInfo(physicalPath);
			// 获取文件放入数据表
			System.IO.FileInfo[]		files			= directoryInfo.GetFiles();
			// 获取目录放入数据表
			DirectoryInfo[]	directories		= directoryInfo.GetDirectories();
			// 数据行
			DataRow dataRow;


			// 如果要获取目录就添加目录
			if( isGetDirectoryInfo ) {
				for( int i = 0; i < directories.Length; i ++ ) {
					// 判断目录时间范围
					if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
						DateTime	directoryCreationTime = new DateTime(directories[i].CreationTime);
						if( 
							(minCreationTime != (DateTime)null && directoryCreationTime < minCreationTime) ||
							(maxCreationTime != (DateTime)null && directoryCreationTime > maxCreationTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
						DateTime	directoryLastWriteTime = new DateTime(directories[i].LastWriteTime);
						if( 
							(minLastWriteTime != (DateTime)null && directoryLastWriteTime < minLastWriteTime) ||
							(maxLastWriteTime != (DateTime)null && directoryLastWriteTime > maxLastWriteTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
						DateTime	directoryLastAccessTime = new DateTime(directories[i].LastAccessTime);
						if( 
							(minLastAccessTime != (DateTime)null && directoryLastAccessTime < minLastAccessTime) ||
							(maxLastAccessTime != (DateTime)null && directoryLastAccessTime > maxLastAccessTime)
						) {
							continue;
						}
					}
					// 判断名称包含
					if( name == null || Text.Contains( directories[i].Name.ToLower(), name) ) {
						dataRow = data.NewRow();
						dataRow["CreationTime"]		= directories[i].CreationTime;
						dataRow["Extension"]		= DBNull.Value;
						dataRow["IsFile"]			= false;
						dataRow["LastAccessTime"]	= directories[i].LastAccessTime;
						dataRow["LastWriteTime"]	= directories[i].LastWriteTime;
						dataRow["Length"]			= DBNull.Value;
						dataRow["Name"]				= directories[i].Name;
						dataRow["Path"]				= path + directories[i].Name + "/";
						dataRow["PhysicalPath"]		= directories[i].FullName + "\\";
						data.Rows.Add( dataRow);
						// Returning here also skips files and deeper folders, because the limit
						// has been reached.
						if( data.Rows.Count == top ) {
							return;
						}
					}
				}
			}


			// 如果获取文件
			if( isGetFileInfo ) {
				for( int i = 0; i < files.Length; i ++ ) {
					// 判断文件大小
					if( files[i].Length >= minLength ) {
						// 判断文件大小
						if( maxLength <= 0 || files[i].Length <= maxLength ) {
							// 判断文件时间范围
							if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
								DateTime	fileCreationTime = new DateTime(files[i].CreationTime);
								if( 
									(minCreationTime != (DateTime)null && fileCreationTime < minCreationTime) ||
									(maxCreationTime != (DateTime)null && fileCreationTime > maxCreationTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
								DateTime	fileLastWriteTime = new DateTime(files[i].LastWriteTime);
								if( 
									(minLastWriteTime != (DateTime)null && fileLastWriteTime < minLastWriteTime) ||
									(maxLastWriteTime != (DateTime)null && fileLastWriteTime > maxLastWriteTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
								DateTime	fileLastAccessTime = new DateTime(files[i].LastAccessTime);
								if( 
									(minLastAccessTime != (DateTime)null && fileLastAccessTime < minLastAccessTime) ||
									(maxLastAccessTime != (DateTime)null && fileLastAccessTime > maxLastAccessTime)
								) {
									continue;
								}
							}
							// 判断名称包含
							if(
								name == null || Text.Contains( files[i].Name.ToLower(), name)
							) {
								// 判断扩展名包含
								if( extension == null || Text.Contains( extension, "," + files[i].Extension.ToLower() + "," ) ) {
									// 判断文本包含
									if( content != null ) {
										// The whole file is read only after every cheaper filter
										// has passed, because this is the costly step. The
										// lowercase copy pairs with the content text lowercased in
										// ReadTop.
										string	f = File.ReadString( files[i].FullName ).ToLower();
										if( ! Text.Contains( f, content) ) {
											continue;
										}
									}
									dataRow = data.NewRow();
									dataRow["CreationTime"]		= files[i].CreationTime;
									dataRow["Extension"]		= files[i].Extension.ToLower();
									dataRow["IsFile"]			= true;
									dataRow["LastAccessTime"]	= files[i].LastAccessTime;
									dataRow["LastWriteTime"]	= files[i].LastWriteTime;
									dataRow["Length"]			= files[i].Length;
									dataRow["Name"]				= files[i].Name;
									dataRow["Path"]				= path + files[i].Name;
									dataRow["PhysicalPath"]		= files[i].FullName;
									data.Rows.Add( dataRow);
									if( data.Rows.Count == top ) {
										return;
									}
								}
							}
						}
					}
				}
			}


			// 如果要获取子目录
			if( isReadChild ) {
				// The folder is listed again here because the earlier listing is only used for
				// folder rows.
				DirectoryInfo[]	childDirectories = new DirectoryInfo( physicalPath ).GetDirectories();
				if( childDirectories.Length > 0 ) {
					for( int i = 0; i < childDirectories.Length; i ++ ) {
						// This check is repeated before each subfolder because the previous
						// recursive call may have filled the table.
						if( data.Rows.Count == top && top != 0 ) {
							return;
						}
						ReadTopNoOrder2(
							data,
							physicalPath + childDirectories[i].Name + "\\", 
							path + childDirectories[i].Name + "/",
							isReadChild, isGetDirectoryInfo, isGetFileInfo,
							name, content, extension,
							minCreationTime, maxCreationTime,
							minLastWriteTime, maxLastWriteTime,
							minLastAccessTime, maxLastAccessTime,
							minLength, maxLength,
							top
						);
					}
				}
			}
		}


		/// <summary>
		/// Sorting needs every match, so the whole tree is collected with no limit and only then
		/// cut to top by the order expression. Cost does not shrink with a small top. Returns null
		/// when nothing matches.
		/// </summary>
		private static DataTable ReadTopOrder( string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, string order, int top ) {
			DataTable	data	= _info.Clone();
			ReadTopOrder2( data, physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength);
			if( data.Rows.Count > 0 ) {
				DataTable	result = DataTableTool.SelectTop( data, null, order, top);
				data.Dispose();
				return result;
			}
			data.Dispose();
			return null;
		}


		/// <summary>
		/// Same filters and walk order as ReadTopNoOrder2, but every match is kept because sorting
		/// happens afterwards.
		/// </summary>
		private static void ReadTopOrder2( DataTable data, string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength ) {
			DirectoryInfo	directoryInfo	= new DirectoryInfo(physicalPath);
			// 获取文件放入数据表
			System.IO.FileInfo[]		files			= directoryInfo.GetFiles();
			// 获取目录放入数据表
			DirectoryInfo[]	directories		= directoryInfo.GetDirectories();
			// 数据行
			DataRow dataRow;


			// 如果要获取目录就添加目录
			if( isGetDirectoryInfo ) {
				for( int i = 0; i < directories.Length; i ++ ) {
					// 判断目录时间范围
					if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
						DateTime	directoryCreationTime = new DateTime(directories[i].CreationTime);
						if( 
							(minCreationTime != (DateTime)null && directoryCreationTime < minCreationTime) ||
							(maxCreationTime != (DateTime)null && directoryCreationTime > maxCreationTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
						DateTime	directoryLastWriteTime = new DateTime(directories[i].LastWriteTime);
						if( 
							(minLastWriteTime != (DateTime)null && directoryLastWriteTime < minLastWriteTime) ||
							(maxLastWriteTime != (DateTime)null && directoryLastWriteTime > maxLastWriteTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
						DateTime	directoryLastAccessTime = new DateTime(directories[i].LastAccessTime);
						if( 
							(minLastAccessTime != (DateTime)null && directoryLastAccessTime < minLastAccessTime) ||
							(maxLastAccessTime != (DateTime)null && directoryLastAccessTime > maxLastAccessTime)
						) {
							continue;
						}
					}
					// 判断名称包含
					if( name == null || Text.Contains( directories[i].Name.ToLower(), name) ) {
						dataRow = data.NewRow();
						dataRow["CreationTime"]		= directories[i].CreationTime;
						dataRow["Extension"]		= DBNull.Value;
						dataRow["IsFile"]			= false;
						dataRow["LastAccessTime"]	= directories[i].LastAccessTime;
						dataRow["LastWriteTime"]	= directories[i].LastWriteTime;
						dataRow["Length"]			= DBNull.Value;
						dataRow["Name"]				= directories[i].Name;
						dataRow["Path"]				= path + directories[i].Name + "/";
						dataRow["PhysicalPath"]		= directories[i].FullName + "\\";
						data.Rows.Add( dataRow);
					}
				}
			}


			// 如果获取文件
			if( isGetFileInfo ) {
				for( int i = 0; i < files.Length; i ++ ) {
					// 判断文件大小
					if( files[i].Length >= minLength ) {
						// 判断文件大小
						if( maxLength <= 0 || files[i].Length <= maxLength ) {
							// 判断文件时间范围
							if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
								DateTime	fileCreationTime = new DateTime(files[i].CreationTime);
								if( 
									(minCreationTime != (DateTime)null && fileCreationTime < minCreationTime) ||
									(maxCreationTime != (DateTime)null && fileCreationTime > maxCreationTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
								DateTime	fileLastWriteTime = new DateTime(files[i].LastWriteTime);
								if( 
									(minLastWriteTime != (DateTime)null && fileLastWriteTime < minLastWriteTime) ||
									(maxLastWriteTime != (DateTime)null && fileLastWriteTime > maxLastWriteTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
								DateTime	fileLastAccessTime = new DateTime(files[i].LastAccessTime);
								if( 
									(minLastAccessTime != (DateTime)null && fileLastAccessTime < minLastAccessTime) ||
									(maxLastAccessTime != (DateTime)null && fileLastAccessTime > maxLastAccessTime)
								) {
									continue;
								}
							}
							// 判断名称包含
							if(
								name == null || Text.Contains( files[i].Name.ToLower(), name)
							) {
								// 判断扩展名包含
								if( extension == null || Text.Contains( extension, "," + files[i].Extension.ToLower() + "," ) ) {
									// 判断文本包含
									if( content != null ) {
										string	f = File.ReadString( files[i].FullName ).ToLower();
										if( ! Text.Contains( f, content) ) {
											continue;
										}
									}
									dataRow = data.NewRow();
									dataRow["CreationTime"]		= files[i].CreationTime;
									dataRow["Extension"]		= files[i].Extension.ToLower();
									dataRow["IsFile"]			= true;
									dataRow["LastAccessTime"]	= files[i].LastAccessTime;
									dataRow["LastWriteTime"]	= files[i].LastWriteTime;
									dataRow["Length"]			= files[i].Length;
									dataRow["Name"]				= files[i].Name;
									dataRow["Path"]				= path + files[i].Name;
									dataRow["PhysicalPath"]		= files[i].FullName;
									data.Rows.Add( dataRow);
								}
							}
						}
					}
				}
			}


			// 如果要获取子目录
			if( isReadChild ) {
				DirectoryInfo[]	childDirectories = new DirectoryInfo( physicalPath ).GetDirectories();
				if( childDirectories.Length > 0 ) {
					for( int i = 0; i < childDirectories.Length; i ++ ) {
						ReadTopOrder2(
							data,
							physicalPath + childDirectories[i].Name + "\\", 
							path + childDirectories[i].Name + "/",
							isReadChild, isGetDirectoryInfo, isGetFileInfo,
							name, content, extension,
							minCreationTime, maxCreationTime,
							minLastWriteTime, maxLastWriteTime,
							minLastAccessTime, maxLastAccessTime,
							minLength, maxLength
						);
					}
				}
			}
		}


		/// <summary>
		/// Rejects any segment made only of two or more dots after trimming spaces, such as "..", "
		/// .. " or "...". A single "." passes. Both slash kinds are split, so "a\..\b" is caught as
		/// well as "a/../b".
		/// </summary>
		private static bool HasParentSegment( string path ) {
			foreach( string segment in path.Split('/', '\\') ) {
				string	s = segment.Trim();
				if( s.Length >= 2 && s.Trim('.').Length == 0 ) {
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// path is relative and is appended straight to physicalRootPath after "/" is turned into
		/// "\\", so the root must end with a backslash. A path holding a dot-only parent segment
		/// returns null before any disk access. An empty path searches the root itself.
		/// </summary>
		public static DataTable ReadTop( string physicalRootPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, string order, int top ) {
			string physicalPath = physicalRootPath;
			if( ! string.IsNullOrEmpty(path) ) {
				if( HasParentSegment(path) ) {
					return null;
				}
				// Row Path values are built from this relative path, so it should end with "/" for
				// child paths to read as "dir/name".
				physicalPath += path.Replace("/", "\\");
			}
			if( name != null ) {
				name = name.Trim();
				if( name == "" ) {
					name = null;
				} else {
					// Lowercased once here so the per-entry comparisons only need to lowercase the
					// entry side.
					name = name.ToLower();
				}
			}
			if( content != null ) {
				content = content.Trim();
				// Blank or whitespace-only filters become null, which turns that filter off
				// entirely.
				if( content == "" ) {
					content = null;
				} else {
					content = content.ToLower();
				}
			}
			if( extension != null ) {
				extension = extension.Trim();
				if( extension == "" ) {
					extension = null;
				} else {
					// Wrapping in commas makes each listed extension a delimited item. For
					// example, " .TXT,.Log " becomes ",.txt,.log,".
					extension = "," + extension.ToLower() + ",";
				}
			}
			// With no order, matches are collected in walk order and scanning stops at top. With
			// an order, the full tree is scanned and then sorted.
			if( string.IsNullOrEmpty(order) ) {
				return ReadTopNoOrder( 
					physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo,
					name, content, extension,
					minCreationTime, maxCreationTime,
					minLastWriteTime, maxLastWriteTime,
					minLastAccessTime, maxLastAccessTime,
					minLength, maxLength,
					top
				);
			} else {
				return ReadTopOrder(
					physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo,
					name, content, extension,
					minCreationTime, maxCreationTime,
					minLastWriteTime, maxLastWriteTime,
					minLastAccessTime, maxLastAccessTime,
					minLength, maxLength,
					order, top
				);
			}			
		}


		/// <summary>
		/// Walks the whole tree to count every match, but keeps only the rows of the requested
		/// page. Returns null when nothing matches at all.
		/// </summary>
		private static DataPaging ReadPagingNoOrder( string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, int pageSize, int pageNo ) {
			DataPaging	data	= new DataPaging();
			data.Value = _info.Clone();
			data.PageNo = pageNo;
			if( pageSize == 0 ) {
				// A page size of 0 falls back to 10.
				pageSize = 10;
			}
			data.PageSize = pageSize;
			// The window is 1-based over the match count. For example, pageNo 3 with pageSize 10
			// keeps matches 21 to 30.
			int	begin	= ( pageNo - 1 ) * pageSize + 1;
			int	end		= pageNo * pageSize;

			ReadPagingNoOrder2( data, physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, begin, end);
			if( data.RowsCount == 0 ) {
				data.Dispose();
				return null;
			}
			// PageCount is the ceiling of RowsCount / pageSize. For example, 25 matches at 10 per
			// page gives 3.
			data.PageCount = data.RowsCount / pageSize;
			if( data.RowsCount % pageSize > 0 ) {
				data.PageCount ++;
			}
			// A page past the end is served as the last page by running the whole scan again, so
			// this costs a second full walk.
			if( pageNo > data.PageCount ) {
				data.Dispose();
				return ReadPagingNoOrder( physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength, pageSize, data.PageCount);
			} else {
				if( pageNo == 1 ) {
					// 0 stands for "no previous page"; NextPageNo below uses 0 the same way.
					data.PrevPageNo = 0;
				} else {
					data.PrevPageNo = pageNo - 1;
				}
				if( pageNo == data.PageCount ) {
					data.NextPageNo = 0;
				} else {
					data.NextPageNo = pageNo + 1;
				}
			}
			return data;
		}


		/// <summary>
		/// RowsCount counts every match across the recursion, including those outside the window. A
		/// row is stored only once the count reaches begin and while the page is not full.
		/// </summary>
		private static void ReadPagingNoOrder2( DataPaging data, string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, int begin, int end ) {
			DirectoryInfo	directoryInfo	= new DirectoryInfo(physicalPath);
			// 获取文件放入数据表
			System.IO.FileInfo[]		files			= directoryInfo.GetFiles();
			// 获取目录放入数据表
			DirectoryInfo[]	directories		= directoryInfo.GetDirectories();
			// 数据行
			DataRow dataRow;


			// 如果要获取目录就添加目录
			if( isGetDirectoryInfo ) {
				for( int i = 0; i < directories.Length; i ++ ) {
					// 判断目录时间范围
					if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
						DateTime	directoryCreationTime = new DateTime(directories[i].CreationTime);
						if( 
							(minCreationTime != (DateTime)null && directoryCreationTime < minCreationTime) ||
							(maxCreationTime != (DateTime)null && directoryCreationTime > maxCreationTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
						DateTime	directoryLastWriteTime = new DateTime(directories[i].LastWriteTime);
						if( 
							(minLastWriteTime != (DateTime)null && directoryLastWriteTime < minLastWriteTime) ||
							(maxLastWriteTime != (DateTime)null && directoryLastWriteTime > maxLastWriteTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
						DateTime	directoryLastAccessTime = new DateTime(directories[i].LastAccessTime);
						if( 
							(minLastAccessTime != (DateTime)null && directoryLastAccessTime < minLastAccessTime) ||
							(maxLastAccessTime != (DateTime)null && directoryLastAccessTime > maxLastAccessTime)
						) {
							continue;
						}
					}
					// 判断名称包含
					if( name == null || Text.Contains( directories[i].Name.ToLower(), name) ) {
						data.RowsCount ++;
						// The page-full check stops rows after end from being stored, while
						// counting goes on so PageCount stays correct.
						if( data.Value.Rows.Count != end - begin + 1 && data.RowsCount >= begin ) {
							dataRow = data.Value.NewRow();
							dataRow["CreationTime"]		= directories[i].CreationTime;
							dataRow["Extension"]		= DBNull.Value;
							dataRow["IsFile"]			= false;
							dataRow["LastAccessTime"]	= directories[i].LastAccessTime;
							dataRow["LastWriteTime"]	= directories[i].LastWriteTime;
							dataRow["Length"]			= DBNull.Value;
							dataRow["Name"]				= directories[i].Name;
							dataRow["Path"]				= path + directories[i].Name + "/";
							dataRow["PhysicalPath"]		= directories[i].FullName + "\\";
							data.Value.Rows.Add( dataRow);
						}
					}
				}
			}


			// 如果获取文件
			if( isGetFileInfo ) {
				for( int i = 0; i < files.Length; i ++ ) {
					// 判断文件大小
					if( files[i].Length >= minLength ) {
						// 判断文件大小
						if( maxLength <= 0 || files[i].Length <= maxLength ) {
							// 判断文件时间范围
							if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
								DateTime	fileCreationTime = new DateTime(files[i].CreationTime);
								if( 
									(minCreationTime != (DateTime)null && fileCreationTime < minCreationTime) ||
									(maxCreationTime != (DateTime)null && fileCreationTime > maxCreationTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
								DateTime	fileLastWriteTime = new DateTime(files[i].LastWriteTime);
								if( 
									(minLastWriteTime != (DateTime)null && fileLastWriteTime < minLastWriteTime) ||
									(maxLastWriteTime != (DateTime)null && fileLastWriteTime > maxLastWriteTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
								DateTime	fileLastAccessTime = new DateTime(files[i].LastAccessTime);
								if( 
									(minLastAccessTime != (DateTime)null && fileLastAccessTime < minLastAccessTime) ||
									(maxLastAccessTime != (DateTime)null && fileLastAccessTime > maxLastAccessTime)
								) {
									continue;
								}
							}
							// 判断名称包含
							if(
								name == null || Text.Contains( files[i].Name.ToLower(), name)
							) {
								// 判断扩展名包含
								if( extension == null || Text.Contains( extension, "," + files[i].Extension.ToLower() + "," ) ) {
									// 判断文本包含
									if( content != null ) {
										string	f = File.ReadString( files[i].FullName ).ToLower();
										if( ! Text.Contains( f, content) ) {
											continue;
										}
									}
									data.RowsCount ++;
									if( data.Value.Rows.Count != end - begin + 1 && data.RowsCount >= begin ) {
										dataRow = data.Value.NewRow();
										dataRow["CreationTime"]		= files[i].CreationTime;
										dataRow["Extension"]		= files[i].Extension.ToLower();
										dataRow["IsFile"]			= true;
										dataRow["LastAccessTime"]	= files[i].LastAccessTime;
										dataRow["LastWriteTime"]	= files[i].LastWriteTime;
										dataRow["Length"]			= files[i].Length;
										dataRow["Name"]				= files[i].Name;
										dataRow["Path"]				= path + files[i].Name;
										dataRow["PhysicalPath"]		= files[i].FullName;
										data.Value.Rows.Add( dataRow);
									}
								}
							}
						}
					}
				}
			}


			// 如果要获取子目录
			if( isReadChild ) {
				// The folder is listed again here because the earlier listing is only used for
				// folder rows. The same paging object is shared so the count carries across
				// levels.
				DirectoryInfo[]	childDirectories = new DirectoryInfo( physicalPath ).GetDirectories();
				if( childDirectories.Length > 0 ) {
					for( int i = 0; i < childDirectories.Length; i ++ ) {
						ReadPagingNoOrder2(
							data,
							physicalPath + childDirectories[i].Name + "\\", 
							path + childDirectories[i].Name + "/",
							isReadChild, isGetDirectoryInfo, isGetFileInfo,
							name, content, extension,
							minCreationTime, maxCreationTime,
							minLastWriteTime, maxLastWriteTime,
							minLastAccessTime, maxLastAccessTime,
							minLength, maxLength,
							begin, end
						);
					}
				}
			}
		}



		/// <summary>
		/// Collects all matches, then sorts and pages them through DataTableTool.SelectPaging. How
		/// empty results and out-of-range pages are handled depends on that call.
		/// </summary>
		private static DataPaging ReadPagingOrder( string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, string order, int pageSize, int pageNo ) {
			DataTable	data	= _info.Clone();
			ReadPagingOrder2( data, physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo, name, content, extension, minCreationTime, maxCreationTime, minLastWriteTime, maxLastWriteTime, minLastAccessTime, maxLastAccessTime, minLength, maxLength);
			DataPaging	result = DataTableTool.SelectPaging( data, null, order, pageSize, pageNo);
			data.Dispose();
			return result;
		}
		

		/// <summary>
		/// Same filters and walk order as ReadPagingNoOrder2, but every match is kept because
		/// sorting and paging happen afterwards.
		/// </summary>
		private static void ReadPagingOrder2( DataTable data, string physicalPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength ) {
			DirectoryInfo	directoryInfo	= new DirectoryInfo(physicalPath);
			// 获取文件放入数据表
			System.IO.FileInfo[]		files			= directoryInfo.GetFiles();
			// 获取目录放入数据表
			DirectoryInfo[]	directories		= directoryInfo.GetDirectories();
			// 数据行
			DataRow dataRow;


			// 如果要获取目录就添加目录
			if( isGetDirectoryInfo ) {
				for( int i = 0; i < directories.Length; i ++ ) {
					// 判断目录时间范围
					if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
						DateTime	directoryCreationTime = new DateTime(directories[i].CreationTime);
						if( 
							(minCreationTime != (DateTime)null && directoryCreationTime < minCreationTime) ||
							(maxCreationTime != (DateTime)null && directoryCreationTime > maxCreationTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
						DateTime	directoryLastWriteTime = new DateTime(directories[i].LastWriteTime);
						if( 
							(minLastWriteTime != (DateTime)null && directoryLastWriteTime < minLastWriteTime) ||
							(maxLastWriteTime != (DateTime)null && directoryLastWriteTime > maxLastWriteTime)
						) {
							continue;
						}
					}
					// 判断目录时间范围
					if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
						DateTime	directoryLastAccessTime = new DateTime(directories[i].LastAccessTime);
						if( 
							(minLastAccessTime != (DateTime)null && directoryLastAccessTime < minLastAccessTime) ||
							(maxLastAccessTime != (DateTime)null && directoryLastAccessTime > maxLastAccessTime)
						) {
							continue;
						}
					}
					// 判断名称包含
					if( name == null || Text.Contains( directories[i].Name.ToLower(), name) ) {
						dataRow = data.NewRow();
						dataRow["CreationTime"]		= directories[i].CreationTime;
						dataRow["Extension"]		= DBNull.Value;
						dataRow["IsFile"]			= false;
						dataRow["LastAccessTime"]	= directories[i].LastAccessTime;
						dataRow["LastWriteTime"]	= directories[i].LastWriteTime;
						dataRow["Length"]			= DBNull.Value;
						dataRow["Name"]				= directories[i].Name;
						dataRow["Path"]				= path + directories[i].Name + "/";
						dataRow["PhysicalPath"]		= directories[i].FullName + "\\";
						data.Rows.Add( dataRow);
					}
				}
			}


			// 如果获取文件
			if( isGetFileInfo ) {
				for( int i = 0; i < files.Length; i ++ ) {
					// 判断文件大小
					if( files[i].Length >= minLength ) {
						// 判断文件大小
						if( maxLength <= 0 || files[i].Length <= maxLength ) {
							// 判断文件时间范围
							if( minCreationTime != (DateTime)null || maxCreationTime != (DateTime)null ) {
								DateTime	fileCreationTime = new DateTime(files[i].CreationTime);
								if( 
									(minCreationTime != (DateTime)null && fileCreationTime < minCreationTime) ||
									(maxCreationTime != (DateTime)null && fileCreationTime > maxCreationTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastWriteTime != (DateTime)null || maxLastWriteTime != (DateTime)null ) {
								DateTime	fileLastWriteTime = new DateTime(files[i].LastWriteTime);
								if( 
									(minLastWriteTime != (DateTime)null && fileLastWriteTime < minLastWriteTime) ||
									(maxLastWriteTime != (DateTime)null && fileLastWriteTime > maxLastWriteTime)
								) {
									continue;
								}
							}
							// 判断文件时间范围
							if( minLastAccessTime != (DateTime)null || maxLastAccessTime != (DateTime)null ) {
								DateTime	fileLastAccessTime = new DateTime(files[i].LastAccessTime);
								if( 
									(minLastAccessTime != (DateTime)null && fileLastAccessTime < minLastAccessTime) ||
									(maxLastAccessTime != (DateTime)null && fileLastAccessTime > maxLastAccessTime)
								) {
									continue;
								}
							}
							// 判断名称包含
							if(
								name == null || Text.Contains( files[i].Name.ToLower(), name)
							) {
								// 判断扩展名包含
								if( extension == null || Text.Contains( extension, "," + files[i].Extension.ToLower() + "," ) ) {
									// 判断文本包含
									if( content != null ) {
										string	f = File.ReadString( files[i].FullName ).ToLower();
										if( ! Text.Contains( f, content) ) {
											continue;
										}
									}
									dataRow = data.NewRow();
									dataRow["CreationTime"]		= files[i].CreationTime;
									dataRow["Extension"]		= files[i].Extension.ToLower();
									dataRow["IsFile"]			= true;
									dataRow["LastAccessTime"]	= files[i].LastAccessTime;
									dataRow["LastWriteTime"]	= files[i].LastWriteTime;
									dataRow["Length"]			= files[i].Length;
									dataRow["Name"]				= files[i].Name;
									dataRow["Path"]				= path + files[i].Name;
									dataRow["PhysicalPath"]		= files[i].FullName;
									data.Rows.Add( dataRow);
								}
							}
						}
					}
				}
			}


			// 如果要获取子目录
			if( isReadChild ) {
				DirectoryInfo[]	childDirectories = new DirectoryInfo( physicalPath ).GetDirectories();
				if( childDirectories.Length > 0 ) {
					for( int i = 0; i < childDirectories.Length; i ++ ) {
						ReadPagingOrder2(
							data,
							physicalPath + childDirectories[i].Name + "\\", 
							path + childDirectories[i].Name + "/",
							isReadChild, isGetDirectoryInfo, isGetFileInfo,
							name, content, extension,
							minCreationTime, maxCreationTime,
							minLastWriteTime, maxLastWriteTime,
							minLastAccessTime, maxLastAccessTime,
							minLength, maxLength
						);
					}
				}
			}
		}


		/// <summary>
		/// Same path check and filter normalisation as ReadTop. An empty order with a page number
		/// of 0 or more uses the counting walk; anything else, including a negative page number,
		/// goes through the sorted path.
		/// </summary>
		public static DataPaging ReadPaging( string physicalRootPath, string path, bool isReadChild, bool isGetDirectoryInfo, bool isGetFileInfo, string name, string content, string extension, DateTime minCreationTime, DateTime maxCreationTime, DateTime minLastWriteTime, DateTime maxLastWriteTime, DateTime minLastAccessTime, DateTime maxLastAccessTime, int minLength, int maxLength, string order, int pageSize, int pageNo ) {
			string physicalPath = physicalRootPath;
			if( ! string.IsNullOrEmpty(path) ) {
				if( HasParentSegment(path) ) {
					return null;
				}
				physicalPath += path.Replace("/", "\\");
			}
			if( name != null ) {
				name = name.Trim();
				if( name == "" ) {
					name = null;
				} else {
					name = name.ToLower();
				}
			}
			if( content != null ) {
				content = content.Trim();
				if( content == "" ) {
					content = null;
				} else {
					content = content.ToLower();
				}
			}
			if( extension != null ) {
				extension = extension.Trim();
				if( extension == "" ) {
					extension = null;
				} else {
					// For example, ".JPG,.png" becomes ",.jpg,.png,".
					extension = "," + extension.ToLower() + ",";
				}
			}
			// Both the order value and the sign of pageNo decide which paging path is used.
			if( string.IsNullOrEmpty(order) && pageNo >= 0 ) {
				return ReadPagingNoOrder( 
					physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo,
					name, content, extension,
					minCreationTime, maxCreationTime,
					minLastWriteTime, maxLastWriteTime,
					minLastAccessTime, maxLastAccessTime,
					minLength, maxLength,
					pageSize, pageNo
				);
			} else {
				return ReadPagingOrder(
					physicalPath, path, isReadChild, isGetDirectoryInfo, isGetFileInfo,
					name, content, extension,
					minCreationTime, maxCreationTime,
					minLastWriteTime, maxLastWriteTime,
					minLastAccessTime, maxLastAccessTime,
					minLength, maxLength,
					order,
					pageSize, pageNo
				);
			}
		}
	}
}
