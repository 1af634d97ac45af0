/*
 * Applies the forum's business rules as static methods, each of which validates its input and then
 * drives the data-access objects (Setting, Board, Topic, Reply, BoardMember, BoardManager) and the
 * file helpers. Every public method reports through a ref message and a bool: false with a reason
 * when input is rejected or anything throws, and true with a success text otherwise. Changes that
 * span several tables build their DAL objects with one random transaction id and wrap the writes
 * in Utilty.BeginTransaction, CommitTransaction and RollbackTransaction on that id. Static lock
 * objects serialize check-then-write steps within one process.
 */
using System;
using LordaTor;
using LordaTor.DrawingUtility;
using LordaTor.IOUtility;
using LordaTor.TieBa.DAL;
using System.IO;
using Directory = LordaTor.IOUtility.Directory;

namespace LordaTor.TieBa.BLL
{
	/// <summary>
	/// 动作类
	/// </summary>
	public class Action
	{
		/// <summary>
		/// 修改站点设置
		/// </summary>
		public static bool UpdateSetting(ref string message, string physicalApplicationPath, string about, double boardUploadSize, string closeReason, string copyright, string description, bool enableApplyBoardManager, bool enableCreateBoard, string icp, bool isOpened, string keywords, Stream logoStream, double maxUploadImageFileSize, double maxUploadMediaFileSize, double maxUploadOtherFileSize, string siteName, string title, string trackingCodes)
		{
			// Every field is validated and normalized before anything is written, so a rejected
			// value leaves the stored settings untouched. The logo is written last, so it is the
			// only step that can fail after the settings row has already been updated.
			try
			{
				// Required text follows one pattern: reject null, trim, reject blank, then enforce
				// a length limit, each case with its own message.
				if (siteName == null)
				{
					message = "站点名称不能为空";
					return false;
				}

				siteName = siteName.Trim();
				if (siteName == "")
				{
					message = "站点名称不能为空";
					return false;
				}
				// The limit is counted after trimming, so "  abc  " counts as 3 characters.
				if (siteName.Length > 30)
				{
					message = "站点名称不能超过30个字符";
					return false;
				}


				if (title == null)
				{
					message = "首页标题不能为空";
					return false;
				}

				title = title.Trim();
				if (title == "")
				{
					message = "首页标题不能为空";
					return false;
				}
				if (title.Length > 100)
				{
					message = "首页标题不能超过100个字符";
					return false;
				}


				// Optional fields are trimmed, length-checked only when non-blank, and set to null
				// when blank, so blank input for these fields is saved as null rather than as
				// whitespace.
				if (keywords != null)
				{
					keywords = keywords.Trim();
					if (keywords != "")
					{
						if (keywords.Length > 255)
						{
							message = "首页关键字不能超过255个字符";
							return false;
						}
					}
					else
					{
						keywords = null;
					}
				}


				if (description != null)
				{
					description = description.Trim();
					if (description != "")
					{
						if (description.Length > 255)
						{
							message = "首页描述不能超过255个字符";
							return false;
						}
					}
					else
					{
						description = null;
					}
				}


				if (icp != null)
				{
					icp = icp.Trim();
					if (icp != "")
					{
						if (icp.Length > 20)
						{
							message = "备案信息不能超过20个字符";
							return false;
						}
					}
					else
					{
						icp = null;
					}
				}

				if (copyright != null)
				{
					copyright = copyright.Trim();
					if (copyright != "")
					{
						if (copyright.Length > 255)
						{
							message = "版权信息代码不能超过255个字符";
							return false;
						}
					}
					else
					{
						copyright = null;
					}
				}

				// closeReason is not trimmed: only the exact empty string becomes null, and
				// whitespace is kept and counts toward the 255-character limit.
				if (closeReason == "")
				{
					closeReason = null;
				}
				if (closeReason != null && closeReason.Length > 255)
				{
					message = "关闭的原因不能超过255个字符";
					return false;
				}

				// trackingCodes has no length limit here; it is only trimmed and turned into null
				// when blank.
				if (trackingCodes != null)
				{
					trackingCodes = trackingCodes.Trim();
					if (trackingCodes == "")
					{
						trackingCodes = null;
					}
				}

				Setting setting = new Setting();
				// All site settings live in the row with id 1, the same id that UploadBoardFile
				// reads its size limits from.
				setting.Update(1, about, boardUploadSize, closeReason, copyright, description, enableApplyBoardManager, enableCreateBoard, icp, isOpened, keywords, maxUploadImageFileSize, maxUploadMediaFileSize, maxUploadOtherFileSize, siteName, title, trackingCodes);

				// A null or empty stream keeps the current logo. Otherwise the image is scaled by
				// Image.DownSize to 200 by 60 and saved as images\logo.gif under the application
				// path.
				if (logoStream != null && logoStream.Length > 0)
				{

					// The folder is built by plain concatenation, so physicalApplicationPath has
					// to end with a separator.
					string folderPath = physicalApplicationPath + @"images\";
					if (!Directory.Exists(folderPath))
					{
						Directory.Create(folderPath);
					}

					Image.Save(folderPath + "logo.gif", Image.DownSize(logoStream, 200, 60));
				}

				message = "修改成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
			finally
			{
				// The stream is disposed on every exit, validation failures included, so the
				// caller hands it over and must not read it afterwards.
				if (logoStream != null)
				{
					logoStream.Dispose();
				}
			}
		}

		/// <summary>
		/// Both paths are resolved with Path.GetFullPath, which collapses ".." segments, and both
		/// get a trailing separator so that base ...\12 can't match ...\123. Example: base ...\12\
		/// and path ...\12\a\..\..\13 resolve to ...\13\, which doesn't start with ...\12\, so the
		/// result is false. The comparison ignores case, and a path equal to the base returns true.
		/// </summary>
		private static bool IsInFolder(string baseFolderPath, string path)
		{
			string baseFullPath = System.IO.Path.GetFullPath(baseFolderPath);
			if (!baseFullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				baseFullPath += System.IO.Path.DirectorySeparatorChar;
			}
			string fullPath = System.IO.Path.GetFullPath(path);
			if (!fullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				fullPath += System.IO.Path.DirectorySeparatorChar;
			}
			return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Held around the name check and the insert in both AddBoard overloads, so two requests in
		/// this process can't both see a name as free and both add it.
		/// </summary>
		private static object _addBoardLock = new object();

		/// <summary>
		/// Serializes reading the highest floor and inserting the reply in AddReply, so replies to
		/// one topic in this process get distinct, consecutive floors.
		/// </summary>
		private static object _replyLengthLock = new object();

		/// <summary>
		/// 创建贴吧
		/// </summary>
		public static bool AddBoard(ref string message, string author, string boardName)
		{
			try
			{
				if (boardName == null)
				{
					message = "贴吧名称不能为空";
					return false;
				}

				// The name is trimmed before the check and the insert, so " abc" and "abc" count
				// as the same board.
				boardName = boardName.Trim();
				if (boardName == "")
				{
					message = "贴吧名称不能为空";
					return false;
				}
				if (boardName.Length > 30)
				{
					message = "贴吧名称不能超过30个字符";
					return false;
				}

				Board board = new Board();
				lock (_addBoardLock)
				{
					if (board.Exists(boardName))
					{
						message = "贴吧 " + boardName + " 已存在";
						return false;
					}

					// This overload passes true at the flag position where the application
					// overload passes false, and 0 as the last argument where that one passes the
					// user id. All other permission flags start out identical.
					board.Add(author, boardName, DateTime.GetNow(), true, true, true, false, true, true, true, true, true, true, true, true, true, true, true, false, true, true, true, false, false, true, true, false, 0, 0, 0);
				}

				message = "创建成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 申请创建贴吧
		/// </summary>
		public static bool AddBoard(ref string message, string author, string boardName, int userID)
		{
			try
			{
				if (boardName == null)
				{
					message = "贴吧名称不能为空";
					return false;
				}

				boardName = boardName.Trim();
				if (boardName == "")
				{
					message = "贴吧名称不能为空";
					return false;
				}
				if (boardName.Length > 30)
				{
					message = "贴吧名称不能超过30个字符";
					return false;
				}

				Board board = new Board();
				lock (_addBoardLock)
				{
					if (board.Exists(boardName))
					{
						message = "贴吧 " + boardName + " 已存在";
						return false;
					}

					// Same validation and lock as the direct overload. The message tells the user
					// that the board awaits review, which PassBoard completes by setting the
					// passed flag.
					board.Add(author, boardName, DateTime.GetNow(), true, true, true, false, true, true, true, true, true, true, true, true, true, true, true, false, true, true, true, false, false, true, false, false, 0, 0, userID);
				}

				message = "已经提交系统审核,审核通过后即可创建成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过审核贴吧
		/// </summary>
		public static bool PassBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Sets the passed flag on one board. The array overload does the same for a
				// selection in a single call.
				board.UpdateIsPassed(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool PassBoard(ref string message, int[] ids)
		{
			try
			{
				// A null selection is rejected here; an empty array is passed on to the data layer
				// unchanged.
				if (ids == null)
				{
					message = "请先选择要审核的贴吧";
					return false;
				}

				Board board = new Board();
				board.UpdateIsPassed(ids, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核贴吧
		/// </summary>
		public static bool UnPassBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Rejecting an application removes the board row itself rather than flagging it.
				board.Delete(id);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool UnPassBoard(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的贴吧";
					return false;
				}

				Board board = new Board();
				board.Delete(ids);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放贴吧
		/// </summary>
		public static bool OpenBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Opening and closing a board toggle one flag; the topics and replies are left
				// unchanged.
				board.UpdateIsOpened(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭贴吧
		/// </summary>
		public static bool CloseBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateIsOpened(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放贴吧审核主题
		/// </summary>
		public static bool OpenBoardCheckTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Toggles whether new topics in this board wait for review. AddTopic reads this
				// flag, and passed managers of the board skip it.
				board.UpdateIsCheckTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭贴吧审核主题
		/// </summary>
		public static bool CloseBoardCheckTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateIsCheckTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放贴吧审核回复
		/// </summary>
		public static bool OpenBoardCheckReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Toggles whether new replies wait for review. AddReply reads this flag, and
				// passed managers of the board skip it.
				board.UpdateIsCheckReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭贴吧审核回复
		/// </summary>
		public static bool CloseBoardCheckReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateIsCheckReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放贴吧申请吧主
		/// </summary>
		public static bool OpenBoardApplyManager(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Toggles whether users may apply to become managers of this board.
				board.UpdateEnableApplyManager(id, true);


				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭贴吧申请吧主
		/// </summary>
		public static bool CloseBoardApplyManager(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableApplyManager(id, false);


				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放匿名用户发表主题
		/// </summary>
		public static bool OpenBoardGuestAddTopic(ref string message, int id)
		{
			try
			{
				// Opening a right for guests also opens it for users and members, which keeps the
				// rule that whatever guests may do, users may do, and whatever users may do,
				// members may do. Each flag is written by a separate call with no transaction, so
				// if one call throws, the flags already written stay changed and false is
				// returned.
				Board board = new Board();
				board.UpdateEnableMemberAddTopic(id, true);
				board.UpdateEnableUserAddTopic(id, true);
				board.UpdateEnableGuestAddTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户发表主题
		/// </summary>
		public static bool CloseBoardGuestAddTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Closing a right for guests alone can't break the rule, because users and members
				// may hold more than guests.
				board.UpdateEnableGuestAddTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放匿名用户回复
		/// </summary>
		public static bool OpenBoardGuestAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Replying needs the topic to be visible, so the view-topic flags are opened
				// alongside the reply flags at every level.
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberAddReply(id, true);
				board.UpdateEnableUserViewTopic(id, true);
				board.UpdateEnableUserAddReply(id, true);
				board.UpdateEnableGuestViewTopic(id, true);
				board.UpdateEnableGuestAddReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户回复
		/// </summary>
		public static bool CloseBoardGuestAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestAddReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放匿名用户上传文件
		/// </summary>
		public static bool OpenBoardGuestUploadFile(ref string message, int id)
		{
			try
			{
				// Upload rights cascade the same way: guest implies user, and user implies member.
				Board board = new Board();
				board.UpdateEnableMemberUploadFile(id, true);
				board.UpdateEnableUserUploadFile(id, true);
				board.UpdateEnableGuestUploadFile(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户上传文件
		/// </summary>
		public static bool CloseBoardGuestUploadFile(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestUploadFile(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放匿名用户查看会员个人资料
		/// </summary>
		public static bool OpenBoardGuestViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Viewing member profiles follows the same guest, user and member cascade.
				board.UpdateEnableMemberViewMember(id, true);
				board.UpdateEnableUserViewMember(id, true);
				board.UpdateEnableGuestViewMember(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户查看会员个人资料
		/// </summary>
		public static bool CloseBoardGuestViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestViewMember(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放匿名用户查看主题
		/// </summary>
		public static bool OpenBoardGuestViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableUserViewTopic(id, true);
				board.UpdateEnableGuestViewTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户查看主题
		/// </summary>
		public static bool CloseBoardGuestViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				//先要关闭回复
				board.UpdateEnableGuestAddReply(id, false);
				// Reply rights are closed before the view-topic flag they depend on, and
				// view-reply goes too, so guests keep no right that needs a visible topic.
				board.UpdateEnableGuestViewReply(id, false);
				board.UpdateEnableGuestViewTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放匿名用户查看回复
		/// </summary>
		public static bool OpenBoardGuestViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Viewing replies needs the topic to be visible, so both flags open at the member,
				// user and guest levels.
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberViewReply(id, true);
				board.UpdateEnableUserViewTopic(id, true);
				board.UpdateEnableUserViewReply(id, true);
				board.UpdateEnableGuestViewTopic(id, true);
				board.UpdateEnableGuestViewReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭匿名用户查看回复
		/// </summary>
		public static bool CloseBoardGuestViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestViewReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放会员发表主题
		/// </summary>
		public static bool OpenBoardUserAddTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// A grant at user level also opens the member level; guests are unaffected.
				board.UpdateEnableMemberAddTopic(id, true);
				board.UpdateEnableUserAddTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员发表主题
		/// </summary>
		public static bool CloseBoardUserAddTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Closing a right for users also closes it for guests, so guests never keep a
				// right that users have lost.
				board.UpdateEnableGuestAddTopic(id, false);
				board.UpdateEnableUserAddTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员回复
		/// </summary>
		public static bool OpenBoardUserAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// As with guests, the view-topic flag is opened together with the reply flag at
				// the user and member levels.
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberAddReply(id, true);
				board.UpdateEnableUserViewTopic(id, true);
				board.UpdateEnableUserAddReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员回复
		/// </summary>
		public static bool CloseBoardUserAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestAddReply(id, false);
				board.UpdateEnableUserAddReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员上传文件
		/// </summary>
		public static bool OpenBoardUserUploadFile(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberUploadFile(id, true);
				board.UpdateEnableUserUploadFile(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员上传文件
		/// </summary>
		public static bool CloseBoardUserUploadFile(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Guests lose uploads along with users, keeping guests at or below the user level.
				board.UpdateEnableGuestUploadFile(id, false);
				board.UpdateEnableUserUploadFile(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员查看其他会员个人资料
		/// </summary>
		public static bool OpenBoardUserViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewMember(id, true);
				board.UpdateEnableUserViewMember(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看其他会员个人资料
		/// </summary>
		public static bool CloseBoardUserViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableGuestViewMember(id, false);
				board.UpdateEnableUserViewMember(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放会员查看主题
		/// </summary>
		public static bool OpenBoardUserViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableUserViewTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看主题
		/// </summary>
		public static bool CloseBoardUserViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				//先要关闭回复
				board.UpdateEnableGuestAddReply(id, false);
				// Guest flags are closed before user flags, and at each level the reply rights are
				// closed before the view-topic flag.
				board.UpdateEnableGuestViewReply(id, false);
				board.UpdateEnableGuestViewTopic(id, false);
				board.UpdateEnableUserAddReply(id, false);
				board.UpdateEnableUserViewReply(id, false);
				board.UpdateEnableUserViewTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放会员查看回复
		/// </summary>
		public static bool OpenBoardUserViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberViewReply(id, true);
				board.UpdateEnableUserViewTopic(id, true);
				board.UpdateEnableUserViewReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看回复
		/// </summary>
		public static bool CloseBoardUserViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Closing view-reply for users closes it for guests first.
				board.UpdateEnableGuestViewReply(id, false);
				board.UpdateEnableUserViewReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员发表主题
		/// </summary>
		public static bool OpenBoardMemberAddTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Opening at member level needs no cascade, because the rule only requires members
				// to have at least what users have.
				board.UpdateEnableMemberAddTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员发表主题
		/// </summary>
		public static bool CloseBoardMemberAddTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Closing at member level closes all three levels, starting with guests.
				board.UpdateEnableGuestAddTopic(id, false);
				board.UpdateEnableUserAddTopic(id, false);
				board.UpdateEnableMemberAddTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员回复
		/// </summary>
		public static bool OpenBoardMemberAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberAddReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员回复
		/// </summary>
		public static bool CloseBoardMemberAddReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Reply rights are closed at the guest, user and member levels, in that order.
				board.UpdateEnableGuestAddReply(id, false);
				board.UpdateEnableUserAddReply(id, false);
				board.UpdateEnableMemberAddReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员上传文件
		/// </summary>
		public static bool OpenBoardMemberUploadFile(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberUploadFile(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员上传文件
		/// </summary>
		public static bool CloseBoardMemberUploadFile(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Upload rights are closed at every level, guests first.
				board.UpdateEnableGuestUploadFile(id, false);
				board.UpdateEnableUserUploadFile(id, false);
				board.UpdateEnableMemberUploadFile(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员查看会员个人资料
		/// </summary>
		public static bool OpenBoardMemberViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewMember(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看会员个人资料
		/// </summary>
		public static bool CloseBoardMemberViewMember(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Profile viewing is closed at every level, guests first.
				board.UpdateEnableGuestViewMember(id, false);
				board.UpdateEnableUserViewMember(id, false);
				board.UpdateEnableMemberViewMember(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放会员查看主题
		/// </summary>
		public static bool OpenBoardMemberViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateEnableMemberViewTopic(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看主题
		/// </summary>
		public static bool CloseBoardMemberViewTopic(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				//先要关闭回复
				board.UpdateEnableGuestAddReply(id, false);
				// This is the full teardown: for guests, then users, then members, reply rights go
				// before view-reply and view-topic.
				board.UpdateEnableGuestViewReply(id, false);
				board.UpdateEnableGuestViewTopic(id, false);
				board.UpdateEnableUserAddReply(id, false);
				board.UpdateEnableUserViewReply(id, false);
				board.UpdateEnableUserViewTopic(id, false);
				board.UpdateEnableMemberAddReply(id, false);
				board.UpdateEnableMemberViewReply(id, false);
				board.UpdateEnableMemberViewTopic(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 开放会员查看回复
		/// </summary>
		public static bool OpenBoardMemberViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Opening view-reply for members opens view-topic first, the flag it depends on.
				board.UpdateEnableMemberViewTopic(id, true);
				board.UpdateEnableMemberViewReply(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭会员查看回复
		/// </summary>
		public static bool CloseBoardMemberViewReply(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Closing view-reply at member level closes it for guests and users as well.
				board.UpdateEnableGuestViewReply(id, false);
				board.UpdateEnableUserViewReply(id, false);
				board.UpdateEnableMemberViewReply(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 推荐贴吧
		/// </summary>
		public static bool RecommendBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				// Marks one board as recommended; CancelRecommendBoard clears the flag.
				board.UpdateIsRecommended(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 取消推荐贴吧
		/// </summary>
		public static bool CancelRecommendBoard(ref string message, int id)
		{
			try
			{
				Board board = new Board();
				board.UpdateIsRecommended(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 删除贴吧
		/// </summary>
		public static bool DeleteBoard(ref string message, int id)
		{
			// One random id ties the five DAL objects to the transaction opened below, so every
			// delete from replies to the board row commits or rolls back together.
			int transactionID = Random.Next(1, Int32.MaxValue);

			try
			{
				Reply reply = new Reply(transactionID);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				BoardMember boardMember = new BoardMember(transactionID);
				BoardManager boardManager = new BoardManager(transactionID);
				Board board = new Board(transactionID);

				Utilty.BeginTransaction(transactionID);

				// Rows go children first: replies, then topics, then memberships, then managers,
				// and finally the board.
				reply.DeleteByBoardID(id);

				// For each topic id that GetIDs returns, the range from the rank after that
				// topic's rank up to the current maximum is passed to DecTopNumber, the same
				// gap-closing step that CancelTopicTopNumber uses.
				int[] topIDs = topic.GetIDs(id, 2000000000);
				if (topIDs != null)
				{
					for (int i = 0; i < topIDs.Length; i++)
					{
						int order = topic.GetTopNumber(topIDs[i]);
						if (topic.ExistsTopNumber(2000000000))
						{
							topic.DecTopNumber(order + 1, topic.GetMaxTopNumber(2000000000));
						}
					}

				}
				topic.DeleteByBoardID(id);

				boardMember.DeleteByBoardID(id);

				boardManager.DeleteByBoardID(id);

				board.Delete(id);

				Utilty.CommitTransaction(transactionID);

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				// Rollback undoes every delete made under transactionID, including those that came
				// before the failing step.
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// Serializes the per-board pin-rank methods (SetTopicBoardTopNumber through
		/// DecTopicBoardTopNumber), which read a maximum or a neighbour's rank and then write based
		/// on it.
		/// </summary>
		private static object _setBoardTopNumberLock = new object();

		/// <summary>
		/// 添加吧主
		/// </summary>
		public static bool AddBoardManager(ref string message, int boardID, int userID, string userName)
		{
			try
			{
				BoardManager boardManager = new BoardManager();
				// Any earlier row for this user and board, whether pending or passed, is removed
				// first, so adding never leaves a second row beside an earlier application.
				boardManager.Delete(boardID, userID);

				// The admin-added manager is stored as passed with empty content and the current
				// time.
				boardManager.Add(boardID, "", DateTime.GetNow(), true, userID, userName);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Stores a pending manager application. A user who already has any row for the board is
		/// turned away, with a message saying whether they are a manager already or still waiting.
		/// </summary>
		public static bool ApplyBoardManager(ref string message, int boardID, string content, int userID, string userName)
		{
			try
			{
				if (content == null)
				{
					message = "申请感言不能为空";
					return false;
				}

				// Blankness is tested on the trimmed text, but the 100-character limit applies to
				// the untrimmed content, and the untrimmed content is what gets stored.
				if (content.Trim() == "")
				{
					message = "申请感言不能为空";
					return false;
				}
				if (content.Length > 100)
				{
					message = "申请感言不能超过100个字符";
					return false;
				}


				BoardManager boardManager = new BoardManager();
				if (boardManager.Exists(boardID, userID))
				{
					if (boardManager.GetIsPassed(boardID, userID))
					{
						message = "您之前已经是该吧吧主,无需再申请";
						return false;
					}
					else
					{
						message = "您之前已申请过,无需再申请";
						return false;
					}
				}

				// The false argument files the application as unapproved; PassBoardManager later
				// sets the passed flag by row id.
				boardManager.Add(boardID, content, DateTime.GetNow(), false, userID, userName);

				message = "已提交申请";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过吧主申请
		/// </summary>
		public static bool PassBoardManager(ref string message, int id)
		{
			try
			{
				BoardManager boardManager = new BoardManager();
				boardManager.UpdateIsPassed(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool PassBoardManager(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的吧主申请";
					return false;
				}

				BoardManager boardManager = new BoardManager();
				boardManager.UpdateIsPassed(ids, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核吧主
		/// </summary>
		public static bool UnPassBoardManager(ref string message, int id)
		{
			try
			{
				BoardManager boardManager = new BoardManager();
				// Rejecting deletes the application row. DeleteBoardManager makes the same call to
				// remove an approved manager.
				boardManager.Delete(id);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool UnPassBoardManager(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的吧主申请";
					return false;
				}

				BoardManager boardManager = new BoardManager();
				boardManager.Delete(ids);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 删除吧主
		/// </summary>
		public static bool DeleteBoardManager(ref string message, int id)
		{
			try
			{
				BoardManager boardManager = new BoardManager();
				boardManager.Delete(id);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 申请会员
		/// </summary>
		public static bool ApplyBoardMember(ref string message, int boardID, string content, int userID, string userName)
		{
			try
			{
				if (content == null)
				{
					message = "申请附言不能为空";
					return false;
				}

				// Same rules as a manager application: a blank check on the trimmed text, a
				// 100-character limit on the raw text, and one row per user and board.
				if (content.Trim() == "")
				{
					message = "申请附言不能为空";
					return false;
				}
				if (content.Length > 100)
				{
					message = "申请附言不能超过100个字符";
					return false;
				}


				BoardMember boardMember = new BoardMember();
				if (boardMember.Exists(boardID, userID))
				{
					if (boardMember.GetIsPassed(boardID, userID))
					{
						message = "您之前已经是该吧会员,无需再申请加入";
						return false;
					}
					else
					{
						message = "您之前已申请过,无需再申请";
						return false;
					}
				}

				boardMember.Add(boardID, content, DateTime.GetNow(), false, userID, userName);

				message = "已提交申请";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过会员申请
		/// </summary>
		public static bool PassBoardMember(ref string message, int id)
		{
			try
			{
				BoardMember boardMember = new BoardMember();
				// Approval sets the passed flag that ApplyBoardMember reads to tell members apart
				// from pending applicants.
				boardMember.UpdateIsPassed(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过会员申请
		/// </summary>
		public static bool PassBoardMember(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的会员申请";
					return false;
				}

				BoardMember boardMember = new BoardMember();
				boardMember.UpdateIsPassed(ids, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核会员
		/// </summary>
		public static bool UnPassBoardMember(ref string message, int id)
		{
			try
			{
				BoardMember boardMember = new BoardMember();
				// Rejection deletes the row by its id, so the user may apply again afterwards.
				boardMember.Delete(id);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}
		public static bool UnPassBoardMember(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的会员申请";
					return false;
				}

				BoardMember boardMember = new BoardMember();
				boardMember.Delete(ids);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 删除会员
		/// </summary>
		public static bool DeleteBoardMember(ref string message, int boardID, int userID)
		{
			try
			{
				BoardMember boardMember = new BoardMember();
				// Removes by board and user rather than by row id, unlike UnPassBoardMember.
				boardMember.Delete(boardID, userID);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 新建贴吧目录
		/// </summary>
		public static bool AddBoardDirectory(ref string message, string physicalApplicationPath, int boardID, string path, string directoryName)
		{
			try
			{
				if (directoryName == null)
				{
					message = "目录名称不能为空";
					return true;
				}

				directoryName = directoryName.Trim();
				if (directoryName == "")
				{
					message = "目录名称不能为空";
					return true;
				}

				// "icon" is reserved because UploadBoardFile keeps image thumbnails in an icon
				// subfolder. ToLower makes "Icon" and "ICON" match too.
				if (directoryName.ToLower() == "icon")
				{
					message = @"icon是系统关键字,不能使用";
					return false;
				}


				Board board = new Board();
				// A board's files live under upload\<year>\<month>-<day>\<boardID>\, built from
				// its creation date, with month and day not zero-padded (month 3, day 5 gives
				// "3-5"). A null date makes .Value throw, and the catch turns that into false.
				DateTime? createDate = board.GetCreateDate(boardID);
				string boardFolderPath = physicalApplicationPath + @"upload\" + createDate.Value.Year + @"\" + createDate.Value.Month + @"-" + createDate.Value.Day + @"\" + boardID + @"\";
				string uploadFolderPath = boardFolderPath;
				if (!string.IsNullOrEmpty(path))
				{
					// The client-relative path may use '/'; it is converted to '\' before the
					// containment check.
					uploadFolderPath += path.Replace(@"/", @"\");
				}

				// The requested path must resolve inside the board folder, which rules out ".."
				// segments that climb out of it.
				if (!IsInFolder(boardFolderPath, uploadFolderPath))
				{
					message = "路径含有非法字符";
					return false;
				}

				// This is checked separately because a directory name such as "..\.." could escape
				// even when the path alone stays inside.
				if (!IsInFolder(boardFolderPath, uploadFolderPath + directoryName))
				{
					message = "目录名称含有非法字符";
					return false;
				}

				if (!Directory.Exists(uploadFolderPath))
				{
					Directory.Create(uploadFolderPath);
				}

				// An existing directory is reported by name and not recreated.
				if (Directory.Exists(uploadFolderPath + directoryName))
				{
					message = "目录 " + directoryName + " 已存在";
					return true;
				}

				Directory.Create(uploadFolderPath + directoryName);
				message = "新建目录成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 上传贴吧附件
		/// </summary>
		public static bool UploadBoardFile(ref string message, string physicalApplicationPath, int boardID, string path, string fileName, bool isKeepOriginalName, bool enableRewrite, Stream stream)
		{
			try
			{
				// The stream is disposed in finally on every exit, including this early return.
				if (stream == null || stream.Length == 0)
				{
					message = "请先选择要上传的文件";
					return false;
				}

				Board board = new Board();
				DateTime? createDate = board.GetCreateDate(boardID);
				string boardFolderPath = physicalApplicationPath + @"upload\" + createDate.Value.Year + @"\" + createDate.Value.Month + @"-" + createDate.Value.Day + @"\" + boardID + @"\";
				string uploadFolderPath = boardFolderPath;
				if (!string.IsNullOrEmpty(path))
				{
					uploadFolderPath += path.Replace(@"/", @"\");
				}

				if (!IsInFolder(boardFolderPath, uploadFolderPath))
				{
					message = "路径含有非法字符";
					return false;
				}

				// The target folder is created on demand, so a path that passes the check but
				// doesn't exist yet is accepted.
				if (!Directory.Exists(uploadFolderPath))
				{
					Directory.Create(uploadFolderPath);
				}


				Setting setting = new Setting();
				// Lowercasing makes the extension checks case-insensitive, and it also lowercases
				// the stored name when the original is kept. A null fileName throws here and ends
				// in the catch.
				fileName = fileName.ToLower();
				// Each extension group has its own limit from settings row 1, given in kilobytes.
				// With a limit of 500, an image of 512000 bytes passes and one of 512001 bytes
				// fails. Any extension outside the three lists is refused.
				if (fileName.EndsWith(".gif") || fileName.EndsWith(".jpg") || fileName.EndsWith(".jpeg") || fileName.EndsWith(".bmp") || fileName.EndsWith(".png"))
				{
					double maxSize = setting.GetMaxUploadImageFileSize(1);
					if (stream.Length > maxSize * 1024)
					{
						message = "上传失败,上传的图片文件不能大于" + maxSize + "K";
						return false;
					}

				}
				else if (fileName.EndsWith(".swf") || fileName.EndsWith(".asf") || fileName.EndsWith(".wmv") || fileName.EndsWith(".mpeg") || fileName.EndsWith(".wma") || fileName.EndsWith(".mp3"))
				{
					double maxSize = setting.GetMaxUploadMediaFileSize(1);
					if (stream.Length > maxSize * 1024)
					{
						message = "上传失败,上传的音频/视频文件不能大于" + maxSize + "K";
						return false;
					}
				}
				else if (fileName.EndsWith(".zip") || fileName.EndsWith(".rar") || fileName.EndsWith(".shtml") || fileName.EndsWith(".html") || fileName.EndsWith(".htm") || fileName.EndsWith(".txt") || fileName.EndsWith(".doc") || fileName.EndsWith(".xls"))
				{
					double maxSize = setting.GetMaxUploadOtherFileSize(1);
					if (stream.Length > maxSize * 1024)
					{
						message = "上传失败,上传的文件不能大于" + maxSize + "K";
						return false;
					}
				}
				else
				{
					message = "上传失败,请选择类型正确的文件";
					return false;
				}

				// The new file's size is added to the size that Directory.GetSize reports for the
				// target folder, and the sum is compared in megabytes (1048576 bytes each). For
				// example, 9.5 MB used plus a 1 MB file gives 10.5, which fails against a limit of
				// 10.
				long boardSize = Directory.GetSize(uploadFolderPath, false);
				double maxBoardSize = setting.GetBoardUploadSize(1);
				if ((boardSize + stream.Length) / 1048576d > maxBoardSize)
				{
					message = "上传失败,文件空间不足";
					return false;
				}


				// Keeping the original name refuses to overwrite an existing file. Otherwise a
				// fresh name is built from timestamp parts and a random number, and only the
				// extension is kept.
				if (isKeepOriginalName)
				{
					if (LordaTor.IOUtility.File.Exists(uploadFolderPath + fileName))
					{
						message = "文件 " + fileName + " 已存在";
						return false;
					}
				}
				else
				{
					DateTime now = DateTime.GetNow();
					// The extension is taken from the last '.', which the extension checks above
					// guarantee exists; for example, photo.x.jpg keeps ".jpg".
					fileName = now.GetYear(4) + now.GetMonth(2) + now.GetDay(2) + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3) + "_" + Random.Next(1, Int32.MaxValue) + fileName.Substring(fileName.LastIndexOf("."));
				}

				// The final name is checked against both the upload folder and its icon subfolder,
				// since images are written to both places. A name whose separators or ".." lead
				// out of either folder is refused.
				if (!IsInFolder(uploadFolderPath, uploadFolderPath + fileName) || !IsInFolder(uploadFolderPath + @"icon\", uploadFolderPath + @"icon\" + fileName))
				{
					message = "文件名含有非法字符";
					return false;
				}

				if (fileName.EndsWith(".gif") || fileName.EndsWith(".jpg") || fileName.EndsWith(".jpeg") || fileName.EndsWith(".bmp") || fileName.EndsWith(".png"))
				{
					if (!Directory.Exists(uploadFolderPath + @"icon\"))
					{
						Directory.Create(uploadFolderPath + @"icon\");
					}

					// The thumbnail is made first: Image.DownSize scales the stream to 100 by 100,
					// and the result is saved under icon\ with the same name. The full file is
					// then written from the same stream.
					Image.Save(uploadFolderPath + @"icon\" + fileName, Image.DownSize(stream, 100, 100));
				}

				// The full-size file goes into the upload folder itself, beside its icon\ copy,
				// which is where DeleteBoardFile looks for both.
				LordaTor.IOUtility.File.Write(uploadFolderPath + fileName, false, stream);


				message = "上传成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}
		}

		/// <summary>
		/// 删除贴吧附件
		/// </summary>
		public static bool DeleteBoardFile(ref string message, string physicalApplicationPath, int boardID, string path, string[] names)
		{
			try
			{
				// names are relative to path. An entry ending in '/' is a directory; anything else
				// is a file.
				if (names == null)
				{
					message = "请先选择要删除的文件或目录";
					return false;
				}


				Board board = new Board();
				DateTime? createDate = board.GetCreateDate(boardID);
				string boardFolderPath = physicalApplicationPath + @"upload\" + createDate.Value.Year + @"\" + createDate.Value.Month + @"-" + createDate.Value.Day + @"\" + boardID + @"\";
				string uploadFolderPath = boardFolderPath;
				if (!string.IsNullOrEmpty(path))
				{
					uploadFolderPath += path.Replace(@"/", @"\");
				}

				if (!IsInFolder(boardFolderPath, uploadFolderPath))
				{
					message = "路径含有非法字符";
					return false;
				}

				// A missing folder means there is nothing to delete, so true is returned and
				// message is left unchanged.
				if (!Directory.Exists(uploadFolderPath))
				{
					return true;
				}

				// All names are validated before anything is deleted, so one bad name leaves every
				// file in place.
				for (int i = 0; i < names.Length; i++)
				{
					// Each name is checked both as given and under icon\, since deleting an image
					// also removes its thumbnail there.
					if (!IsInFolder(boardFolderPath, uploadFolderPath + names[i].Replace("/", "\\")) || !IsInFolder(boardFolderPath, uploadFolderPath + @"icon\" + names[i].Replace("/", "\\")))
					{
						message = "文件名含有非法字符";
						return false;
					}
				}

				for (int i = 0; i < names.Length; i++)
				{
					// The last character decides the kind of entry. An empty name throws
					// IndexOutOfRangeException here, and the catch reports it after any earlier
					// deletions in this loop have already happened.
					if (names[i][names[i].Length - 1] == '/')
					{
						Directory.Delete(uploadFolderPath + names[i].Replace("/", "\\"));
					}
					else
					{
						string name = names[i].ToLower();
						// Image thumbnails are removed only if they exist; the main file is
						// deleted in every case.
						if (name.EndsWith(".gif") || name.EndsWith(".jpg") || name.EndsWith(".jpeg") || name.EndsWith(".bmp") || name.EndsWith(".png"))
						{
							if (LordaTor.IOUtility.File.Exists(uploadFolderPath + @"icon\" + names[i]))
							{
								LordaTor.IOUtility.File.Delete(uploadFolderPath + @"icon\" + names[i]);
							}
						}
						LordaTor.IOUtility.File.Delete(uploadFolderPath + names[i]);
					}
				}

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 添加主题
		/// </summary>
		public static bool AddTopic(ref string message, string author, int boardID, string content, string imageUrl, string linkUrl, string mediaUrl, string title, int userID)
		{
			// Board settings and manager status are read before BeginTransaction. Only the topic
			// insert, the first reply and the counter updates run inside the transaction.
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (title == null)
				{
					message = "标题不能为空";
					return false;
				}

				title = title.Trim();
				if (title == "")
				{
					message = "标题不能为空";
					return false;
				}
				// The 40-character title limit is applied after trimming.
				if (title.Length > 40)
				{
					message = "标题不能超过40个字符";
					return false;
				}



				if (content != null)
				{
					// Whitespace-only content becomes null. The 2000-character limit counts the
					// untrimmed text, which is what gets stored.
					if (content.Trim() != "")
					{
						if (content.Length > 2000)
						{
							message = "内容不能超过2000个字符";
							return false;
						}
					}
					else
					{
						content = null;

					}
				}

				bool containLinkUrl = true;
				if (linkUrl != null)
				{
					linkUrl = linkUrl.Trim();
					if (linkUrl != "")
					{
						if (linkUrl.Length > 255)
						{
							message = "链接地址不能超过255个字符";
							return false;
						}
						// A non-blank URL has to pass either Validator.IsUrl or Validator.IsPath.
						if (!Validator.IsUrl(linkUrl) && !Validator.IsPath(linkUrl))
						{
							message = "链接地址含有非法字符";
							return false;
						}
					}
					else
					{
						linkUrl = null;
						containLinkUrl = false;
					}
				}


				bool containImageUrl = true;

				if (imageUrl != null)
				{
					imageUrl = imageUrl.Trim();
					if (imageUrl != "")
					{
						if (imageUrl.Length > 255)
						{
							message = "图片地址不能超过255个字符";
							return false;
						}
						if (!Validator.IsUrl(imageUrl) && !Validator.IsPath(imageUrl))
						{
							message = "图片地址含有非法字符";
							return false;
						}
					}
					else
					{
						imageUrl = null;
						containImageUrl = false;
					}
				}


				bool containMediaUrl = true;

				if (mediaUrl != null)
				{
					mediaUrl = mediaUrl.Trim();
					if (mediaUrl != "")
					{
						if (mediaUrl.Length > 255)
						{
							message = "音频视频地址不能超过255个字符";
							return false;
						}
						if (!Validator.IsUrl(mediaUrl) && !Validator.IsPath(mediaUrl))
						{
							message = "音频视频地址含有非法字符";
							return false;
						}
					}
					else
					{
						mediaUrl = null;
						containMediaUrl = false;
					}
				}

				Board board = new Board(transactionID);
				// Boards that review topics still let approved managers post directly: the check
				// is switched off when the author has a manager row for this board with the passed
				// flag set.
				bool isCheckTopic = board.GetIsCheckTopic(boardID);
				if (isCheckTopic)
				{
					// This BoardManager is built without transactionID, so its reads run outside
					// the transaction.
					BoardManager boardManager = new BoardManager();
					if (boardManager.Exists(boardID, userID))
					{
						if (boardManager.GetIsPassed(boardID, userID))
						{
							isCheckTopic = false;
						}
					}
				}

				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Reply reply = new Reply(transactionID);
				DateTime now = DateTime.GetNow();

				Utilty.BeginTransaction(transactionID);
				if (isCheckTopic)
				{
					// The topic is stored together with its body as reply floor 1, and
					// Int32.MaxValue fills both rank positions, the unranked value that the rank
					// methods test for. This branch differs from the one below only in one topic
					// flag, the reply flag, and in leaving the board counters for PassTopic.
					int topicID = topic.Add(author, boardID, Int32.MaxValue, containImageUrl, containLinkUrl, containMediaUrl, now, 0, imageUrl, false, true, false, false, author, now, userID, 0, title, Int32.MaxValue, userID);
					reply.Add(author, boardID, content, now, 1, imageUrl, true, false, linkUrl, mediaUrl, topicID, userID);
					Utilty.CommitTransaction(transactionID);

					message = "发表成功,待管理员审核";
				}
				else
				{
					int topicID = topic.Add(author, boardID, Int32.MaxValue, containImageUrl, containLinkUrl, containMediaUrl, now, 0, imageUrl, false, true, true, false, author, now, userID, 0, title, Int32.MaxValue, userID);
					reply.Add(author, boardID, content, now, 1, imageUrl, true, true, linkUrl, mediaUrl, topicID, userID);
					// A published topic counts as one topic and one reply, because its body is
					// stored as reply floor 1.
					board.UpdateTopicCount(boardID, 1);
					board.UpdateReplyCount(boardID, 1);
					Utilty.CommitTransaction(transactionID);
					message = "发表成功";
				}
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Serializes the site-wide rank methods, which read the current maximum or a neighbour's
		/// rank and then write based on it. Without it, two callers in this process could both take
		/// max+1.
		/// </summary>
		private static object _setTopNumberLock = new object();

		/// <summary>
		/// 设置加入看点
		/// </summary>
		public static bool SetTopicTopNumber(ref string message, int id)
		{
			// Only an unranked topic (Int32.MaxValue) gets a rank: it is placed after the current
			// maximum, or given 1 when no ranks exist. An already ranked topic is left as it is,
			// and success is still reported.
			lock (_setTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
					int topNumber = topic.GetTopNumber(id);
					if (topNumber == Int32.MaxValue)
					{
						if (topic.ExistsTopNumber(2000000000))
						{
							int maxTopNumber = topic.GetMaxTopNumber(2000000000);
							// 2000000000 is the highest rank handed out and the same bound that is
							// passed to ExistsTopNumber and GetMaxTopNumber, so the list is full
							// once the maximum reaches it.
							if (maxTopNumber == 2000000000)
							{
								message = "贴吧看点序号已满,不能再添加看点";
								return false;
							}

							topic.UpdateTopNumber(id, maxTopNumber + 1);
						}
						else
						{
							topic.UpdateTopNumber(id, 1);
						}
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					message = ex.Message;
					return false;
				}

			}
		}


		/// <summary>
		/// 取消看点
		/// </summary>
		public static bool CancelTopicTopNumber(ref string message, int id)
		{
			// The random transaction id is drawn before the lock, but the transaction itself opens
			// only when the topic is ranked.
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int topNumber = topic.GetTopNumber(id);

					// Ranks from 1 to 2000000000 count as set. Example: with ranks 1 to 5,
					// cancelling rank 3 marks the topic Int32.MaxValue and passes the range 4 to 5
					// to DecTopNumber, so those topics become 3 and 4.
					if (topNumber <= 2000000000)
					{
						Utilty.BeginTransaction(transactionID);
						topic.UpdateTopNumber(id, Int32.MaxValue);
						if (topic.ExistsTopNumber(2000000000))
						{
							topic.DecTopNumber(topNumber + 1, topic.GetMaxTopNumber(2000000000));
						}
						Utilty.CommitTransaction(transactionID);
					}
					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}


		/// <summary>
		/// 贴吧看点序号后移
		/// </summary>
		public static bool IncTopicTopNumber(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int topNumber = topic.GetTopNumber(id);

					// Moving back swaps the topic with its neighbour: the topic at rank+1 is
					// decremented and this one incremented, so ranks 2 and 3 trade places. The
					// last ranked topic refuses to move.
					if (topNumber <= 2000000000)
					{
						if (topic.ExistsTopNumber(2000000000))
						{
							int maxTopNumber = topic.GetMaxTopNumber(2000000000);
							if (topNumber == maxTopNumber)
							{
								message = "已经到达最后面";
								return false;
							}

							Utilty.BeginTransaction(transactionID);
							// GetID finds the neighbour before either write. Between the two calls
							// both topics hold the same rank, and the transaction makes the pair
							// commit together.
							topic.DecTopNumber(topic.GetID(topNumber + 1));
							topic.IncTopNumber(id);
							Utilty.CommitTransaction(transactionID);

						}
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}

		/// <summary>
		/// 贴吧看点序号前移
		/// </summary>
		public static bool DecTopicTopNumber(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int topNumber = topic.GetTopNumber(id);

					// Rank 1 can't move forward. Otherwise the topic at rank-1 is incremented and
					// this one decremented, so rank 4 and the topic at 3 trade places. An unranked
					// topic falls through, and success is reported with no change.
					if (topNumber == 1)
					{
						message = "已经到达最前面";
						return false;
					}

					if (topNumber <= 2000000000)
					{
						Utilty.BeginTransaction(transactionID);
						topic.IncTopNumber(topic.GetID(topNumber - 1));
						topic.DecTopNumber(id);
						Utilty.CommitTransaction(transactionID);
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}


		/// <summary>
		/// 设置置顶
		/// </summary>
		public static bool SetTopicBoardTopNumber(ref string message, int id)
		{
			lock (_setBoardTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
					// Same scheme as the site-wide ranks, but counted within the topic's board:
					// ExistsBoardTopNumber and GetMaxBoardTopNumber take the boardID, so each
					// board numbers its pinned topics from 1.
					int boardID = topic.GetBoardID(id);
					int topNumber = topic.GetBoardTopNumber(id);
					if (topNumber == Int32.MaxValue)
					{
						if (topic.ExistsBoardTopNumber(boardID, 2000000000))
						{
							int maxTopNumber = topic.GetMaxBoardTopNumber(boardID, 2000000000);
							if (maxTopNumber == 2000000000)
							{
								message = "本吧置顶序号已满,不能再顶置";
								return false;
							}

							topic.UpdateBoardTopNumber(id, maxTopNumber + 1);
						}
						else
						{
							topic.UpdateBoardTopNumber(id, 1);
						}
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					message = ex.Message;
					return false;
				}
			}
		}

		/// <summary>
		/// 取消置顶
		/// </summary>
		public static bool CancelTopicBoardTopNumber(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setBoardTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int boardID = topic.GetBoardID(id);
					int topNumber = topic.GetBoardTopNumber(id);

					if (topNumber <= 2000000000)
					{
						Utilty.BeginTransaction(transactionID);
						topic.UpdateBoardTopNumber(id, Int32.MaxValue);
						if (topic.ExistsBoardTopNumber(boardID, 2000000000))
						{
							// Closes the gap within this board only. For example, with pinned
							// ranks 1 to 4 in board 7, cancelling rank 2 passes 3 to 4 for board
							// 7.
							topic.DecBoardTopNumber(boardID, topNumber + 1, topic.GetMaxBoardTopNumber(boardID, 2000000000));
						}
						Utilty.CommitTransaction(transactionID);
					}
					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}


		/// <summary>
		/// 置顶序号后移
		/// </summary>
		public static bool IncTopicBoardTopNumber(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setBoardTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int boardID = topic.GetBoardID(id);
					int topNumber = topic.GetBoardTopNumber(id);

					if (topNumber <= 2000000000)
					{
						if (topic.ExistsBoardTopNumber(boardID, 2000000000))
						{
							int maxTopNumber = topic.GetMaxBoardTopNumber(boardID, 2000000000);
							if (topNumber == maxTopNumber)
							{
								message = "已经到达置顶的最后面";
								return false;
							}

							Utilty.BeginTransaction(transactionID);
							// GetID takes the board id here as well, so the neighbour is found
							// within the same board.
							topic.DecBoardTopNumber(topic.GetID(boardID, topNumber + 1));
							topic.IncBoardTopNumber(id);
							Utilty.CommitTransaction(transactionID);

						}
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}

		/// <summary>
		/// 置顶序号前移
		/// </summary>
		public static bool DecTopicBoardTopNumber(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			lock (_setBoardTopNumberLock)
			{
				try
				{
					LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
					int boardID = topic.GetBoardID(id);
					int topNumber = topic.GetBoardTopNumber(id);

					if (topNumber == 1)
					{
						message = "已经到达置顶的最前面";
						return false;
					}

					if (topNumber <= 2000000000)
					{
						Utilty.BeginTransaction(transactionID);
						// The previous pinned topic of the same board moves back one step while
						// this one moves forward, inside one transaction.
						topic.IncBoardTopNumber(topic.GetID(boardID, topNumber - 1));
						topic.DecBoardTopNumber(id);
						Utilty.CommitTransaction(transactionID);
					}

					message = "操作成功";
					return true;
				}
				catch (Exception ex)
				{
					Utilty.RollbackTransaction(transactionID);
					message = ex.Message;
					return false;
				}
			}
		}

		/// <summary>
		/// 推荐主题
		/// </summary>
		public static bool RecommendTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				// Sets the recommended flag on one topic, with no effect on its ranks.
				topic.UpdateIsRecommended(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 取消推荐主题
		/// </summary>
		public static bool CancelRecommendTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				topic.UpdateIsRecommended(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 设置精华主题
		/// </summary>
		public static bool EliteTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				// The elite flag is independent of review, ranks and recommendation.
				topic.UpdateIsElite(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 取消精华主题
		/// </summary>
		public static bool CancelEliteTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				topic.UpdateIsElite(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 通过审核主题
		/// </summary>
		public static bool PassTopic(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				// boardID is read before BeginTransaction, through the same transaction-bound
				// Topic object.
				int boardID = topic.GetBoardID(id);

				Reply reply = new Reply(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				// UpdateIsPassed returning 1 is taken to mean this call changed the row. In that
				// case the topic's replies are marked passed and the board gains one topic and one
				// reply; otherwise the transaction is rolled back and success is still reported.
				if (topic.UpdateIsPassed(id, true) == 1)
				{
					reply.UpdatePassed(id);
					board.UpdateTopicCount(boardID, 1);
					board.UpdateReplyCount(boardID, 1);
					Utilty.CommitTransaction(transactionID);
				}
				else
				{
					Utilty.RollbackTransaction(transactionID);
				}
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过审核主题
		/// </summary>
		public static bool PassTopic(ref string message, int[] ids)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的主题";
					return false;
				}

				Reply reply = new Reply(transactionID);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				// Each id is handled on its own inside one transaction. Ids that report no change
				// add nothing, and the board is looked up per id, so a mixed selection updates
				// each board.
				for (int i = 0; i <= ids.Length - 1; i++)
				{
					int id = ids[i];
					if (topic.UpdateIsPassed(id, true) == 1)
					{
						reply.UpdatePassed(id);
						int boardID = topic.GetBoardID(id);
						board.UpdateTopicCount(boardID, 1);
						board.UpdateReplyCount(boardID, 1);
						
					}
				}
				Utilty.CommitTransaction(transactionID);
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}




		/// <summary>
		/// 拒绝审核主题
		/// </summary>
		public static bool UnPassTopic(ref string message, int[] ids)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的主题";
					return false;
				}


				Reply reply = new Reply(transactionID);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Utilty.BeginTransaction(transactionID);
				// The false argument covers unpassed replies, the same call DeleteTopic makes
				// first. Board counters are untouched, because AddTopic never counted topics that
				// were held for review.
				reply.DeleteByTopicIDs(ids, false);
				topic.Delete(ids);
				Utilty.CommitTransaction(transactionID);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核主题
		/// </summary>
		public static bool UnPassTopic(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				Reply reply = new Reply(transactionID);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Utilty.BeginTransaction(transactionID);
				// Single-id form of the same two deletes, replies before the topic row.
				reply.DeleteByTopicID(id, false);
				topic.Delete(id);
				Utilty.CommitTransaction(transactionID);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放主题
		/// </summary>
		public static bool OpenTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				topic.UpdateIsOpened(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭主题
		/// </summary>
		public static bool CloseTopic(ref string message, int id)
		{
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
				topic.UpdateIsOpened(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 删除主题
		/// </summary>
		public static bool DeleteTopic(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				// The site-wide rank, the board and the pinned rank are read before the
				// transaction, so the gaps can be closed after the replies are gone.
				if (!topic.Exists(id))
				{
					message = "要删除的主题不存在";
					return false;
				}

				int topNumber = topic.GetTopNumber(id);
				int boardID = topic.GetBoardID(id);
				int boardTopNumber = topic.GetBoardTopNumber(id);

				Reply reply = new Reply(transactionID);
				Board board = new Board(transactionID);

				Utilty.BeginTransaction(transactionID);

				//首先删除未通过审核的贴子
				reply.DeleteByTopicID(id, false);
				//再删除主题连同主题下的所有已通过审核的贴子
				int count = reply.DeleteByTopicID(id, true);
				// The topic row, its ranks and the counters change only when count > 0, that is,
				// when passed replies were removed. For example, a topic with passed floors 1 to 6
				// lowers its board by 6 replies and 1 topic.
				if (count > 0)
				{
					// Both rank lists close their gap the same way CancelTopicTopNumber does: the
					// site-wide list and the list for this board.
					if (topNumber <= 2000000000 && topic.ExistsTopNumber(2000000000))
					{
						topic.DecTopNumber(topNumber + 1, topic.GetMaxTopNumber(2000000000));
					}

					if (boardTopNumber <= 2000000000 && topic.ExistsBoardTopNumber(boardID, 2000000000))
					{
						topic.DecBoardTopNumber(boardID, boardTopNumber + 1, topic.GetMaxBoardTopNumber(boardID, 2000000000));
					}

					topic.Delete(id);
					board.UpdateReplyCount(boardID, -count);
					board.UpdateTopicCount(boardID, -1);
				}

				Utilty.CommitTransaction(transactionID);

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 删除主题
		/// </summary>
		public static bool DeleteTopic(ref string message, int[] ids)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (ids == null)
				{
					message = "请先选择要删除的主题";
					return false;
				}


				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				// Only ids[0] is checked for existence and supplies boardID, so every id is
				// treated as belonging to that board. An empty array throws on ids[0], and the
				// catch reports it.
				if (!topic.Exists(ids[0]))
				{
					message = "要删除的主题不存在";
					return false;
				}

				int boardID = topic.GetBoardID(ids[0]);

				Reply reply = new Reply(transactionID);
				Board board = new Board(transactionID);

				Utilty.BeginTransaction(transactionID);

				//首先删除未通过审核的贴子
				reply.DeleteByTopicIDs(ids, false);
				//再删除主题连同主题下的所有已通过审核的贴子
				int replyCount = reply.DeleteByTopicIDs(ids, true);
				int topNumber;
				int boardTopNumber;
				// Ranks are read and gaps closed per id while the topic rows still exist. Each
				// pass reads the current maximum again, since the previous pass may have lowered
				// it.
				for (int i = 0; i < ids.Length; i++)
				{
					topNumber = topic.GetTopNumber(ids[i]);
					if (topNumber <= 2000000000 && topic.ExistsTopNumber(2000000000))
					{
						topic.DecTopNumber(topNumber + 1, topic.GetMaxTopNumber(2000000000));
					}

					boardTopNumber = topic.GetBoardTopNumber(ids[i]);
					if (boardTopNumber <= 2000000000 && topic.ExistsBoardTopNumber(boardID, 2000000000))
					{
						topic.DecBoardTopNumber(boardID, boardTopNumber + 1, topic.GetMaxBoardTopNumber(boardID, 2000000000));
					}
				}

				// Delete returns how many topic rows were removed, and that lowers the topic
				// counter; replyCount from the passed-reply delete lowers the reply counter.
				int topicCount = topic.Delete(ids);

				board.UpdateReplyCount(boardID, -replyCount);
				board.UpdateTopicCount(boardID, -topicCount);

				Utilty.CommitTransaction(transactionID);

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// 添加贴子
		/// </summary>
		public static bool AddReply(ref string message, string author, string content, string imageUrl, string linkUrl, string mediaUrl, int topicID, int userID)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				// Unlike AddTopic, any one non-blank value among content, link, image and media is
				// enough. Blank values are normalized to null first, so the at-least-one check
				// treats them as missing.
				if (content != null && content.Trim() == "")
				{
					content = null;
				}

				if (linkUrl != null)
				{
					linkUrl = linkUrl.Trim();
					if (linkUrl == "")
					{
						linkUrl = null;
					}
				}

				if (imageUrl != null)
				{
					imageUrl = imageUrl.Trim();
					if (imageUrl == "")
					{
						imageUrl = null;
					}
				}


				if (mediaUrl != null)
				{
					mediaUrl = mediaUrl.Trim();
					if (mediaUrl == "")
					{
						mediaUrl = null;
					}
				}


				if (content == null && linkUrl == null && imageUrl == null && mediaUrl == null)
				{
					message = "内容/链接地址/图片地址/音频视频地址 至少要填写一项";
					return false;
				}


				// Content keeps its untrimmed form and is limited to 2000 characters.
				if (content != null && content.Length > 2000)
				{
					message = "内容不能超过2000个字符";
					return false;
				}


				if (linkUrl != null)
				{
					if (linkUrl.Length > 255)
					{
						message = "链接地址不能超过255个字符";
						return false;
					}
					if (!Validator.IsUrl(linkUrl) && !Validator.IsPath(linkUrl))
					{
						message = "链接地址含有非法字符";
						return false;
					}
				}

				if (imageUrl != null)
				{
					if (imageUrl.Length > 255)
					{
						message = "图片地址不能超过255个字符";
						return false;
					}
					if (!Validator.IsUrl(imageUrl) && !Validator.IsPath(imageUrl))
					{
						message = "图片地址含有非法字符";
						return false;
					}
				}

				if (mediaUrl != null)
				{
					if (mediaUrl.Length > 255)
					{
						message = "音频视频地址不能超过255个字符";
						return false;
					}
					if (!Validator.IsUrl(mediaUrl) && !Validator.IsPath(mediaUrl))
					{
						message = "音频视频地址含有非法字符";
						return false;
					}
				}

				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				// The board comes from the topic, so the reply is filed under its topic's board.
				int boardID = topic.GetBoardID(topicID);

				Board board = new Board(transactionID);
				// Approved board managers bypass reply review, as in AddTopic.
				bool isCheckReply = board.GetIsCheckReply(boardID);
				if (isCheckReply)
				{
					BoardManager boardManager = new BoardManager();
					if (boardManager.Exists(boardID, userID))
					{
						if (boardManager.GetIsPassed(boardID, userID))
						{
							isCheckReply = false;
						}
					}
				}

				Reply reply = new Reply(transactionID);
				DateTime now = DateTime.GetNow();
				if (isCheckReply)
				{
					int floor;

					// The lock covers reading the highest floor and inserting, so the next caller
					// in this process sees the new floor: with floors up to 12, two replies get 13
					// and 14. The transaction opens inside the lock, before the insert.
					lock (_replyLengthLock)
					{
						floor = reply.GetMaxFloor(topicID) + 1;
						Utilty.BeginTransaction(transactionID);
						reply.Add(author, boardID, content, now, floor, imageUrl, true, false, linkUrl, mediaUrl, topicID, userID);
					}

					// The topic's last-reply time and author are updated even for a reply that is
					// awaiting review.
					topic.UpdateReply(topicID, now, author, userID);
					// Within the first 30 floors, a reply by the topic's author can mark the topic
					// as having an image, link or media when it had none. For example, the author
					// adding an image on floor 5 sets the topic's image, while floor 31 changes
					// nothing.
					if (floor <= 30)
					{
						if (topic.GetUserID(topicID) == userID)
						{
							if (imageUrl != null)
							{
								if(!topic.GetContainImageUrl(topicID))
								{
									topic.UpdateImageUrl(topicID, imageUrl);
								}
							}

							if (linkUrl != null)
							{
								if (!topic.GetContainLinkUrl(topicID))
								{
									topic.UpdateContainLinkUrl(topicID, true);
								}
							}

							if (mediaUrl != null)
							{
								if (!topic.GetContainMediaUrl(topicID))
								{
									topic.UpdateContainMediaUrl(topicID, true);
								}
							}
						}
					}

					Utilty.CommitTransaction(transactionID);

					message = "回复成功,待管理员审核";
					return true;
				}
				else
				{
					int floor;
					lock (_replyLengthLock)
					{
						floor = reply.GetMaxFloor(topicID) + 1;
						// Same floor numbering as the review branch; only the passed flag given to
						// reply.Add differs.
						Utilty.BeginTransaction(transactionID);
						reply.Add(author, boardID, content, now, floor, imageUrl, true, true, linkUrl, mediaUrl, topicID, userID);
					}
					
					topic.UpdateReply(topicID, now, author, userID);
					if (floor <= 30)
					{
						if (topic.GetUserID(topicID) == userID)
						{
							if (imageUrl != null)
							{
								if (!topic.GetContainImageUrl(topicID))
								{
									topic.UpdateImageUrl(topicID, imageUrl);
								}
							}

							if (linkUrl != null)
							{
								if (!topic.GetContainLinkUrl(topicID))
								{
									topic.UpdateContainLinkUrl(topicID, true);
								}
							}

							if (mediaUrl != null)
							{
								if (!topic.GetContainMediaUrl(topicID))
								{
									topic.UpdateContainMediaUrl(topicID, true);
								}
							}
						}
					}

					// Only published replies raise the topic and board reply counts. Pending ones
					// are counted later by PassReply.
					topic.UpdateReplyCount(topicID, 1);
					board.UpdateReplyCount(boardID, 1);

					Utilty.CommitTransaction(transactionID);

					message = "回复成功";
					return true;
				}


			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过审核贴子
		/// </summary>
		public static bool PassReply(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				Reply reply = new Reply(transactionID);
				// Topic and board ids are read before the transaction. The counters rise only when
				// UpdateIsPassed reports one changed row.
				int topicID = reply.GetTopicID(id);
				int boardID = reply.GetBoardID(id);

				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				int result = reply.UpdateIsPassed(id, true);
				if (result == 1)
				{
					topic.UpdateReplyCount(topicID, 1);
					board.UpdateReplyCount(boardID, 1);
				}
				Utilty.CommitTransaction(transactionID);

				message = "操作成功";
				return true;


			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 通过审核贴子
		/// </summary>
		public static bool PassReply(ref string message, int[] ids)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的回复";
					return false;
				}


				Reply reply = new Reply(transactionID);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				int topicID;
				int boardID;
				int result;
				// Each reply is resolved to its own topic and board, so replies from different
				// topics each update their own counters.
				for (int i = 0; i <= ids.Length - 1; i++)
				{
					topicID = reply.GetTopicID(ids[i]);
					boardID = reply.GetBoardID(ids[i]);
					result = reply.UpdateIsPassed(ids[i], true);
					if (result == 1)
					{
						topic.UpdateReplyCount(topicID, 1);
						board.UpdateReplyCount(boardID, 1);
					}
				}
				Utilty.CommitTransaction(transactionID);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核贴子
		/// </summary>
		public static bool UnPassReply(ref string message, int id)
		{
			try
			{
				Reply reply = new Reply();
				// Deletes without touching the counters, since AddReply counts a pending reply
				// only once PassReply approves it.
				reply.Delete(id);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 拒绝审核贴子
		/// </summary>
		public static bool UnPassReply(ref string message, int[] ids)
		{
			try
			{
				if (ids == null)
				{
					message = "请先选择要审核的回复";
					return false;
				}

				Reply reply = new Reply();
				reply.Delete(ids);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 开放贴子
		/// </summary>
		public static bool OpenReply(ref string message, int id)
		{
			try
			{
				Reply reply = new Reply();
				// Opening and closing a reply toggle one flag; the counters are unaffected.
				reply.UpdateIsOpened(id, true);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 关闭贴子
		/// </summary>
		public static bool CloseReply(ref string message, int id)
		{
			try
			{
				Reply reply = new Reply();
				reply.UpdateIsOpened(id, false);

				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 删除贴子
		/// </summary>
		public static bool DeleteReply(ref string message, int id)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				// Board and topic ids are read before deleting, and the counters drop by one only
				// when Delete reports one row removed.
				Reply reply = new Reply(transactionID);
				if (!reply.Exists(id))
				{
					message = "要删除的贴子不存在";
					return false;
				}

				int boardID = reply.GetBoardID(id);
				int topicID = reply.GetTopicID(id);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				if (reply.Delete(id) == 1)
				{
					topic.UpdateReplyCount(topicID, -1);
					board.UpdateReplyCount(boardID, -1);
				}
				Utilty.CommitTransaction(transactionID);

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 删除贴子
		/// </summary>
		public static bool DeleteReply(ref string message, int[] ids)
		{
			int transactionID = Random.Next(1, Int32.MaxValue);
			try
			{
				if (ids == null)
				{
					message = "请先选择要删除的回复";
					return false;
				}

				Reply reply = new Reply(transactionID);
				// Only ids[0] is checked and supplies the topic and board, so every id is treated
				// as a reply in that topic. The counters drop by however many rows Delete reports.
				if (!reply.Exists(ids[0]))
				{
					message = "要删除的贴子不存在";
					return false;
				}

				int topicID = reply.GetTopicID(ids[0]);
				int boardID = reply.GetBoardID(ids[0]);
				LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic(transactionID);
				Board board = new Board(transactionID);
				Utilty.BeginTransaction(transactionID);
				int count = reply.Delete(ids);
				topic.UpdateReplyCount(topicID, -count);
				board.UpdateReplyCount(boardID, -count);
				Utilty.CommitTransaction(transactionID);

				message = "删除成功";
				return true;
			}
			catch (Exception ex)
			{
				Utilty.RollbackTransaction(transactionID);
				message = ex.Message;
				return false;
			}
		}


	}
}
