/*
 * Runs the user-passport BLL end to end: registration, login and re-login, password recovery,
 * profile and photo updates, and admin review. Each instance starts TestDb and makes a fresh
 * folder, and writes images/photo.gif there with three fixed bytes. GetAccountPhoto returns those
 * bytes for an account that does not exist. The same Key and Vector go to every call that handles
 * passwords or protect codes. Generated passwords are read from the text after the first colon of
 * _message.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using UAction = LordaTor.UserServer.BLL.Action;
using UUtility = LordaTor.UserServer.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// 用户通行证：注册、登录/重登录、取回密码、修改资料与密码、头像、后台审核与管理经 BLL/DAL 在 MariaDB 上运行
    /// </summary>
    [Collection("db")]
    public class UserServerTests
    {
        /// <summary>
        /// Passed unchanged to registration, login, recovery and password calls; every step of the
        /// password flows uses these same two values.
        /// </summary>
        private const string Key = "userserveraccountkey";
        private const string Vector = "userserveraccountvector";
        /// <summary>
        /// Fresh folder under which photos are stored and the images folder lives.
        /// </summary>
        private readonly string _path;
        private string _message;

        public UserServerTests()
        {
            TestDb.Start();
            _path = TestDb.NewFolder();
            System.IO.Directory.CreateDirectory(_path + "images");
            // These bytes are returned for an account without a photo, as asserted with
            // int.MaxValue.
            File.WriteAllBytes(_path + "images/photo.gif", new byte[] { 71, 73, 70 });
        }

        private static string NewName()
        {
            // "u" plus 9 random hex characters keeps names unique across tests and runs.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 9);
        }

        private static Stream NewPhoto()
        {
            // The stream is returned undisposed for the BLL to read; only the bitmap is disposed
            // here.
            MemoryStream stream = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(200, 150))
            {
                bitmap.Save(stream, ImageFormat.Png);
            }
            // Rewinds after Save, so the reader starts from the beginning of the PNG.
            stream.Position = 0;
            return stream;
        }

        private int Register(string name, bool isCheck, Stream photo)
        {
            // Fixed password secret1, protect code protect1 and the other profile values. The ID
            // is then looked up by name through the DAL.
            Assert.True(UAction.RegisterAccount(ref _message, _path, isCheck, name, "secret1", "secret1", Key, Vector, "简介", photo, "protect1", "12345678", "男"), _message);
            return new LordaTor.UserServer.DAL.Account().GetID(name);
        }

        private bool Login(string name, string password, ref int id)
        {
            // The fixed code "logincode1" is stored at login, and ReLogin must present the same
            // value.
            return UAction.Login(ref _message, ref id, name, password, Key, Vector, "127.0.0.1", "logincode1");
        }

        [Fact]
        public void RegisterChecksPasswordsAndStoresThePhoto()
        {
            string name = NewName();
            Assert.False(UAction.RegisterAccount(ref _message, _path, false, name, "secret1", "secret2", Key, Vector, "简介", null, "protect1", "12345678", "男"));
            Assert.Equal("密码和确认密码不一致", _message);
            // Same data except "12a" in place of "12345678"; registration is refused.
            Assert.False(UAction.RegisterAccount(ref _message, _path, false, name, "secret1", "secret1", Key, Vector, "简介", null, "protect1", "12a", "男"));
            int id = Register(name, false, NewPhoto());
            Assert.Equal("恭喜您,注册成功", _message);
            // Registering the same name again fails.
            Assert.False(UAction.RegisterAccount(ref _message, _path, false, name, "secret1", "secret1", Key, Vector, "简介", null, "protect1", "12345678", "男"));
            using (Image photo = Image.FromStream(new MemoryStream(UUtility.GetAccountPhoto(_path, id))))
            {
                // A 200-pixel-wide upload is stored 100 pixels wide.
                Assert.Equal(100, photo.Width);
            }
            Assert.Equal(new byte[] { 71, 73, 70 }, UUtility.GetAccountPhoto(_path, int.MaxValue));
        }

        [Fact]
        public void LoginThenReLoginWithTheLoginCode()
        {
            string name = NewName();
            int id = Register(name, false, null);
            int loginID = 0;
            Assert.False(Login(name, "wrongpw", ref loginID));
            Assert.Equal("密码不正确", _message);
            Assert.True(Login(name, "secret1", ref loginID), _message);
            Assert.Equal(id, loginID);
            int reloginID = 0;
            // ReLogin takes the name plus the code from the last login, not the password.
            Assert.True(UAction.ReLogin(ref _message, ref reloginID, name, "logincode1"), _message);
            Assert.Equal(id, reloginID);
            Assert.False(UAction.ReLogin(ref _message, ref reloginID, name, "othercode1"));
        }

        [Fact]
        public void GetAccountPasswordNeedsTheProtectCode()
        {
            string name = NewName();
            Register(name, false, null);
            Assert.False(UAction.GetAccountPassword(ref _message, name, "wrongprotect", Key, Vector));
            Assert.Equal("密码保护码不正确", _message);
            Assert.True(UAction.GetAccountPassword(ref _message, name, "protect1", Key, Vector), _message);
            int id = 0;
            // After recovery with the right protect code, the message carries the password after a
            // colon, and it logs in.
            Assert.True(Login(name, _message.Substring(_message.IndexOf(':') + 1), ref id), _message);
        }

        [Fact]
        public void UpdateProfilePasswordAndProtectCode()
        {
            string name = NewName();
            int id = Register(name, false, null);
            LordaTor.UserServer.DAL.Account dal = new LordaTor.UserServer.DAL.Account();

            // 资料修改需审核时，头像先存为 _2.gif，审核通过后移到正式位置
            Assert.True(UAction.UpdateAccount(ref _message, _path, true, id, "新简介", NewPhoto(), "7654321", "女"), _message);
            Assert.EndsWith("_2.gif", dal.GetPhotoPath(id));
            Assert.False(dal.GetIsUpdatePassed(id));
            Assert.True(UAction.PassAccountUpdate(ref _message, _path, new int[] { id }), _message);
            // Passing the update moves the photo to <id>.gif and applies the new introduction.
            Assert.EndsWith("/" + id + ".gif", dal.GetPhotoPath(id));
            Assert.True(System.IO.File.Exists(_path + dal.GetPhotoPath(id)));
            Assert.Equal("新简介", dal.GetIntroduction(id));
            Assert.True(UAction.DeleteAccountPhoto(ref _message, _path, id), _message);
            // Deleting the photo leaves an empty path.
            Assert.Equal("", dal.GetPhotoPath(id));

            Assert.False(UAction.UpdateAccountPassword(ref _message, id, "secret1", "secret2", "secret3", Key, Vector));
            Assert.True(UAction.UpdateAccountPassword(ref _message, id, "secret1", "secret2", "secret2", Key, Vector), _message);
            // secret1 is no longer the password after the change above, so this fails.
            Assert.False(UAction.UpdateAccountProtectCode(ref _message, id, "secret1", "protect2", Key, Vector));
            Assert.True(UAction.UpdateAccountProtectCode(ref _message, id, "secret2", "protect2", Key, Vector), _message);
            // Recovery now works with the new protect code.
            Assert.True(UAction.GetAccountPassword(ref _message, name, "protect2", Key, Vector), _message);
        }

        [Fact]
        public void AdminChecksRegistrationsAndManagesAccounts()
        {
            string name = NewName();
            // Registering with review on leaves the account pending: it cannot log in until
            // PassAccount.
            int id = Register(name, true, null);
            Assert.Equal("已经提交系统审核,审核通过后即可使用", _message);
            int loginID = 0;
            Assert.False(Login(name, "secret1", ref loginID));
            Assert.Equal("账号处于待审核状态", _message);
            Assert.True(UAction.PassAccount(ref _message, new int[] { id }));
            Assert.True(Login(name, "secret1", ref loginID), _message);

            Assert.True(UAction.CloseAccount(ref _message, id));
            Assert.False(Login(name, "secret1", ref loginID));
            Assert.Equal("账号处于禁用状态", _message);
            Assert.True(UAction.OpenAccount(ref _message, id));

            string added = NewName();
            Assert.True(UAction.AddAccount(ref _message, _path, added, Key, Vector, "简介", null, "12345678", "男"), _message);
            // AddAccount reports the generated password after a colon. This login also sets
            // loginID to the added account.
            Assert.True(Login(added, _message.Substring(_message.IndexOf(':') + 1), ref loginID), _message);
            Assert.True(UAction.ResetAccountPassword(ref _message, loginID, Key, Vector), _message);
            Assert.True(Login(added, _message.Substring(_message.IndexOf(':') + 1), ref loginID), _message);

            int refused = Register(NewName(), true, null);
            // Rejecting a pending registration removes the account, as the Exists check below
            // shows.
            Assert.True(UAction.UnPassAccount(ref _message, new int[] { refused }));
            Assert.True(UAction.DeleteAccount(ref _message, _path, loginID), _message);
            LordaTor.UserServer.DAL.Account dal = new LordaTor.UserServer.DAL.Account();
            Assert.False(dal.Exists(refused));
            Assert.False(dal.Exists(loginID));
        }
    }
}
