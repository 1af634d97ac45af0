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
        /// 添加账号
        /// </summary>
        /// <param name="message">输出消息</param>
        /// <param name="accountName">账号名称</param>
        /// <param name="key">密匙</param>
        /// <param name="vector">向量</param>
        public static bool AddAccount(ref string message, string accountName, string key, string vector)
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
                if (!Validator.IsValidAccountName(accountName))
                {
                    message = "账号含有非法字符(只能用英文字母、数字、汉字、下划线)";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                //如果账号已存在
                if (get.Exists(accountName))
                {
                    message = "账号 " + accountName + " 已存在";
                    return false;
                }
                //添加账号
                string newPassword = Random.NextCode(8);
                get.Add(accountName, Security.AESEncrypt(newPassword, key, vector, false), DateTime.GetNow(), true, null, null, Random.NextCode(10), 0, 0, null);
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
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                //如果账号已存在
                if (get.Exists(accountName) && get.GetID(accountName) != id)
                {
                    message = "账号 " + accountName + " 已存在";
                    return false;
                }
                //更新账号
                get.Update(id, accountName);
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
                string newPassword = Random.NextCode(8);
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                get.UpdateAccountPassword(id, Security.AESEncrypt(newPassword, key, vector, false));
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
                if (string.IsNullOrEmpty(oldAccountPassword))
                {
                    message = "当前密码不能为空";
                    return false;
                }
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
                if (newAccountPassword != newAccountPassword2)
                {
                    message = "新密码和确认新密码不一致";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                if (get.GetAccountPassword(id) != Security.AESEncrypt(oldAccountPassword, key, vector, false))
                {
                    message = "密码错误";
                    return false;
                }
                //更新密码
                get.UpdateAccountPassword(id, Security.AESEncrypt(newAccountPassword, key, vector, false));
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
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                get.UpdateIsOpened(id, true);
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
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                get.UpdateIsOpened(id, false);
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
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                //删除账户
                get.Delete(id);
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
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                System.Data.DataRow row = get.GetRow(accountName);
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
                string pw = row["AccountPassword"].ToString();
                if (pw == "")
                {
                    pw = Security.AESEncrypt("melbelio", key, vector, false);
                    get.UpdateAccountPassword(id, pw);
                }
                if (Security.AESEncrypt(accountPassword, key, vector, false) != pw)
                {
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        get.UpdatePasswordErrorCount(id, passwordErrorCount + 1);
                    }
                    else
                    {
                        get.UpdatePasswordError(id, 1, DateTime.GetNow());
                    }
                    message = "密码不正确";
                    return false;
                }
                get.UpdateLastLogin(id, DateTime.GetNow(), ip, loginCode);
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
                if (string.IsNullOrEmpty(loginCode))
                {
                    message = "登陆码不能为空";
                    return false;
                }
                LordaTor.AdminServer.DAL.Account get = new LordaTor.AdminServer.DAL.Account();
                System.Data.DataRow row = get.GetRow(accountName);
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
                string lc = row["LoginCode"].ToString();
                if (loginCode != lc)
                {
                    if (passwordErrorDate > DateTime.GetNow().AddHours(-1))
                    {
                        get.UpdatePasswordErrorCount(id, passwordErrorCount + 1);
                    }
                    else
                    {
                        get.UpdatePasswordError(id, 1, DateTime.GetNow());
                    }
                    message = "登陆码不正确";
                    return false;
                }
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
