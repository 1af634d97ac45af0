/*
 * Validates, stores and publishes advertisements, and manages uploaded files and folders beneath a
 * physical path. Each public method reports its outcome through the ref message and a bool return.
 * Any exception is caught and turned into false with the exception's text. The advertisement
 * methods first normalize and check their input, then call the Advertisement data class to add,
 * update, read or delete the row. Where the ad should be shown, they render it to a static .html
 * file through an advertisement page object, under a folder named after the row's creation date.
 * The file methods guard every path with IsInsideDirectory and keep image thumbnails in an "icon"
 * subfolder that mirrors the uploaded names.
 */
#region using
using System;
using System.Data;
using System.Text;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.DrawingUtility;
using LordaTor.AdvertisementServer.DAL;
using LordaTor.AdvertisementServer.Web;
#endregion

namespace LordaTor.AdvertisementServer.BLL
{
	/// <summary>
	/// Action
	/// </summary>
	/// <version>1.0</version>
	public class Action
	{
		#region AddAdvertisement
		/// <summary>
		/// 添加广告
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <param name="content">content</param>
		/// <param name="contentAbstract">contentAbstract</param>
		/// <param name="expirationDate">expirationDate</param>
		/// <param name="imageUrl">imageUrl</param>
		/// <param name="keywords">keywords</param>
		/// <param name="linkUrl">linkUrl</param>
		/// <param name="mediaHeight">mediaHeight</param>
		/// <param name="mediaUrl">mediaUrl</param>
		/// <param name="mediaWidth">mediaWidth</param>
		/// <param name="title">title</param>
		/// <returns>是否成功</returns>
		public static bool AddAdvertisement(ref string message
			, string physicalApplicationPath
			, string content
			, string contentAbstract
			, DateTime expirationDate
			, string imageUrl
			, string keywords
			, string linkUrl
			, short mediaHeight
			, string mediaUrl
			, short mediaWidth
			, string title)
		{
			#region 验证
			// Checks run in a fixed order and the first failing rule returns at once, so only one
			// message is reported per call. The title is required and is checked after trimming,
			// so a title of only spaces is rejected and a 31-character title fails.
			if(title == null)
			{
				message = "标题不能为空";
				return false;
			}
			else
			{
				title = title.Trim();
				if(title == "")
				{
					message = "标题不能为空";
					return false;
				}
				else if(title.Length > 30)
				{
					message = "标题不能超过30个字符";
					return false;
				}
			}

			// Optional text fields are trimmed, and a blank value is turned into null, so the data
			// layer never receives empty strings for them. Length limits apply only after
			// trimming.
			if(keywords != null)
			{
				keywords = keywords.Trim();
				if(keywords != "")
				{
					if(keywords.Length > 50)
					{
						message = "关键字不能超过50个字符";
						return false;
					}
				}
				else
				{
					keywords = null;
				}
			}

			if(contentAbstract != null)
			{
				contentAbstract = contentAbstract.Trim();
				if(contentAbstract != "")
				{
					if(contentAbstract.Length > 60)
					{
						message = "广告内容简介不能超过60个字符";
						return false;
					}
				}
				else
				{
					contentAbstract = null;
				}
			}

			// Content is only tested in trimmed form and is otherwise passed on untouched, so
			// surrounding whitespace in real content is kept.
			if(content != null
				&& content.Trim() == "")
			{
				content = null;
			}
			if(linkUrl != null)
			{
				linkUrl = linkUrl.Trim();
				if(linkUrl == "")
				{
					linkUrl = null;
				}
			}
			if(imageUrl != null)
			{
				imageUrl = imageUrl.Trim();
				if(imageUrl == "")
				{
					imageUrl = null;
				}
			}
			if(mediaUrl != null)
			{
				mediaUrl = mediaUrl.Trim();
				if(mediaUrl == "")
				{
					mediaUrl = null;
				}
			}
			// This check runs after the blank-to-null normalization, so an ad whose four fields
			// hold only spaces is rejected here.
			if(content == null
				&& linkUrl == null
				&& imageUrl == null
				&& mediaUrl == null)
			{
				message = "广告内容/广告地址/图片地址/音频视频地址 至少要填写一项";
				return false;
			}

			if(linkUrl != null)
			{
				if(linkUrl.Length > 255)
				{
					message = "广告地址不能超过255个字符";
					return false;
				}
				// An address passes if it looks like either a path or a URL; it is rejected only
				// when both Validator checks fail.
				if(!Validator.IsPath(linkUrl)
					&& !Validator.IsUrl(linkUrl))
				{
					message = "广告地址含有非法字符";
					return false;
				}
			}
			if(imageUrl != null)
			{
				if(imageUrl.Length > 255)
				{
					message = "图片地址不能超过255个字符";
					return false;
				}
				if(!Validator.IsPath(imageUrl)
					&& !Validator.IsUrl(imageUrl))
				{
					message = "图片地址含有非法字符";
					return false;
				}
			}
			if(mediaUrl != null)
			{
				if(mediaUrl.Length > 255)
				{
					message = "音频视频地址不能超过255个字符";
					return false;
				}
				if(!Validator.IsPath(mediaUrl)
					&& !Validator.IsUrl(mediaUrl))
				{
					message = "音频视频地址含有非法字符";
					return false;
				}
			}
			#endregion

			// The page object is created before the try so that finally can always dispose it,
			// whether or not the add succeeds.
			advertisement _page = new advertisement("../../", "../../");
			try
			{
				// The time is read once and used both as the stored creation date and to name the
				// output folder. This keeps the folder matching what GetCreateDate returns later,
				// when updates and deletes rebuild the same path.
				DateTime _now = DateTime.GetNow();
				Advertisement _advertisement = new Advertisement();
				int _id = _advertisement.Add(content
					, contentAbstract
					, _now
					, expirationDate
					, imageUrl
					, false
					, keywords
					, linkUrl
					, mediaHeight
					, mediaUrl
					, mediaWidth
					, title);
				// A static page is written only for an ad whose expiration is still ahead.
				// Otherwise the row is stored without any file.
				if(expirationDate > _now)
				{
					// The folder is the year, then month-day without zero padding; for example,
					// month 3 and day 7 give "<year>\3-7\" under the application path.
					string _physicalDirectory = physicalApplicationPath + _now.Value.Year + "\\" + _now.Value.Month + "-" + _now.Value.Day + "\\";
					if(!Directory.Exists(_physicalDirectory))
					{
						Directory.Create(_physicalDirectory);
					}
					_page.QueryStringid = _id.ToString();
					string _fileName = null;
					// GenerateStaticPage sets _fileName through the ref argument, so the name is
					// only known after this call and is joined to the folder afterwards.
					StringBuilder _pageHtml = _page.GenerateStaticPage(ref _fileName, ".html");
					File.WriteString(_physicalDirectory + _fileName, false, _pageHtml.ToString());
				}
				message = "创建成功";
				return true;
			}
			catch(Exception _ex)
			{
				// Once Add has returned, the row exists; an exception while writing the page still
				// reports false, and the row stays added.
				message = _ex.Message;
				return false;
			}
			finally
			{
				_page.Dispose();
			}
		}

		/// <summary>
		/// 添加广告
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <param name="content">content</param>
		/// <param name="expirationDate">expirationDate</param>
		/// <param name="title">title</param>
		/// <returns>是否成功</returns>
		public static bool AddAdvertisement(ref string message
			, string physicalApplicationPath
			, string content
			, DateTime expirationDate
			, string title)
		{
			#region 验证
			if(title == null)
			{
				message = "标题不能为空";
				return false;
			}
			else
			{
				title = title.Trim();
				if(title == "")
				{
					message = "标题不能为空";
					return false;
				}
				else if(title.Length > 30)
				{
					message = "标题不能超过30个字符";
					return false;
				}
			}
			// In the code-only form, content is the ad code itself, so it is mandatory, unlike in
			// the full form where any one of four fields suffices.
			if(content == null)
			{
				message = "广告代码不能为空";
				return false;
			}
			content = content.Trim();
			if(content == "")
			{
				message = "广告代码不能为空";
				return false;
			}
			#endregion

			advertisement _page = new advertisement("../../", "../../");
			try
			{
				Advertisement _advertisement = new Advertisement();
				// Abstract, image, keywords, link and media URL are stored as null, the flag is
				// true, and the media height and width are fixed at 90 and 700. No static page is
				// generated on this path.
				int _id = _advertisement.Add(content
					, null
					, DateTime.GetNow()
					, expirationDate
					, null
					, true
					, null
					, null
					, 90
					, null
					, 700
					, title);
				message = "创建成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
			finally
			{
				_page.Dispose();
			}
		}
		#endregion
		#region UpdateAdvertisement
		/// <summary>
		/// 更新广告
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <param name="id">id</param>
		/// <param name="content">content</param>
		/// <param name="contentAbstract">contentAbstract</param>
		/// <param name="expirationDate">expirationDate</param>
		/// <param name="imageUrl">imageUrl</param>
		/// <param name="keywords">keywords</param>
		/// <param name="linkUrl">linkUrl</param>
		/// <param name="mediaHeight">mediaHeight</param>
		/// <param name="mediaUrl">mediaUrl</param>
		/// <param name="mediaWidth">mediaWidth</param>
		/// <param name="title">title</param>
		/// <returns>是否成功</returns>
		public static bool UpdateAdvertisement(ref string message
			, string physicalApplicationPath
			, int id
			, string content
			, string contentAbstract
			, DateTime expirationDate
			, string imageUrl
			, string keywords
			, string linkUrl
			, short mediaHeight
			, string mediaUrl
			, short mediaWidth
			, string title)
		{
			#region 验证
			if(title == null)
			{
				message = "标题不能为空";
				return false;
			}
			else
			{
				title = title.Trim();
				if(title == "")
				{
					message = "标题不能为空";
					return false;
				}
				if(title.Length > 30)
				{
					message = "标题不能超过30个字符";
					return false;
				}
			}

			if(keywords != null)
			{
				keywords = keywords.Trim();
				if(keywords != "")
				{
					if(keywords.Length > 50)
					{
						message = "关键字不能超过50个字符";
						return false;
					}
				}
				else
				{
					keywords = null;
				}
			}

			if(contentAbstract != null)
			{
				contentAbstract = contentAbstract.Trim();
				if(contentAbstract != "")
				{
					if(contentAbstract.Length > 60)
					{
						message = "广告内容简介不能超过60个字符";
						return false;
					}
				}
				else
				{
					contentAbstract = null;
				}
			}

			if(content != null
				&& content.Trim() == "")
			{
				content = null;
			}
			if(linkUrl != null)
			{
				linkUrl = linkUrl.Trim();
				if(linkUrl == "")
				{
					linkUrl = null;
				}
			}
			if(imageUrl != null)
			{
				imageUrl = imageUrl.Trim();
				if(imageUrl == "")
				{
					imageUrl = null;
				}
			}
			if(mediaUrl != null)
			{
				mediaUrl = mediaUrl.Trim();
				if(mediaUrl == "")
				{
					mediaUrl = null;
				}
			}
			if(content == null
				&& linkUrl == null
				&& imageUrl == null
				&& mediaUrl == null)
			{
				message = "广告内容/广告地址/图片地址/音频视频地址 至少要填写一项";
				return false;
			}

			if(linkUrl != null)
			{
				if(linkUrl.Length > 255)
				{
					message = "广告地址不能超过255个字符";
					return false;
				}
				if(!Validator.IsPath(linkUrl)
					&& !Validator.IsUrl(linkUrl))
				{
					message = "广告地址含有非法字符";
					return false;
				}
			}
			if(imageUrl != null)
			{
				if(imageUrl.Length > 255)
				{
					message = "图片地址不能超过255个字符";
					return false;
				}
				if(!Validator.IsPath(imageUrl)
					&& !Validator.IsUrl(imageUrl))
				{
					message = "图片地址含有非法字符";
					return false;
				}
			}
			if(mediaUrl != null)
			{
				if(mediaUrl.Length > 255)
				{
					message = "音频视频地址不能超过255个字符";
					return false;
				}
				if(!Validator.IsPath(mediaUrl)
					&& !Validator.IsUrl(mediaUrl))
				{
					message = "音频视频地址含有非法字符";
					return false;
				}
			}
			#endregion

			advertisement _page = new advertisement("../../", "../../");
			try
			{
				Advertisement _advertisement = new Advertisement();
				// The row is updated before any file work, so a later file failure still leaves
				// the new values stored.
				_advertisement.Update(id
					, content
					, contentAbstract
					, expirationDate
					, imageUrl
					, keywords
					, linkUrl
					, mediaHeight
					, mediaUrl
					, mediaWidth
					, title);
				// The creation date is read back from the row because the static file lives in the
				// folder of the creation day, not the day of the update.
				DateTime _createDate = _advertisement.GetCreateDate(id);
				// A page is rewritten only when the ad has no link URL and has not yet expired.
				// Any other combination removes a previously generated file for this id.
				if(linkUrl == null
					&& expirationDate > DateTime.GetNow())
				{
					string _physicalDirectory = physicalApplicationPath + _createDate.Value.Year + "\\" + _createDate.Value.Month + "-" + _createDate.Value.Day + "\\";
					if(!Directory.Exists(_physicalDirectory))
					{
						Directory.Create(_physicalDirectory);
					}
					_page.QueryStringid = id.ToString();
					string _fileName = null;
					StringBuilder _pageHtml = _page.GenerateStaticPage(ref _fileName, ".html");
					File.WriteString(_physicalDirectory + _fileName, false, _pageHtml.ToString());
				}
				else
				{
					// The file name is rebuilt as advertisementid<id>.html in the creation-date
					// folder; for example, id 12 yields "...\3-7\advertisementid12.html".
					string _fileName = physicalApplicationPath + _createDate.Value.Year + "\\" + _createDate.Value.Month + "-" + _createDate.Value.Day + "\\advertisementid" + id + ".html";
					if(File.Exists(_fileName))
					{
						File.Delete(_fileName);
					}
				}
				message = "修改成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
			finally
			{
				_page.Dispose();
			}
		}

		/// <summary>
		/// 更新广告
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <param name="id">id</param>
		/// <param name="content">content</param>
		/// <param name="expirationDate">expirationDate</param>
		/// <param name="title">title</param>
		/// <returns>是否成功</returns>
		public static bool UpdateAdvertisement(ref string message
			, string physicalApplicationPath
			, int id
			, string content
			, DateTime expirationDate
			, string title)
		{
			#region 验证
			if(title == null)
			{
				message = "标题不能为空";
				return false;
			}
			else
			{
				title = title.Trim();
				if(title == "")
				{
					message = "标题不能为空";
					return false;
				}
				else if(title.Length > 30)
				{
					message = "标题不能超过30个字符";
					return false;
				}
			}
			if(content == null)
			{
				message = "广告代码不能为空";
				return false;
			}
			content = content.Trim();
			if(content == "")
			{
				message = "广告代码不能为空";
				return false;
			}
			#endregion

			advertisement _page = new advertisement("../../", "../../");
			try
			{
				Advertisement _advertisement = new Advertisement();
				_advertisement.Update(id
					, content
					, expirationDate
					, title);
				message = "修改成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
			finally
			{
				_page.Dispose();
			}
		}
		#endregion
		#region DeleteAdvertisement
		/// <summary>
		/// 删除广告
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <param name="id">id</param>
		/// <returns>是否成功</returns>
		public static bool DeleteAdvertisement(ref string message
			, string physicalApplicationPath
			, int id)
		{
			try
			{
				Advertisement _advertisement = new Advertisement();
				// The creation date must be read before the row is deleted, because it is the only
				// way to locate the folder that holds the static file.
				DateTime _createDate = _advertisement.GetCreateDate(id);
				string _fileName = physicalApplicationPath + _createDate.Value.Year + "\\" + _createDate.Value.Month + "-" + _createDate.Value.Day + "\\advertisementid" + id + ".html";
				if(File.Exists(_fileName))
				{
					File.Delete(_fileName);
				}
				// The row is removed last. If the file deletion throws, the row remains and the
				// method returns false.
				_advertisement.Delete(id);
				message = "删除成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
		}
		#endregion
		#region AddDirectory
		/// <summary>
		/// 创建目录
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalPath">physicalPath</param>
		/// <param name="directoryName">directoryName</param>
		/// <returns>是否成功</returns>
		public static bool AddDirectory(ref string message, string physicalPath, string directoryName)
		{
			try
			{
				if(directoryName == null)
				{
					message = "目录名称不能为空";
					return true;
				}
				directoryName = directoryName.Trim();
				if(directoryName == "")
				{
					message = "目录名称不能为空";
					return true;
				}
				// "icon" is refused in any letter case, because UploadFile and DeleteFile use that
				// subfolder for thumbnails.
				if(directoryName.ToLower() == "icon")
				{
					message = "icon是系统关键字,不允许使用";
					return false;
				}
				// The combined path must resolve to a location under physicalPath, so names such
				// as "..\x" are refused before anything is created.
				if(!IsInsideDirectory(physicalPath, physicalPath + directoryName))
				{
					message = "目录名称含有非法字符";
					return false;
				}

				// An existing directory is reported through message, but the method still returns
				// true without creating anything.
				if(Directory.Exists(physicalPath + directoryName))
				{
					message = "目录 " + directoryName + " 已存在";
					return true;
				}
				if(!Directory.Exists(physicalPath))
				{
					Directory.Create(physicalPath);
				}
				Directory.Create(physicalPath + directoryName);

				message = "新建目录成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
		}
		#endregion
		#region UploadFile
		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalPath">physicalPath</param>
		/// <param name="fileName">fileName</param>
		/// <param name="isKeepOriginalName">isKeepOriginalName 是否保留文件的原始名称</param>
		/// <param name="enableRewrite">enableRewrite</param>
		/// <param name="stream">stream</param>
		/// <returns>是否成功</returns>
		public static bool UploadFile(ref string message
			, string physicalPath
			, string fileName
			, bool isKeepOriginalName
			, bool enableRewrite
			, System.IO.Stream stream)
		{
			try
			{
				// A null or zero-length stream is refused before any directory is created.
				if(stream == null
					|| stream.Length == 0)
				{
					message = "请先选择要上传的文件";
					return false;
				}

				if(!Directory.Exists(physicalPath))
				{
					Directory.Create(physicalPath);
				}

				// The name is lowercased before the extension check, because IsAllowedExtension
				// compares case-sensitively against lowercase extensions. The stored file and
				// thumbnail therefore also get the lowercase name.
				fileName = fileName.ToLower();
				if(!IsAllowedExtension(fileName))
				{
					message = "不允许上传该类型的文件";
					return false;
				}
				// When the original name is kept, an existing file of that name is never
				// overwritten; the upload fails instead.
				if(isKeepOriginalName)
				{
					if(File.Exists(physicalPath + fileName))
					{
						message = "文件 " + fileName + " 已存在";
						return false;
					}
				}
				else
				{
					DateTime _now = DateTime.GetNow();
					// The new name is a 17-digit timestamp (4+2+2+2+2+2+3 digits), an underscore,
					// a random positive int and the original extension. The extension check above
					// guarantees that a '.' exists, so the Substring cannot start at -1.
					fileName = _now.GetYear(4)
						+ _now.GetMonth(2)
						+ _now.GetDay(2)
						+ _now.GetHour(2)
						+ _now.GetMinute(2)
						+ _now.GetSecond(2)
						+ _now.GetMillisecond(3)
						+ "_"
						+ Random.Next(1, int.MaxValue)
						+ fileName.Substring(fileName.LastIndexOf("."));
				}
				// The same name is used both in the folder and in its icon subfolder, so both
				// locations must resolve inside their base directories.
				if(!IsInsideDirectory(physicalPath, physicalPath + fileName)
					|| !IsInsideDirectory(physicalPath + "icon\\", physicalPath + "icon\\" + fileName))
				{
					message = "文件名称含有非法字符";
					return false;
				}
				// Image types also get a thumbnail of at most 100 by 100 saved under icon\ with
				// the same name, before the original is written.
				if(fileName.EndsWith(".gif") 
					|| fileName.EndsWith(".jpg")
					|| fileName.EndsWith(".jpeg")
					|| fileName.EndsWith(".bmp")
					|| fileName.EndsWith(".png"))
				{
					if(!Directory.Exists(physicalPath + "icon\\"))
					{
						Directory.Create(physicalPath + "icon\\");
					}
					Image.Save(physicalPath + "icon\\" + fileName, Image.DownSize(stream, 100, 100));
				}
				// The uploaded stream is written under the final name. The false argument is
				// passed the same way as in the other File writes.
				File.Write(physicalPath + fileName, false, stream);

				message = "上传成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
			finally
			{
				// The method owns the stream and disposes it on every path, including validation
				// failures, so callers must not reuse it afterwards.
				if(stream != null)
				{
					stream.Dispose();
				}
			}
		}
		#endregion
		#region DeleteFile
		/// <summary>
		/// 删除文件
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalPath">physicalPath</param>
		/// <param name="names">names</param>
		/// <returns>是否成功</returns>
		public static bool DeleteFile(ref string message
			, string physicalPath
			, string[] names)
		{
			try
			{
				if(names == null)
				{
					message = "请先选择要删除的文件或目录";
					return false;
				}
				if(Directory.Exists(physicalPath)
					&& names != null)
				{
					for(int i = 0; i < names.Length; i ++)
					{
						// Names are checked one at a time as they are deleted, so an illegal name
						// stops the loop and leaves the earlier deletions in place. An empty name
						// passes this check but throws on the next index, which the catch turns
						// into false.
						if(!IsInsideDirectory(physicalPath, physicalPath + names[i].Replace("/", "\\"))
							|| !IsInsideDirectory(physicalPath + "icon\\", physicalPath + "icon\\" + names[i]))
						{
							message = "文件或目录名称含有非法字符";
							return false;
						}
						// A trailing '/' marks a directory entry. For example, "sub/" becomes
						// "sub\" and is removed through Directory.Delete.
						if(names[i][names[i].Length - 1] == '/')
						{
							Directory.Delete(physicalPath + names[i].Replace("/", "\\"));
						}
						else
						{
							string _name = names[i].ToLower();
							if(_name.EndsWith(".gif") 
								|| _name.EndsWith(".jpg")
								|| _name.EndsWith(".jpeg")
								|| _name.EndsWith(".bmp")
								|| _name.EndsWith(".png"))
							{
								// For image files, the matching thumbnail under icon\ is removed
								// first if it exists, then the file itself.
								if(File.Exists(physicalPath + "icon\\" + names[i]))
								{
									File.Delete(physicalPath + "icon\\" + names[i]);
								}
							}
							File.Delete(physicalPath + names[i]);
						}
					}
				}
				message = "删除成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
		}
		#endregion
		#region UpdateAdvertisementHtml
		/// <summary>
		/// 更新生成静态广告代码
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="physicalApplicationPath">physicalApplicationPath</param>
		/// <returns>是否成功</returns>
		public static bool UpdateAdvertisementHtml(ref string message, string physicalApplicationPath)
		{
			advertisement _page = new advertisement("../../", "../../");
			try
			{
				Advertisement _advertisement = new Advertisement();
				// Every returned row is regenerated. A null table is treated as nothing to do and
				// still reports success.
				DataTable _newDataTable = _advertisement.GetValidHtmlTop();
				if(_newDataTable != null)
				{
					DateTime _createDate = null;
					string _physicalDirectory = null;
					string _fileName = null;
					StringBuilder _pageHtml = null;
					for(int i = 0; i < _newDataTable.Rows.Count; i ++)
					{
						// Each row's CreateDate is wrapped into the library DateTime so that the
						// folder path is built the same way as in the add and update paths.
						_createDate = new DateTime((System.DateTime)_newDataTable.Rows[i]["CreateDate"]);
						_physicalDirectory = physicalApplicationPath + _createDate.Value.Year + "\\" + _createDate.Value.Month + "-" + _createDate.Value.Day + "\\";
						if(!Directory.Exists(_physicalDirectory))
						{
							Directory.Create(_physicalDirectory);
						}
						// One page instance is reused for all rows. Setting QueryStringid before
						// each GenerateStaticPage call selects the ad to render, and _fileName is
						// overwritten each time.
						_page.QueryStringid = _newDataTable.Rows[i]["ID"].ToString();
						_pageHtml = _page.GenerateStaticPage(ref _fileName, ".html");
						File.WriteString(_physicalDirectory + _fileName, false, _pageHtml.ToString());
					}
				}
				message = "重新部署广告成功";
				return true;
			}
			catch(Exception _ex)
			{
				message = _ex.Message;
				return false;
			}
			finally
			{
				_page.Dispose();
				GC.Collect();
			}
		}
		#endregion
		#region IsAllowedExtension
		/// <summary>
		/// Returns true only for names without ';' whose final extension appears in the fixed list.
		/// A name without an extension yields an empty extension, which is not listed.
		/// </summary>
		private static bool IsAllowedExtension(string fileName)
		{
			// A ';' anywhere in the name rejects it outright, whatever its extension.
			if(fileName.IndexOf(';') >= 0)
			{
				return false;
			}
			string _extension = System.IO.Path.GetExtension(fileName);
			// Array.IndexOf uses ordinal, case-sensitive equality, so ".JPG" would not match;
			// UploadFile lowercases the name before calling.
			return Array.IndexOf(new string[] { ".gif", ".jpg", ".jpeg", ".bmp", ".png", ".swf", ".flv", ".mp3", ".wma", ".wav", ".mid", ".wmv", ".avi", ".asf", ".mpg", ".mpeg", ".mp4", ".mov", ".rm", ".rmvb" }, _extension) >= 0;
		}
		#endregion
		#region IsInsideDirectory
		/// <summary>
		/// Resolves both paths to full form and tests whether path lies at or under directory. A
		/// path equal to the directory itself counts as inside.
		/// </summary>
		private static bool IsInsideDirectory(string directory, string path)
		{
			// A null or empty directory is treated as ".", so it resolves against the process's
			// current directory.
			string _base = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
			if(!_base.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				_base += System.IO.Path.DirectorySeparatorChar;
			}
			string _full = System.IO.Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
			if(!_full.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				_full += System.IO.Path.DirectorySeparatorChar;
			}
			// The prefix test ignores case, matching how Windows paths compare.
			return _full.StartsWith(_base, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
