/*
 * Serves the avatar bytes for an account id from the creation-date folder used when photos are
 * saved, always the approved "<id>.gif". A missing account or file yields the default image, read
 * once into a static cache shared by all calls.
 */
using System;
using LordaTor.IOUtility;
using LordaTor.DrawingUtility;

namespace LordaTor.UserServer.BLL
{
	public class Utility
	{
		private static byte[] _defaultPhoto = null;

		public static byte[] GetAccountPhoto(string physicalApplicationPath, int id)
		{
			LordaTor.UserServer.DAL.Account dal = new LordaTor.UserServer.DAL.Account();
			if (dal.Exists(id))
			{
				LordaTor.DateTime createDate = dal.GetCreateDate(id);
				String photo = physicalApplicationPath + "upload\\" + createDate.Value.Year + "\\" + createDate.Value.Month + "-" + createDate.Value.Day + "\\" + id + ".gif";
				if (File.Exists(photo))
				{
					return File.ReadBytes(photo);
				}
				else
				{
					if (_defaultPhoto == null)
					{
						_defaultPhoto = File.ReadBytes(physicalApplicationPath + "images\\photo.gif");
					}
					return _defaultPhoto;
				}
			}
			else
			{
				if (_defaultPhoto == null)
				{
					_defaultPhoto = File.ReadBytes(physicalApplicationPath + "images\\photo.gif");
				}
				return _defaultPhoto;
			}
		}
	}
}
