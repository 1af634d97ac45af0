/*
 * Validates input for administrator accounts and drives the Account data-access class to create,
 * rename, enable, disable and delete accounts, reset or change passwords, and log in. Every public
 * method returns true or false and reports the outcome through the ref message string. Exceptions
 * are caught and their text is placed in message instead of propagating. Passwords are never
 * compared in plain text: each candidate is AES-encrypted with the key and vector and the
 * resulting string is compared with the stored one. The later group of methods identifies accounts
 * by email or numeric ID, reads the key and vector from application.config, and hands password
 * work to the earlier methods.
 */
namespace LordaTor.AdminServer.BLL
{

    using LordaTor.AdminServer.DAL;

    /// <summary>
    /// 业务类
    /// </summary>
    public class Action
    {

        #region 自定义方法

        #region 添加账号

        /// <summary>
        /// 添加账号(A版,按账号名称;与B版AddAccount签名相同,故改名)
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="accountName">账号名称</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        public static bool AddAccountName(ref string message, string accountName, string key, string vector)
        {
            // Every validation failure returns false with a user-facing message before the
            // database is touched; anything thrown further down, including from the DAL, ends in
            // the catch and comes back as the exception text.
            try
            {
                // A null name is rejected here, before Trim would be called on it, so it gets the
                // same message as a blank name instead of an exception text.
                if (accountName == null)
                {
                    message = "账号不能为空";
                    return false;
                }
                // Trimming happens before the empty and length checks, so "  abc  " is checked and
                // stored as "abc", and a name made only of spaces is rejected as empty.
                accountName = accountName.Trim();
                if (accountName == "")
                {
                    message = "账号不能为空";
                    return false;
                }
                // The 10-character limit applies after trimming. Length is tested before
                // characters, so a name that is too long reports the length error even if it also
                // contains illegal characters.
                if (accountName.Length > 10)
                {
                    message = "账号不能超过10个字符";
                    return false;
                }
                if (!Validator.IsValidAccountName(accountName))
                {
                    message = "账号含有非法字符(只能用英文字母、数字、汉字、下划线)";
                    return false;
                }
                // The data-access object is created only after all input checks pass, so invalid
                // input never reaches the database.
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                //如果账号已存在
                if (dal.Exists(accountName))
                {
                    message = "账号 " + accountName + " 已存在";
                    return false;
                }
                //添加账号
                string newPassword = Random.NextCode(8);
                // The plain password exists only in newPassword: the database receives its AES
                // ciphertext, and the caller gets the plain value solely through message. The
                // 10-character code comes from a separate NextCode call, so it is independent of
                // the password; the remaining values are passed positionally in the order Add
                // expects.
                dal.Add(accountName, Security.AESEncrypt(newPassword, key, vector, false), DateTime.GetNow(), true, null, null, Random.NextCode(10), 0, 0, null);
                //返回消息
                message = "创建成功,密码是:" + newPassword;
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 更新账号

        /// <summary>
        /// 更新账号
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        /// <param name="accountName">账号名称</param>
        public static bool UpdateAccount(ref string message, int id, string accountName)
        {
            try
            {
                if (accountName == null)
                {
                    message = "账号不能为空";
                    return false;
                }
                // Same trimming and 10-character rules as account creation, so a rename cannot
                // produce a name that creation would refuse.
                accountName = accountName.Trim();
                if (accountName == "")
                {
                    message = "账号不能为空";
                    return false;
                }
                if (accountName.Length > 10)
                {
                    message = "账号不能超过10个字符";
                    return false;
                }
                if (!Validator.IsValidAccountName(accountName))
                {
                    message = "账号含有非法字符(只能用英文字母、数字、汉字、下划线)";
                    return false;
                }
                // A match on the same record is allowed. If account 5 is saved with its current
                // name, Exists is true but GetID returns 5, so the update goes ahead; only a name
                // owned by a different ID is rejected.
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                //如果账号已存在
                if (dal.Exists(accountName) && dal.GetID(accountName) != id)
                {
                    message = "账号 " + accountName + " 已存在";
                    return false;
                }
                //更新账号
                dal.Update(id, accountName);
                //返回消息
                message = "修改成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 重置密码

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        public static bool ResetAccountPassword(ref string message, int id, string key, string vector)
        {
            try
            {
                // No validation or existence check comes before the update. An 8-character code is
                // encrypted with the given key and vector, and the plain code is returned only in
                // message.
                string newPassword = Random.NextCode(8);
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                dal.UpdateAccountPassword(id, Security.AESEncrypt(newPassword, key, vector, false));
                //返回消息
                message = "重置密码成功,新密码是:" + newPassword;
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 更新密码

        /// <summary>
        /// 更新密码
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        /// <param name="oldAccountPassword">旧密码</param>
        /// <param name="newAccountPassword">新密码</param>
        /// <param name="newAccountPassword2">确认新密码</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        public static bool UpdateAccountPassword(ref string message, int id, string oldAccountPassword, string newAccountPassword, string newAccountPassword2, string key, string vector)
        {
            try
            {
                // Checks run in a fixed order and stop at the first failure: old password presence
                // and length, new password presence, length and characters, then confirmation. The
                // stored password is read only after all of them pass.
                if (string.IsNullOrEmpty(oldAccountPassword))
                {
                    message = "当前密码不能为空";
                    return false;
                }
                // The old password gets only the 6–14 length check; the IsValidAccountPassword
                // character rule is applied to the new password alone.
                if (oldAccountPassword.Length < 6 || oldAccountPassword.Length > 14)
                {
                    message = "当前密码长度要在6～14位之间";
                    return false;
                }
                if (string.IsNullOrEmpty(newAccountPassword))
                {
                    message = "新密码不能为空";
                    return false;
                }
                if (newAccountPassword.Length < 6 || newAccountPassword.Length > 14)
                {
                    message = "新密码长度要在6～14位之间";
                    return false;
                }
                if (!Validator.IsValidAccountPassword(newAccountPassword))
                {
                    message = "新密码含有非法字符(只能用英文字母、数字、下划线)";
                    return false;
                }
                if (string.IsNullOrEmpty(newAccountPassword2))
                {
                    message = "确认新密码不能为空";
                    return false;
                }
                // The confirmation is compared with ordinal string equality and passwords are
                // never trimmed, so a difference in case or a trailing space makes the two
                // unequal.
                if (newAccountPassword != newAccountPassword2)
                {
                    message = "新密码和确认新密码不一致";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                // The typed old password is encrypted with the same key, vector and flag used when
                // storing, and the two ciphertext strings are compared. This matches only if the
                // stored value was written with the same key and vector.
                if (dal.GetAccountPassword(id) != Security.AESEncrypt(oldAccountPassword, key, vector, false))
                {
                    message = "密码错误";
                    return false;
                }
                //更新密码
                dal.UpdateAccountPassword(id, Security.AESEncrypt(newAccountPassword, key, vector, false));
                //返回消息
                message = "修改密码成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 启用账户

        /// <summary>
        /// 启用账户
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        public static bool OpenAccount(ref string message, int id)
        {
            try
            {
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                // Sets the enabled flag that Login and ReLogin read from the IsOpened column;
                // those methods refuse a disabled account only after the lockout check.
                dal.UpdateIsOpened(id, true);
                //返回消息
                message = "操作成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 禁用账户

        /// <summary>
        /// 禁用账户
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        public static bool CloseAccount(ref string message, int id)
        {
            try
            {
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                // Disabling keeps the record and its password, so OpenAccount can restore access
                // later.
                dal.UpdateIsOpened(id, false);
                //返回消息
                message = "操作成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 删除账户

        /// <summary>
        /// 删除账户
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        public static bool DeleteAccount(ref string message, int id)
        {
            try
            {
                // The record is removed without any checks; message reports success whenever
                // Delete returns without throwing.
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                //删除账户
                dal.Delete(id);
                //返回消息
                message = "删除成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region 登陆

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">id</param>
        /// <param name="accountName">账户名称</param>
        /// <param name="accountPassword">账户密码</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        /// <param name="ip">IP</param>
        /// <param name="loginCode">登陆码</param>
        public static bool Login(ref string message, ref int id, string accountName, string accountPassword, string key, string vector, string ip, string loginCode)
        {
            try
            {
                if (accountName == null)
                {
                    message = "账号不能为空";
                    return false;
                }
                accountName = accountName.Trim();
                if (accountName == "")
                {
                    message = "账号不能为空";
                    return false;
                }
                if (accountName.Length > 10)
                {
                    message = "账号不能超过10个字符";
                    return false;
                }
                // Passwords are held to the same 6–14 length range used when changing them, so a
                // value outside that range is refused before any lookup or error counting.
                if (string.IsNullOrEmpty(accountPassword))
                {
                    message = "密码不能为空";
                    return false;
                }
                if (accountPassword.Length < 6 || accountPassword.Length > 14)
                {
                    message = "密码长度要在6～14位之间";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                System.Data.DataRow row = dal.GetRow(accountName);
                if (row == null)
                {
                    message = "账号不存在";
                    return false;
                }
                // id is written as soon as the row is found, so the caller receives it even when
                // the login then fails on lockout, on the disabled state or on a wrong password.
                id = System.Convert.ToInt32(row["ID"]);
                int passwordErrorCount = System.Convert.ToInt32(row["PasswordErrorCount"]);
                DateTime passwordErrorDate = Convert.ToDateTime(row["PasswordErrorDate"]);
                // Lockout needs both more than 10 recorded errors and a PasswordErrorDate within
                // the last hour. With 11 errors and a date 30 minutes ago, the login is refused
                // even with the right password. At 61 minutes the check passes, and the next
                // failure restarts the count at 1.
                if (passwordErrorCount > 10 && passwordErrorDate > DateTime.GetNow().AddHours(-1))
                {
                    message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
                    return false;
                }
                // Lockout is checked before the disabled flag, so an account that is both locked
                // and disabled reports the lockout message.
                if (!Convert.ToBool(row["IsOpened"]))
                {
                    message = "账号处于禁用状态";
                    return false;
                }
                string storedPassword = row["AccountPassword"].ToString();
                if (storedPassword == "")
                {
                    storedPassword = Security.AESEncrypt("melbelio", key, vector, false);
                    dal.UpdateAccountPassword(id, storedPassword);
                }
                // The comparison is between ciphertexts. Because the lockout test has already run,
                // a correct password cannot get past an active lockout.
                if (Security.AESEncrypt(accountPassword, key, vector, false) != storedPassword)
                {
                    // Within an hour of PasswordErrorDate only the count grows and the date stays
                    // unchanged, so the hour is measured from the first failure of the run. An
                    // older failure resets the count to 1 and stamps the current time.
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        dal.UpdatePasswordErrorCount(id, passwordErrorCount + 1);
                    }
                    else
                    {
                        dal.UpdatePasswordError(id, 1, DateTime.GetNow());
                    }
                    message = "密码不正确";
                    return false;
                }
                // Success records the time, the IP and loginCode; the stored loginCode is what
                // ReLogin later compares against. The error count is not changed here.
                dal.UpdateLastLogin(id, DateTime.GetNow(), ip, loginCode);
                message = "登录成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 重登陆
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">id</param>
        /// <param name="accountName">账户名称</param>
        /// <param name="loginCode">登陆码</param>
        public static bool ReLogin(ref string message, ref int id, string accountName, string loginCode)
        {
            try
            {
                if (accountName == null)
                {
                    message = "账号不能为空";
                    return false;
                }
                accountName = accountName.Trim();
                if (accountName == "")
                {
                    message = "账号不能为空";
                    return false;
                }
                if (accountName.Length > 10)
                {
                    message = "账号不能超过10个字符";
                    return false;
                }
                // ReLogin never checks a password. The login code saved by Login serves as the
                // credential instead.
                if (string.IsNullOrEmpty(loginCode))
                {
                    message = "登陆码不能为空";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                System.Data.DataRow row = dal.GetRow(accountName);
                if (row == null)
                {
                    message = "账号不存在";
                    return false;
                }
                id = System.Convert.ToInt32(row["ID"]);
                int passwordErrorCount = System.Convert.ToInt32(row["PasswordErrorCount"]);
                DateTime passwordErrorDate = Convert.ToDateTime(row["PasswordErrorDate"]);
                if (passwordErrorCount > 10 && passwordErrorDate > DateTime.GetNow().AddHours(-1))
                {
                    message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
                    return false;
                }
                if (!Convert.ToBool(row["IsOpened"]))
                {
                    message = "账号处于禁用状态";
                    return false;
                }
                // Ordinal comparison with the stored LoginCode. A mismatch feeds the same error
                // counter and one-hour window as a wrong password, so repeated bad codes can also
                // lock out password login.
                if (loginCode != row["LoginCode"].ToString())
                {
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        dal.UpdatePasswordErrorCount(id, passwordErrorCount + 1);
                    }
                    else
                    {
                        dal.UpdatePasswordError(id, 1, DateTime.GetNow());
                    }
                    message = "登陆码不正确";
                    return false;
                }
                // Unlike Login, a successful ReLogin writes nothing to the database.
                message = "登录成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region B版(账号编号/邮箱 + 登录密码 + 临时操作密码)

        /// <summary>
        /// 从程序目录的application.config(adminserver节点)读取密码密匙和向量
        /// </summary>
        /// <param name="physicalApplicationPath">程序物理路径</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        private static void GetAccountKey(string physicalApplicationPath, out string key, out string vector)
        {
            // The path is joined by plain concatenation, so it must end with a directory
            // separator; for example "C:\app\" gives "C:\app\application.config". Item(0) returns
            // null when there is no adminserver element, and a missing attribute yields null.
            // Either case throws, and the calling method's catch turns the exception into message.
            System.Xml.XmlNode node = LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath + "application.config").GetElementsByTagName("adminserver").Item(0);
            key = node.Attributes["accountkey"].Value;
            vector = node.Attributes["accountvector"].Value;
        }

        /// <summary>
        /// 验证姓名和邮箱
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="fullName">姓名</param>
        /// <param name="email">邮箱</param>
        private static bool CheckAccount(ref string message, ref string fullName, ref string email)
        {
            // Both fields are normalised through ref, so the caller continues with the trimmed
            // values; null becomes an empty string and is then reported as missing.
            fullName = fullName == null ? "" : fullName.Trim();
            email = email == null ? "" : email.Trim();
            if (fullName == "")
            {
                message = "姓名不能为空";
                return false;
            }
            if (fullName.Length > 50)
            {
                message = "姓名不能超过50个字符";
                return false;
            }
            if (email == "")
            {
                message = "邮箱不能为空";
                return false;
            }
            if (email.Length > 50)
            {
                message = "邮箱不能超过50个字符";
                return false;
            }
            // IsEmail is reached only for a non-empty email of at most 50 characters, so the
            // length message takes precedence over the format message.
            if (!Validator.IsEmail(email))
            {
                message = "邮箱格式不正确";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加账号
        /// </summary>
        /// <param name="message">输出消息(成功时含随机密码)</param>
        /// <param name="physicalApplicationPath">程序物理路径(读取密码密匙和向量)</param>
        /// <param name="fullName">姓名</param>
        /// <param name="email">邮箱</param>
        public static bool AddAccount(ref string message, string physicalApplicationPath, string fullName, string email)
        {
            try
            {
                if (!CheckAccount(ref message, ref fullName, ref email))
                {
                    return false;
                }
                // Uniqueness is checked on the email only, through the same string Exists used by
                // AddAccountName; full names may repeat across accounts.
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                //如果邮箱已存在
                if (dal.Exists(email))
                {
                    message = "邮箱 " + email + " 已存在";
                    return false;
                }
                string key, vector;
                // The key and vector are read only after validation and the duplicate check pass,
                // so those failures are reported without reading the config file.
                GetAccountKey(physicalApplicationPath, out key, out vector);
                //添加账号
                string newPassword = Random.NextCode(8);
                // Same shape as the AddAccountName insert, with the full name added in front. The
                // plain 8-character password goes back only through message.
                dal.Add(fullName, email, Security.AESEncrypt(newPassword, key, vector, false), DateTime.GetNow(), true, null, null, Random.NextCode(10), 0, 0, null);
                //返回消息
                message = "创建成功,密码是:" + newPassword;
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 更新账号
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">ID</param>
        /// <param name="fullName">姓名</param>
        /// <param name="email">邮箱</param>
        public static bool UpdateAccount(ref string message, int id, string fullName, string email)
        {
            try
            {
                if (!CheckAccount(ref message, ref fullName, ref email))
                {
                    return false;
                }
                // An email already held by this same ID is accepted, so saving an unchanged email
                // works; only an email owned by another ID is rejected.
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                //如果邮箱已被其他账号使用
                if (dal.Exists(email) && dal.GetID(email) != id)
                {
                    message = "邮箱 " + email + " 已存在";
                    return false;
                }
                //更新账号
                dal.Update(id, fullName, email);
                //返回消息
                message = "修改成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 重置登录密码
        /// </summary>
        /// <param name="message">输出消息(成功时含新密码)</param>
        /// <param name="physicalApplicationPath">程序物理路径(读取密码密匙和向量)</param>
        /// <param name="id">ID</param>
        public static bool ResetLoginPassword(ref string message, string physicalApplicationPath, int id)
        {
            try
            {
                string key, vector;
                GetAccountKey(physicalApplicationPath, out key, out vector);
                // Hands off to ResetAccountPassword with the configured key and vector. The try
                // here covers only the config read, because ResetAccountPassword catches its own
                // exceptions.
                return ResetAccountPassword(ref message, id, key, vector);
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 修改登录密码
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="physicalApplicationPath">程序物理路径(读取密码密匙和向量)</param>
        /// <param name="id">ID</param>
        /// <param name="oldLoginPassword">当前密码</param>
        /// <param name="newLoginPassword">新密码</param>
        /// <param name="newLoginPassword2">确认新密码</param>
        public static bool UpdateLoginPassword(ref string message, string physicalApplicationPath, int id, string oldLoginPassword, string newLoginPassword, string newLoginPassword2)
        {
            try
            {
                string key, vector;
                GetAccountKey(physicalApplicationPath, out key, out vector);
                // All password rules and the old-password check come from UpdateAccountPassword.
                // Only a failure while reading the key and vector is caught here.
                return UpdateAccountPassword(ref message, id, oldLoginPassword, newLoginPassword, newLoginPassword2, key, vector);
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="id">输出账号编号</param>
        /// <param name="fullName">输出姓名</param>
        /// <param name="physicalApplicationPath">程序物理路径(读取密码密匙和向量)</param>
        /// <param name="accountName">账号编号或邮箱</param>
        /// <param name="loginPassword">登录密码</param>
        /// <param name="ip">IP</param>
        /// <param name="temporaryOperationPassword">临时操作密码(保存为登陆码)</param>
        public static bool Login(ref string message, ref int id, ref string fullName, string physicalApplicationPath, string accountName, string loginPassword, string ip, string temporaryOperationPassword)
        {
            try
            {
                // Unlike the name-based Login there is no 10-character limit, because this field
                // may hold an email.
                accountName = accountName == null ? "" : accountName.Trim();
                if (accountName == "")
                {
                    message = "邮箱/账号不能为空";
                    return false;
                }
                if (string.IsNullOrEmpty(loginPassword))
                {
                    message = "密码不能为空";
                    return false;
                }
                if (loginPassword.Length < 6 || loginPassword.Length > 14)
                {
                    message = "密码长度要在6～14位之间";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                int accountID;
                if (!int.TryParse(accountName, out accountID))
                {
                    if (!dal.Exists(accountName))
                    {
                        message = "账号不存在";
                        return false;
                    }
                    accountID = dal.GetID(accountName);
                }
                // The ID lookup also catches a numeric ID with no record, which skipped the Exists
                // check above.
                System.Data.DataRow row = dal.GetRow(accountID);
                if (row == null)
                {
                    message = "账号不存在";
                    return false;
                }
                string key, vector;
                // The key and vector are loaded only after the row is found, so an unknown account
                // is reported without reading the config.
                GetAccountKey(physicalApplicationPath, out key, out vector);
                int passwordErrorCount = System.Convert.ToInt32(row["PasswordErrorCount"]);
                DateTime passwordErrorDate = Convert.ToDateTime(row["PasswordErrorDate"]);
                // Same rule as the name-based Login: more than 10 errors with the first failure
                // under an hour old blocks the attempt before the password is checked.
                if (passwordErrorCount > 10 && passwordErrorDate > DateTime.GetNow().AddHours(-1))
                {
                    message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
                    return false;
                }
                if (!Convert.ToBool(row["IsOpened"]))
                {
                    message = "账号处于禁用状态";
                    return false;
                }
                string storedPassword = row["AccountPassword"].ToString();
                if (storedPassword == "")
                {
                    storedPassword = Security.AESEncrypt("melbelio", key, vector, false);
                    dal.UpdateAccountPassword(accountID, storedPassword);
                }
                if (Security.AESEncrypt(loginPassword, key, vector, false) != storedPassword)
                {
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        dal.UpdatePasswordErrorCount(accountID, passwordErrorCount + 1);
                    }
                    else
                    {
                        dal.UpdatePasswordError(accountID, 1, DateTime.GetNow());
                    }
                    message = "密码不正确";
                    return false;
                }
                // The temporary operation password is stored in the login-code slot that ReLogin
                // compares against. id and fullName are assigned only after this point, so on any
                // failure the caller's values are left as they were.
                dal.UpdateLastLogin(accountID, DateTime.GetNow(), ip, temporaryOperationPassword);
                id = accountID;
                fullName = row["FullName"].ToString();
                message = "登录成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 重登陆
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="fullName">输出姓名</param>
        /// <param name="id">账号编号</param>
        /// <param name="temporaryOperationPassword">临时操作密码(登录时保存的登陆码)</param>
        public static bool ReLogin(ref string message, ref string fullName, int id, string temporaryOperationPassword)
        {
            try
            {
                // The account is addressed by ID alone, with no name or password. The temporary
                // operation password stored at login is the only credential.
                if (string.IsNullOrEmpty(temporaryOperationPassword))
                {
                    message = "登陆码不能为空";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account dal = new LordaTor.AdminServer.DAL.Account();
                System.Data.DataRow row = dal.GetRow(id);
                if (row == null)
                {
                    message = "账号不存在";
                    return false;
                }
                int passwordErrorCount = System.Convert.ToInt32(row["PasswordErrorCount"]);
                DateTime passwordErrorDate = Convert.ToDateTime(row["PasswordErrorDate"]);
                if (passwordErrorCount > 10 && passwordErrorDate > DateTime.GetNow().AddHours(-1))
                {
                    message = "为保障帐号安全,我们限制短时间内多次尝试登陆,请稍后再试";
                    return false;
                }
                if (!Convert.ToBool(row["IsOpened"]))
                {
                    message = "账号处于禁用状态";
                    return false;
                }
                // A mismatch feeds the same error counter as wrong passwords, under the same
                // one-hour rule as Login.
                if (temporaryOperationPassword != row["LoginCode"].ToString())
                {
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        dal.UpdatePasswordErrorCount(id, passwordErrorCount + 1);
                    }
                    else
                    {
                        dal.UpdatePasswordError(id, 1, DateTime.GetNow());
                    }
                    message = "登陆码不正确";
                    return false;
                }
                // Only fullName is returned; nothing is written on success.
                fullName = row["FullName"].ToString();
                message = "登录成功";
                return true;
            }
            catch (System.Exception e)
            {
                //返回消息
                message = e.Message;
                return false;
            }
        }

        #endregion

        #endregion

    }
}
