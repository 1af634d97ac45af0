/*
 * Runs the admin-server account actions end to end against the shared test database. Each test
 * instance starts TestDb, gets a fresh folder and writes an application.config with account key
 * and vector attributes there. That folder is passed as the path to the actions that take one.
 * Results and error texts come back through the ref _message field, which each assertion reads
 * right after the call. Generated passwords are taken from the text after the first colon of that
 * message.
 */
using System;
using System.Data;
using System.IO;
using Xunit;
using AAction = LordaTor.AdminServer.BLL.Action;
using AUtility = LordaTor.AdminServer.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// 管理员服务器(B版)：登录/重登录、修改密码、账号管理经 BLL/DAL 在 MariaDB 上运行，再加锁定与禁用规则
    /// </summary>
    [Collection("db")]
    public class AdminServerTests
    {
        /// <summary>
        /// Fresh folder holding application.config; passed to AddAccount, Login,
        /// UpdateLoginPassword and ResetLoginPassword.
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// Overwritten by every action, so it must be read before the next call.
        /// </summary>
        private string _message;

        public AdminServerTests()
        {
            TestDb.Start();
            _path = TestDb.NewFolder();
            File.WriteAllText(_path + "application.config", "<configuration><adminserver accountkey=\"testaccountkey\" accountvector=\"testaccountvector\"/></configuration>");
        }

        /// <summary>
        /// 新建账号，返回邮箱和消息中的随机密码
        /// </summary>
        private string NewAccount(out string password)
        {
            // Twelve random hex characters keep the email unique across tests and runs. AddAccount
            // rejects a duplicate email, as the management test shows.
            string email = "a" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
            Assert.True(AAction.AddAccount(ref _message, _path, "测试", email), _message);
            // The generated password is the text after the first colon. With no colon, IndexOf
            // gives -1 and the whole message is taken.
            password = _message.Substring(_message.IndexOf(':') + 1);
            return email;
        }

        private bool Login(string accountName, string password, out int id, out string temporaryPassword)
        {
            id = 0;
            string fullName = null;
            // A new ten-character code is produced on every login and handed back, so ReLogin can
            // be checked against the code of the most recent login.
            temporaryPassword = LordaTor.Random.NextCode(10);
            return AAction.Login(ref _message, ref id, ref fullName, _path, accountName, password, "127.0.0.1", temporaryPassword);
        }

        [Fact]
        public void LoginByEmailOrIdThenReLoginWithTemporaryPassword()
        {
            // Account 10001 must already exist; the paging test also relies on it.
            Assert.NotNull(AUtility.GetAccount(10001));
            string password;
            string email = NewAccount(out password);
            int id;
            string temporaryPassword;
            Assert.True(Login(email, password, out id, out temporaryPassword), _message);
            // A numeric ID string is accepted as the account name too. This login replaces id and
            // temporaryPassword, so ReLogin below uses the newer code.
            Assert.True(Login(id.ToString(), password, out id, out temporaryPassword), _message);
            string fullName = null;
            Assert.True(AAction.ReLogin(ref _message, ref fullName, id, temporaryPassword), _message);
            Assert.Equal("测试", fullName);
            // A wrong temporary code counts as a password error: after one failure the counter
            // reads 1.
            Assert.False(AAction.ReLogin(ref _message, ref fullName, id, "wrongcode1"));
            Assert.Equal(1, (int)AUtility.GetAccount(id)["PasswordErrorCount"]);
        }

        [Fact]
        public void UpdateLoginPasswordChecksConfirmationAndOldPassword()
        {
            string password;
            string email = NewAccount(out password);
            int id;
            string temporaryPassword;
            Assert.True(Login(email, password, out id, out temporaryPassword), _message);
            // The correct old password is given here, so the failure and its message come from the
            // mismatched confirmation alone.
            Assert.False(AAction.UpdateLoginPassword(ref _message, _path, id, password, "newpass1", "newpass2"));
            Assert.Equal("新密码和确认新密码不一致", _message);
            Assert.False(AAction.UpdateLoginPassword(ref _message, _path, id, "wrongpass", "newpass1", "newpass1"));
            Assert.True(AAction.UpdateLoginPassword(ref _message, _path, id, password, "newpass1", "newpass1"), _message);
            Assert.True(Login(email, "newpass1", out id, out temporaryPassword), _message);
        }

        [Fact]
        public void ManageAccountsAddEditCloseResetSearchDelete()
        {
            string password;
            string email = NewAccount(out password);
            Assert.False(AAction.AddAccount(ref _message, _path, "重复", email));
            Assert.False(AAction.AddAccount(ref _message, _path, "坏邮箱", "not-an-email"));
            // The ID is read through the DAL by email, because AddAccount reports only a message.
            int id = new LordaTor.AdminServer.DAL.Account().GetID(email);
            // Prefixing "b" gives a different email that is still unique.
            string email2 = "b" + email;
            Assert.True(AAction.UpdateAccount(ref _message, id, "改名", email2), _message);
            using (DataPaging paging = AUtility.GetAccountPaging(email2, "Email desc", 10, 1))
            {
                Assert.Equal(1, paging.RowsCount);
                Assert.Equal("改名", paging.Value.Rows[0]["FullName"]);
            }
            // An empty ID list yields null rather than an empty paging object.
            Assert.Null(AUtility.GetAccountPaging(new int[0], null, 10, 1));
            // The sort string carries extra text after a semicolon; the query must still return
            // exactly the two requested accounts.
            using (DataPaging paging = AUtility.GetAccountPaging(new int[] { id, 10001 }, true, null, "ID;drop table Account", 10, 1))
            {
                Assert.Equal(2, paging.RowsCount);
            }

            int loginID;
            string temporaryPassword;
            // A closed account cannot log in, and it must be reopened before the reset and login
            // steps below.
            Assert.True(AAction.CloseAccount(ref _message, id));
            Assert.False(Login(email2, password, out loginID, out temporaryPassword));
            Assert.Equal("账号处于禁用状态", _message);
            Assert.True(AAction.OpenAccount(ref _message, id));

            Assert.True(AAction.ResetLoginPassword(ref _message, _path, id), _message);
            string newPassword = _message.Substring(_message.IndexOf(':') + 1);
            // After a reset the old password no longer works; only the one from the reset message
            // does.
            Assert.False(Login(email2, password, out loginID, out temporaryPassword));
            Assert.True(Login(email2, newPassword, out loginID, out temporaryPassword), _message);

            Assert.True(AAction.DeleteAccount(ref _message, id));
            Assert.Null(AUtility.GetAccount(id));
        }

        [Fact]
        public void MoreThanTenWrongPasswordsLockTheAccountForAnHour()
        {
            string password;
            string email = NewAccount(out password);
            int id;
            string temporaryPassword;
            // Each of 11 wrong attempts reports a plain wrong password. On the following attempt
            // even the correct password is refused with the throttling message.
            for (int i = 0; i < 11; i++)
            {
                Assert.False(Login(email, "wrongpass", out id, out temporaryPassword));
                Assert.Equal("密码不正确", _message);
            }
            Assert.False(Login(email, password, out id, out temporaryPassword));
            Assert.Contains("限制短时间内多次尝试登陆", _message);
        }
    }
}
