/*
 * Implements the account business rules: each static method validates its input, calls the
 * data-layer Account object, writes a user-facing text into the ref message and returns whether
 * the operation succeeded, with any exception turned into a false result carrying its message.
 * Passwords and protect codes are stored only as AES ciphertext made with the caller's key and
 * vector, and checks compare ciphertexts, not plain text. Avatars are shrunk to 100x100 and saved
 * as "<id>.gif" in an upload folder named after the account's creation date. A photo change made
 * under review is saved as "<id>_2.gif" and only replaces "<id>.gif" when PassAccountUpdate
 * approves it.
 */
using System;
using System.IO;
using LordaTor.UserServer.DAL;

namespace LordaTor.UserServer.BLL
{
	public class Action
	{
		/// <summary>
		/// Creates an account with a generated password: it validates name, introduction and qq,
		/// rejects an existing name, inserts the row with an 8-character random password in
		/// encrypted form, then stores the optional photo. The plain password leaves the method
		/// only inside the success message.
		/// </summary>
		public static bool AddAccount(ref String message, String physicalApplicationPath, String accountName, String key, String vector, String introduction, Stream photoStream, String qq, String sex)
		{
			try
			{
				#region 验证信息
				if (accountName == null)
				{
					message = "账号不能为空";
					return false;
				}
				else
				{
					// The trimmed value is what gets length-checked, validated and stored, so "
					// bob " becomes "bob" and surrounding spaces never count toward the
					// 10-character limit.
					accountName = accountName.Trim();
					if (accountName == "")
					{
						message = "账号不能为空";
						return false;
					}
					else if (accountName.Length > 10)
					{
						message = "账号不能超过10个字符";
						return false;
					}
					else if (!LordaTor.Validator.IsValidAccountName(accountName))
					{
						message = "账号含有非法字符(只能用英文字母、数字、汉字、下划线)";
						return false;
					}
				}
				if (introduction == null)
				{
					message = "个人简介不能为空";
					return false;
				}
				else
				{
					introduction = introduction.Trim();
					if (introduction == "")
					{
						message = "个人简介不能为空";
						return false;
					}
					else if (introduction.Length > 255)
					{
						message = "个人简介不能超过255个字符";
						return false;
					}
				}

				if (qq == null)
				{
					message = "QQ不能为空";
					return false;
				}
				else
				{
					qq = qq.Trim();
					if (qq == "")
					{
						message = "QQ不能为空";
						return false;
					}
					else
					{
						// Length is checked before the format check, so "1234" is rejected for
						// length and never reaches IsQQ.
						if (qq.Length < 5 || qq.Length > 10)
						{
							message = "QQ长度要在5～10位之间";
							return false;
						}
						else
						{
							if (!LordaTor.Validator.IsQQ(qq))
							{
								message = "QQ格式不正确";
								return false;
							}
						}
					}
				}

				#endregion

				Account dal = new Account();

				// Duplicate names are detected on the trimmed name, before anything is written.
				if (dal.Exists(accountName))
				{
					message = "账号 " + accountName + " 已存在";
					return false;
				}

				#region 添加账户

				string accountPassword = LordaTor.Random.NextCode(8);
				LordaTor.DateTime createDate = LordaTor.DateTime.GetNow();

				// Add must run before the photo step because the returned id names the image file
				// and addresses the photo-path update. The protect-code position is null here,
				// while RegisterAccount fills it with the encrypted protect code.
				int id = dal.Add(accountName, LordaTor.Security.AESEncrypt(accountPassword, key, vector, false), createDate, introduction, true, true, true, true, null, null, LordaTor.Random.NextCode(10), 0, 0, null, null, null, qq, sex);
				#endregion

				#region 上传头像

				// A null or zero-length stream skips the photo step, so the account keeps no photo
				// path.
				if (photoStream != null && photoStream.Length > 0)
				{
					// Folder parts are not zero-padded: an account created in month 3 on day 7 of
					// year Y gets "<root>upload\Y\3-7\", and photo 42 lands at
					// "<root>upload\Y\3-7\42.gif".
					String photoPath = physicalApplicationPath + "upload\\" + createDate.Value.Year + "\\" + createDate.Value.Month + "-" + createDate.Value.Day + "\\";
					if (!LordaTor.IOUtility.Directory.Exists(photoPath))
					{
						LordaTor.IOUtility.Directory.Create(photoPath);
					}
					LordaTor.DrawingUtility.Image.Save(photoPath + id + ".gif", LordaTor.DrawingUtility.Image.DownSize(photoStream, 100, 100));
					// The stored path is relative and uses forward slashes. The delete and
					// approval methods turn it back into a disk path by prefixing the root and
					// swapping '/' for '\'.
					dal.UpdatePhotoPath(id, "upload/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + id + ".gif");
				}
				#endregion

				message = "创建成功,密码是:" + accountPassword;
				return true;
			}
			catch (Exception ex)
			{
				// Failures from the data layer, encryption or file writes all end here, so callers
				// only ever see false plus the exception text.
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Self-registration: the user supplies the password, its confirmation and a protect code,
		/// and the same name, introduction and qq rules as AddAccount apply. With isCheck set, the
		/// account is inserted in a state awaiting review instead of being usable at once.
		/// </summary>
		public static bool RegisterAccount(ref String message, String physicalApplicationPath, bool isCheck, String accountName, string accountPassword, string accountPassword2, String key, String vector, String introduction, Stream photoStream, string protectCode, String qq, String sex)
		{
			try
			{
				#region 验证信息
				if (accountName == null)
				{
					message = "账号不能为空";
					return false;
				}
				else
				{
					accountName = accountName.Trim();
					if (accountName == "")
					{
						message = "账号不能为空";
						return false;
					}
					else if (accountName.Length > 10)
					{
						message = "账号不能超过10个字符";
						return false;
					}
					else if (!LordaTor.Validator.IsValidAccountName(accountName))
					{
						message = "账号含有非法字符(只能用英文字母、数字、汉字、下划线)";
						return false;
					}
				}
				// The password is not trimmed, so spaces count toward length and are judged by
				// IsValidAccountPassword. Only 6 to 14 characters pass, e.g. 5 or 15 characters
				// are rejected.
				if (string.IsNullOrEmpty(accountPassword))
				{
					message = "密码不能为空";
					return false;
				}
				else
				{
					if (accountPassword.Length < 6 || accountPassword.Length > 14)
					{
						message = "密码长度要在6～14位之间";
						return false;
					}
					if (!LordaTor.Validator.IsValidAccountPassword(accountPassword))
					{
						message = "密码含有非法字符(只能用英文字母、数字、下划线)";
						return false;
					}
				}
				if (string.IsNullOrEmpty(accountPassword2))
				{
					message = "确认密码不能为空";
					return false;
				}
				else
				{
					// The confirmation is compared only after the first password passed all
					// checks, so an exact match means the confirmation meets the same rules.
					if (accountPassword != accountPassword2)
					{
						message = "密码和确认密码不一致";
						return false;
					}
				}

				if (string.IsNullOrEmpty(protectCode))
				{
					message = "密码保护码不能为空";
					return false;
				}
				else
				{
					// The protect code follows the same length and character rules as the
					// password.
					if (protectCode.Length < 6 || protectCode.Length > 14)
					{
						message = "密码保护码长度要在6～14位之间";
						return false;
					}
					if (!LordaTor.Validator.IsValidAccountPassword(protectCode))
					{
						message = "密码保护码含有非法字符(只能用英文字母、数字、下划线)";
						return false;
					}
				}

				if (introduction == null)
				{
					message = "个人简介不能为空";
					return false;
				}
				else
				{
					introduction = introduction.Trim();
					if (introduction == "")
					{
						message = "个人简介不能为空";
						return false;
					}
					else if (introduction.Length > 255)
					{
						message = "个人简介不能超过255个字符";
						return false;
					}
				}

				if (qq == null)
				{
					message = "QQ不能为空";
					return false;
				}
				else
				{
					qq = qq.Trim();
					if (qq == "")
					{
						message = "QQ不能为空";
						return false;
					}
					else
					{
						if (qq.Length < 5 || qq.Length > 10)
						{
							message = "QQ长度要在5～10位之间";
							return false;
						}
						else
						{
							if (!LordaTor.Validator.IsQQ(qq))
							{
								message = "QQ格式不正确";
								return false;
							}
						}
					}
				}				
				#endregion

				Account dal = new Account();

				if (dal.Exists(accountName))
				{
					message = "账号 " + accountName + " 已存在";
					return false;
				}

				#region 添加账户

				LordaTor.DateTime createDate = LordaTor.DateTime.GetNow();

				// The sixth argument is !isCheck where AddAccount always passes true, so a
				// registration under review is stored with that flag false.
				int id = dal.Add(accountName, LordaTor.Security.AESEncrypt(accountPassword, key, vector, false), createDate, introduction, true, !isCheck, true, true, null, null, LordaTor.Random.NextCode(10), 0, 0, null, null, LordaTor.Security.AESEncrypt(protectCode, key, vector, false), qq, sex);
				#endregion

				#region 上传头像

				if (photoStream != null && photoStream.Length > 0)
				{
					String photoPath = physicalApplicationPath + "upload\\" + createDate.Value.Year + "\\" + createDate.Value.Month + "-" + createDate.Value.Day + "\\";
					if (!LordaTor.IOUtility.Directory.Exists(photoPath))
					{
						LordaTor.IOUtility.Directory.Create(photoPath);
					}
					LordaTor.DrawingUtility.Image.Save(photoPath + id + ".gif", LordaTor.DrawingUtility.Image.DownSize(photoStream, 100, 100));
					dal.UpdatePhotoPath(id, "upload/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + id + ".gif");
				}
				#endregion
				// The success message differs only by isCheck; the photo has already been saved in
				// both cases.
				if (isCheck)
				{
					message = "已经提交系统审核,审核通过后即可使用";
				}
				else
				{
					message = "恭喜您,注册成功";
				}
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// Updates introduction, qq and sex at once, with no review step, and optionally replaces
		/// the photo.
		/// </summary>
		public static bool UpdateAccount(ref String message, String physicalApplicationPath, int id, String introduction, Stream photoStream, String qq, String sex)
		{
			try
			{
				#region 验证信息
				if (introduction == null)
				{
					message = "个人简介不能为空";
					return false;
				}
				else
				{
					introduction = introduction.Trim();
					if (introduction == "")
					{
						message = "个人简介不能为空";
						return false;
					}
					else if (introduction.Length > 255)
					{
						message = "个人简介不能超过255个字符";
						return false;
					}
				}

				if (qq == null)
				{
					message = "QQ不能为空";
					return false;
				}
				else
				{
					qq = qq.Trim();
					if (qq == "")
					{
						message = "QQ不能为空";
						return false;
					}
					else
					{
						if (qq.Length < 5 || qq.Length > 10)
						{
							message = "QQ长度要在5～10位之间";
							return false;
						}
						else
						{
							if (!LordaTor.Validator.IsQQ(qq))
							{
								message = "QQ格式不正确";
								return false;
							}
						}
					}
				}
				#endregion
				Account dal = new Account();
				dal.Update(id, introduction, qq, sex);


				#region 修改头像
				if (photoStream != null && photoStream.Length > 0)
				{
					// The folder comes from the stored creation date, not the current time, so the
					// new image overwrites the same "<id>.gif" that AddAccount or RegisterAccount
					// created and that Utility.GetAccountPhoto reads.
					LordaTor.DateTime createDate = dal.GetCreateDate(id);
					String photoPath = physicalApplicationPath + "upload\\" + createDate.Value.Year + "\\" + createDate.Value.Month + "-" + createDate.Value.Day + "\\";
					if (!LordaTor.IOUtility.Directory.Exists(photoPath))
					{
						LordaTor.IOUtility.Directory.Create(photoPath);
					}
					LordaTor.DrawingUtility.Image.Save(photoPath + id + ".gif", LordaTor.DrawingUtility.Image.DownSize(photoStream, 100, 100));
					dal.UpdatePhotoPath(id, "upload/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + id + ".gif");
				}
				#endregion
				message = "修改成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Profile update that can require review: with isCheck the row is updated with both flags
		/// false and a new photo goes to "&lt;id&gt;_2.gif". The live "&lt;id&gt;.gif" stays in
		/// place until PassAccountUpdate promotes the pending file.
		/// </summary>
		public static bool UpdateAccount(ref String message, String physicalApplicationPath, bool isCheck, int id, String introduction, Stream photoStream, String qq, String sex)
		{
			try
			{
				#region 验证信息
				if (introduction == null)
				{
					message = "个人简介不能为空";
					return false;
				}
				else
				{
					introduction = introduction.Trim();
					if (introduction == "")
					{
						message = "个人简介不能为空";
						return false;
					}
					else if (introduction.Length > 255)
					{
						message = "个人简介不能超过255个字符";
						return false;
					}
				}

				if (qq == null)
				{
					message = "QQ不能为空";
					return false;
				}
				else
				{
					qq = qq.Trim();
					if (qq == "")
					{
						message = "QQ不能为空";
						return false;
					}
					else
					{
						if (qq.Length < 5 || qq.Length > 10)
						{
							message = "QQ长度要在5～10位之间";
							return false;
						}
						else
						{
							if (!LordaTor.Validator.IsQQ(qq))
							{
								message = "QQ格式不正确";
								return false;
							}
						}
					}
				}
				#endregion
				Account dal = new Account();
				dal.Update(id, introduction, !isCheck, !isCheck, qq,sex);


				#region 修改头像
				if (photoStream != null && photoStream.Length > 0)
				{
					LordaTor.DateTime createDate = dal.GetCreateDate(id);
					String photoPath = physicalApplicationPath + "upload\\" + createDate.Value.Year + "\\" + createDate.Value.Month + "-" + createDate.Value.Day + "\\";
					if (!LordaTor.IOUtility.Directory.Exists(photoPath))
					{
						LordaTor.IOUtility.Directory.Create(photoPath);
					}
					// The stored photo path is pointed at the pending "_2" file. PassAccountUpdate
					// and DeleteAccountPhoto recognise a pending photo by that suffix.
					if (isCheck)
					{
						LordaTor.DrawingUtility.Image.Save(photoPath + id + "_2" + ".gif", LordaTor.DrawingUtility.Image.DownSize(photoStream, 100, 100));
						dal.UpdatePhotoPath(id, "upload/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + id + "_2.gif");
					}
					else
					{
						LordaTor.DrawingUtility.Image.Save(photoPath + id + ".gif", LordaTor.DrawingUtility.Image.DownSize(photoStream, 100, 100));
						dal.UpdatePhotoPath(id, "upload/" + createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + id + ".gif");
					}					
				}
				#endregion
				message = "修改资料成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Replaces the password with a new random 8-character one, with no check of the old one.
		/// The new plain password is returned only through the message.
		/// </summary>
		public static bool ResetAccountPassword(ref String message, int id, String key, String vector)
		{
			try
			{
				String password = LordaTor.Random.NextCode(8);

				Account dal = new Account();
				dal.UpdateAccountPassword(id, LordaTor.Security.AESEncrypt(password, key, vector, false), null);
				message = "重置密码成功,新密码是:" + password;
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Changes the password after proving knowledge of the current one: the new password is
		/// validated and confirmed first, then the encrypted old password must equal the stored
		/// ciphertext.
		/// </summary>
		public static bool UpdateAccountPassword(ref String message, int id, String oldAccountPassword, String newAccountPassword, string newAccountPassword2, String key, String vector)
		{
			try
			{
				#region 验证信息
				if (string.IsNullOrEmpty(oldAccountPassword))
				{
					message = "当前密码不能为空";
					return false;
				}
				else
				{
					if (oldAccountPassword.Length < 6 || oldAccountPassword.Length > 14)
					{
						message = "当前密码长度要在6～14位之间";
					}
				}

				if (string.IsNullOrEmpty(newAccountPassword))
				{
					message = "新密码不能为空";
					return false;
				}
				else
				{
					if (newAccountPassword.Length < 6 || newAccountPassword.Length > 14)
					{
						message = "新密码长度要在6～14位之间";
						return false;
					}
					if (!LordaTor.Validator.IsValidAccountPassword(newAccountPassword))
					{
						message = "新密码含有非法字符(只能用英文字母、数字、下划线)";
						return false;
					}
				}
				if (string.IsNullOrEmpty(newAccountPassword2))
				{
					message = "确认新密码不能为空";
					return false;
				}
				else
				{
					if (newAccountPassword != newAccountPassword2)
					{
						message = "新密码和确认新密码不一致";
						return false;
					}
				}
				#endregion

				Account dal = new Account();
				// The comparison works only because encrypting the same text with the same key and
				// vector yields the same string. Callers must pass the key and vector used when
				// the password was stored.
				if (dal.GetAccountPassword(id) != LordaTor.Security.AESEncrypt(oldAccountPassword, key, vector, false))
				{
					message = "密码错误";
					return false;
				}
				dal.UpdateAccountPassword(id, LordaTor.Security.AESEncrypt(newAccountPassword, key, vector, false));
				message = "修改密码成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Sets a new protect code, guarded by the current password. The code is validated with the
		/// password rules and stored encrypted like the password.
		/// </summary>
		public static bool UpdateAccountProtectCode(ref String message, int id, String accountPassword, String protectCode, String key, String vector)
		{
			try
			{
				#region 验证信息
				if (string.IsNullOrEmpty(accountPassword))
				{
					message = "当前密码不能为空";
					return false;
				}
				else
				{
					if (accountPassword.Length < 6 || accountPassword.Length > 14)
					{
						message = "当前密码长度要在6～14位之间";
					}
				}

				if (string.IsNullOrEmpty(protectCode))
				{
					message = "密码保护码不能为空";
					return false;
				}
				else
				{
					if (protectCode.Length < 6 || protectCode.Length > 14)
					{
						message = "密码保护码长度要在6～14位之间";
						return false;
					}
					if (!LordaTor.Validator.IsValidAccountPassword(protectCode))
					{
						message = "密码保护码含有非法字符(只能用英文字母、数字、下划线)";
						return false;
					}
				}
				#endregion

				Account dal = new Account();
				// The protect code is written only after the current password's ciphertext matches
				// the stored one.
				if (dal.GetAccountPassword(id) != LordaTor.Security.AESEncrypt(accountPassword, key, vector, false))
				{
					message = "当前密码错误";
					return false;
				}
				dal.UpdateProtectCode(id, LordaTor.Security.AESEncrypt(protectCode, key, vector, false));
				message = "设置密码保护码成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Approves several pending accounts in one call by setting their passed flag. Login and
		/// ReLogin refuse accounts without it.
		/// </summary>
		public static bool PassAccount(ref String message, int[] ids)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateIsPassed(ids, true);
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		public static bool PassAccount(ref String message, int id)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateIsPassed(id, true);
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
		/// Rejecting pending accounts deletes their rows. Unlike DeleteAccount, this does not
		/// remove photo files.
		/// </summary>
		public static bool UnPassAccount(ref String message, int[] ids)
		{
			try
			{
				Account dal = new Account();
				dal.Delete(ids);
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		public static bool UnPassAccount(ref String message, int id)
		{
			try
			{
				Account dal = new Account();
				dal.Delete(id);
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
		/// Approves pending profile changes: for each id whose stored path ends in "_2.gif", the
		/// pending file is moved onto the "&lt;id&gt;.gif" name with the overwrite argument set.
		/// The stored path then loses the suffix, e.g. "upload/Y/3-7/42_2.gif" becomes
		/// "upload/Y/3-7/42.gif". Finally one UpdateProcess call marks all ids approved.
		/// </summary>
		public static bool PassAccountUpdate(ref String message, String physicalApplicationPath, int[] ids)
		{
			try
			{
				Account dal = new Account();
				for (int i = 0; i < ids.Length; i++)
				{
					String photoPath =dal.GetPhotoPath(ids[i]);
					if (photoPath.EndsWith("_2.gif"))
					{
						String path = photoPath.Replace("_2.gif", ".gif");
						String oldPhoto = physicalApplicationPath + photoPath.Replace('/', '\\');
						if (LordaTor.IOUtility.File.Exists(oldPhoto))
						{
							String newPhoto = physicalApplicationPath + path.Replace('/', '\\');
							LordaTor.IOUtility.File.Move(oldPhoto, newPhoto, true);
						}
						// The path is rewritten even when the pending file is absent, so the row
						// always ends up pointing at the "<id>.gif" name.
						dal.UpdatePhotoPath(ids[i], path);
					}
				}
				dal.UpdateProcess(ids, true, true);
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
		/// Single-id form of the approval above, with the same photo promotion and path rewrite.
		/// </summary>
		public static bool PassAccountUpdate(ref String message, String physicalApplicationPath, int id)
		{
			try
			{
				Account dal = new Account();
				String photoPath = dal.GetPhotoPath(id);
				if (photoPath.EndsWith("_2.gif"))
				{
					String path = photoPath.Replace("_2.gif", ".gif");
					String oldPhoto = physicalApplicationPath + photoPath.Replace('/', '\\');
					if (LordaTor.IOUtility.File.Exists(oldPhoto))
					{
						String newPhoto = physicalApplicationPath + path.Replace('/', '\\');
						LordaTor.IOUtility.File.Move(oldPhoto, newPhoto, true);
					}
					dal.UpdatePhotoPath(id, path);
				}
				dal.UpdateProcess(id, true, true);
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
		/// Rejects pending profile changes through UpdateProcess with false. The stored path and
		/// any "_2" file are left as they are.
		/// </summary>
		public static bool UnPassAccountUpdate(ref String message, int[] ids)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateProcess(ids, false, true);
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool UnPassAccountUpdate(ref String message, int id)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateProcess(id, false, true);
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
		/// Re-enables an account. Login and ReLogin refuse accounts whose opened flag is false.
		/// </summary>
		public static bool OpenAccount(ref String message, int id)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateIsOpened(id, true);
				message = "操作成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		public static bool CloseAccount(ref String message, int id)
		{
			try
			{
				Account dal = new Account();
				dal.UpdateIsOpened(id, false);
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
		/// The photo path is read and the file removed before the row is deleted, because the path
		/// lives in that row.
		/// </summary>
		public static bool DeleteAccount(ref String message, String physicalApplicationPath, int id)
		{
			try
			{
				Account dal = new Account();
				String photo = dal.GetPhotoPath(id);
				String photoPath = physicalApplicationPath + photo.Replace("/", "\\");
				if (LordaTor.IOUtility.File.Exists(photoPath))
				{
					LordaTor.IOUtility.File.Delete(photoPath);
				}
				dal.Delete(id);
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
		/// Removes the stored photo file and, when it is a pending "_2" file, also the approved
		/// "&lt;id&gt;.gif" beside it. It then clears the stored path to null.
		/// </summary>
		public static bool DeleteAccountPhoto(ref String message, String physicalApplicationPath, int id)
		{
			try
			{
				Account dal = new Account();
				String photo = dal.GetPhotoPath(id);
				String photoPath = physicalApplicationPath + photo.Replace("/", "\\");
				if (LordaTor.IOUtility.File.Exists(photoPath))
				{
					LordaTor.IOUtility.File.Delete(photoPath);
				}
				if (photo.EndsWith("_2.gif"))
				{
					photoPath = physicalApplicationPath + photo.Replace("_2.gif", ".gif").Replace("/", "\\");
					if (LordaTor.IOUtility.File.Exists(photoPath))
					{
						LordaTor.IOUtility.File.Delete(photoPath);
					}
				}
				
				dal.UpdatePhotoPath(id, null);
				message = "删除头像成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Authenticates by name and password. After basic checks it loads the row and applies, in
		/// order, the lockout, review and enabled checks, then compares ciphertexts. id is set as
		/// soon as the row is found, so it is filled even for a wrong password or a blocked
		/// account.
		/// </summary>
		public static bool Login(ref String message, ref int id, String accountName, String accountPassword, String key, String vector, String ip, string loginCode)
		{
			try
			{
				#region 验证信息
				if (accountName == null)
				{
					message = "账号不能为空";
					return false;
				}
				else
				{
					accountName = accountName.Trim();
					if (accountName == "")
					{
						message = "账号不能为空";
						return false;
					}
					else if (accountName.Length > 10)
					{
						message = "账号不能超过10个字符";
						return false;
					}
				}
				if (string.IsNullOrEmpty(accountPassword))
				{
					message = "密码不能为空";
					return false;
				}
				else
				{
					if (accountPassword.Length < 6 || accountPassword.Length > 14)
					{
						message = "密码长度要在6～14位之间";
						return false;
					}
				}
				#endregion


				Account dal = new Account();

				System.Data.DataRow dr = dal.GetRow(accountName);
				if (dr == null)
				{
					message = "账号不存在";
					return false;
				}
				id = System.Convert.ToInt32(dr["ID"]);

				int passwordErrorCount = System.Convert.ToInt32(dr["PasswordErrorCount"]);
				LordaTor.DateTime passwordErrorDate = Convert.ToDateTime(dr["PasswordErrorDate"]);
				// Lockout needs more than 10 errors with the last error inside the past hour. A
				// count of 11 with the last error 30 minutes ago blocks; the same count with the
				// last error 2 hours ago lets the attempt proceed.
				if (passwordErrorCount > 10 && passwordErrorDate > LordaTor.DateTime.GetNow().AddHours(-1))
				{
					message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
					return false;
				}
				if (Convert.ToBool(dr["IsPassed"]) == false)
				{
					message = "账号处于待审核状态";
					return false;
				}
				if (Convert.ToBool(dr["IsOpened"]) == false)
				{
					message = "账号处于禁用状态";
					return false;
				}

				String storedPassword = dr["AccountPassword"].ToString();
				// An empty stored password is first replaced by the encryption of a random code
				// and saved. The comparison below then runs against that new value rather than the
				// empty string.
				if (storedPassword == "")
				{
					storedPassword = LordaTor.Security.AESEncrypt(LordaTor.Random.NextCode(8), key, vector, false);
					dal.UpdateAccountPassword(id, storedPassword);
				}
				if (LordaTor.Security.AESEncrypt(accountPassword, key, vector, false) != storedPassword)
				{
					// Within an hour of the last recorded error the count grows by one. After that
					// it restarts at 1 with a new timestamp, so errors spread over more than an
					// hour never reach the lockout.
					if (passwordErrorDate > LordaTor.DateTime.GetNow().AddHours(-1))
					{
						dal.UpdatePasswordErrorCount(id, (passwordErrorCount + 1));
					}
					else
					{
						dal.UpdatePasswordError(id, 1, LordaTor.DateTime.GetNow());
					}
					message = "密码不正确";
					return false;
				}
				// The login code saved here is what ReLogin later compares against.
				dal.UpdateLastLogin(id, LordaTor.DateTime.GetNow(), ip, loginCode);
				message = "登录成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Re-authenticates with the login code saved by Login instead of a password. It shares
		/// Login's lockout, review and enabled checks and the same error counter. The code is
		/// compared in plain text, and success does not update the last-login data.
		/// </summary>
		public static bool ReLogin(ref String message, ref int id, String accountName, String loginCode)
		{
			try
			{
				#region 验证信息
				if (accountName == null)
				{
					message = "账号不能为空";
					return false;
				}
				else
				{
					accountName = accountName.Trim();
					if (accountName == "")
					{
						message = "账号不能为空";
						return false;
					}
					else if (accountName.Length > 10)
					{
						message = "账号不能超过10个字符";
						return false;
					}
				}
				if (string.IsNullOrEmpty(loginCode))
				{
					message = "登陆码不能为空";
					return false;
				}
				#endregion


				Account dal = new Account();
				System.Data.DataRow dr = dal.GetRow(accountName);
				if (dr == null)
				{
					message = "账号不存在";
					return false;
				}
				id = System.Convert.ToInt32(dr["ID"]);

				int passwordErrorCount = System.Convert.ToInt32(dr["PasswordErrorCount"]);
				LordaTor.DateTime passwordErrorDate = Convert.ToDateTime(dr["PasswordErrorDate"]);
				if (passwordErrorCount > 10 && passwordErrorDate > LordaTor.DateTime.GetNow().AddHours(-1))
				{
					message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
					return false;
				}
				if (Convert.ToBool(dr["IsPassed"]) == false)
				{
					message = "账号处于待审核状态";
					return false;
				}
				if (Convert.ToBool(dr["IsOpened"]) == false)
				{
					message = "账号处于禁用状态";
					return false;
				}

				if (loginCode != dr["LoginCode"].ToString())
				{
					if (passwordErrorDate > LordaTor.DateTime.GetNow().AddHours(-1))
					{
						dal.UpdatePasswordErrorCount(id, (passwordErrorCount + 1));
					}
					else
					{
						dal.UpdatePasswordError(id, 1, LordaTor.DateTime.GetNow());
					}
					message = "登陆码不正确";
					return false;
				}
				message = "登录成功";
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}


		/// <summary>
		/// Recovers access with the protect code: when its ciphertext matches the stored one, the
		/// password is replaced by a random 8-character value shown in the message. Accounts
		/// created by AddAccount have no protect code and cannot match.
		/// </summary>
		public static bool GetAccountPassword(ref String message, String accountName, String protectCode, String key, String vector)
		{
			try
			{
				#region 验证信息
				if (accountName == null)
				{
					message = "账号不能为空";
					return false;
				}
				else
				{
					accountName = accountName.Trim();
					if (accountName == "")
					{
						message = "账号不能为空";
						return false;
					}
					else if (accountName.Length > 10)
					{
						message = "账号不能超过10个字符";
						return false;
					}
				}
				if (string.IsNullOrEmpty(protectCode))
				{
					message = "密码保护码不能为空";
					return false;
				}
				#endregion
				Account dal = new Account();

				if (!dal.Exists(accountName))
				{
					message = "账号 " + accountName + " 不存在";
					return false;
				}
				// The id is looked up after the existence check because the protect-code read and
				// password update address the row by id.
				int id = dal.GetID(accountName);
				if (dal.GetProtectCode(id) != LordaTor.Security.AESEncrypt(protectCode, key, vector, false))
				{
					message = "密码保护码不正确";
					return false;
				}
				String password = LordaTor.Random.NextCode(8);
				dal.UpdateAccountPassword(id, LordaTor.Security.AESEncrypt(password, key, vector, false));
				message = "密码已修改,新密码是:" + password;
				return true;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return false;
			}
		}
	}
}
