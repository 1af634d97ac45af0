/*
 * Serves the development platform's login page and checks login state for other pages. The
 * constructor resolves physical paths, loads language files and starts connection-pool services
 * from two config files. It then runs Action to handle a posted _action (form login, logout or
 * ajax login) and writes the HTML built by Load. Action leaves any error text in _message and Load
 * turns it into a dialog script, so Action must run before Load. The static CheckPermision, called
 * by Setting, accepts the session flag or restores it from the BSDevelopLogin cookie, whose
 * password value must equal the encrypted password stored in develop.config.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.DBUtility;

namespace LordaTor.BSDevelop.Web
{
    /// <summary>
    /// Each instance handles one request: all work happens in the constructor, which writes the
    /// response itself.
    /// </summary>
    public class Login
    {
        /// <summary>
        /// File names such as application.config and the language folder are appended directly, so
        /// this is built to end in a path separator.
        /// </summary>
        private string _physicalApplicationPath;
        /// <summary>
        /// The physical folder of the current request's directory plus a backslash; develop.config
        /// is read from here.
        /// </summary>
        private string _physicalBSDevelopPath;
        /// <summary>
        /// Password submitted by the login or ajaxlogin action, filled by reference from the form
        /// or the request.
        /// </summary>
        private string _password;

        /// <summary>
        /// Error text set by Action and shown by Load as a message dialog; it stays null when
        /// nothing went wrong.
        /// </summary>
        private string _message;

        /// <summary>
        /// Order matters here: paths first, because language files and pool config are read from
        /// them, then Action, which may redirect or end the response, and only then the page.
        /// </summary>
        public Login(string applicationPath)
        {
            // The finally block recycles the thread's connections even when Action redirects or
            // ends the response, since both stop processing early.
            try
            {
                #region
                // Appends a trailing slash so MapPath yields a folder; for example ".." becomes
                // "../". An empty path is left as is and handled on the next line.
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    applicationPath += "/";
                }
                // A non-empty path already ends in '/' and its mapped form is used as is, while an
                // empty path gets a backslash appended explicitly.
                _physicalApplicationPath = applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + "\\" : HttpContext.Current.Request.MapPath(applicationPath);
                _physicalBSDevelopPath = HttpContext.Current.Request.MapPath(".") + "\\";
                Language.Load(_physicalApplicationPath + "language\\");
                // Pool services start from develop.config first and then from the application's
                // own application.config.
                ConnectionPool.StartService(_physicalApplicationPath, _physicalBSDevelopPath + "develop.config");
                ConnectionPool.StartService(_physicalApplicationPath, _physicalApplicationPath + "application.config");
                #endregion

                // Successful login and logout redirect away, so Load only runs for a first visit
                // or a failed attempt.
                Action();

                HttpContext.Current.Response.Write(Load());
            }
            finally
            {
                ConnectionPool.RecycleCurentThreadConnections();
            }
        }

        /// <summary>
        /// Dispatches on the _action request value: login (form post), exit (logout) and ajaxlogin
        /// (plain-text reply). Any other value, or none, does nothing and the page renders
        /// normally.
        /// </summary>
        private void Action()
        {
            string _action = "";

            if (HttpContext.Current.Request["_action"] != null)
            {
                #region
                _action = HttpContext.Current.Request["_action"].ToString();
                if (_action == "login")
                {
                    #region
                    // Reads the posted form field; an empty password stops here with a message
                    // instead of being compared.
                    CurrentContext.GetForm(ref _password, "password");

                    if (string.IsNullOrEmpty(_password))
                    {
                        _message = "密码不能为空";
                        return;
                    }

                    // The stored password is the value attribute of the first password element in
                    // develop.config, kept in encrypted form.
                    XmlDocument doc = ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
                    string realPassword = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;

                    // When no password is stored yet, a default one is encrypted and written back
                    // to develop.config. The config cache is then cleared so later reads see it,
                    // and the submitted password is compared against it.
                    if (string.IsNullOrEmpty(realPassword))
                    {
                        realPassword = Security.AESEncrypt("<DEFAULT_PASSWORD>", "<AES_KEY>", "<AES_SALT>", false);
                        doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value = realPassword;
                        doc.Save(_physicalBSDevelopPath + "develop.config");
                        ConfigFile.ClearCache();
                    }

                    // Compares encrypted forms: the submitted password is encrypted with the same
                    // key and salt and matched as a string against the stored value.
                    if (Security.AESEncrypt(_password, "<AES_KEY>", "<AES_SALT>", false) == realPassword)
                    {
                        // Marks the session as logged in. It also stores the flag and the
                        // encrypted password in a 30-day cookie scoped to the application path,
                        // which CheckPermision later uses to restore the session.
                        CurrentContext.WriteSession("islogined", "1");
                        CurrentContext.WriteCookie("BSDevelopLogin", 
                            new string[] { "islogined","password" },
                            new string[] { "1",realPassword },
                            System.DateTime.Now.AddDays(30), 
                            HttpContext.Current.Request.ApplicationPath);
                        HttpContext.Current.Response.Redirect("index.ashx");
                    }
                    else
                    {
                        _message = "密码错误";
                        return;
                    }
                    #endregion
                }
                else if (_action == "exit")
                {
                    #region
                    // Logout clears the session flag and blanks both cookie values; CheckPermision
                    // treats an empty islogined value as logged out.
                    CurrentContext.RemoveSession("islogined");
                    CurrentContext.WriteCookie("BSDevelopLogin", "islogined", "", System.DateTime.Now.AddDays(1), HttpContext.Current.Request.ApplicationPath);
                    CurrentContext.WriteCookie("BSDevelopLogin", "password", "", System.DateTime.Now.AddDays(1), HttpContext.Current.Request.ApplicationPath);
                    HttpContext.Current.Response.Redirect("login.ashx");
                    #endregion
                }
                else if (_action == "ajaxlogin")
                {
                    #region

                    // Reads from the request rather than only the form, and replies in plain text:
                    // "1" on success, "2" on an empty or wrong password.
                    CurrentContext.GetRequest(ref _password, "password");

                    if (string.IsNullOrEmpty(_password))
                    {
                        HttpContext.Current.Response.Write("2");
                        HttpContext.Current.Response.End();
                    }
                    // Unlike the form login, this path creates no default password when none is
                    // stored.
                    XmlDocument doc = ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
                    string realPassword = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;
                    if (Security.AESEncrypt(_password, "<AES_KEY>", "<AES_SALT>", false) == realPassword)
                    {
                        CurrentContext.WriteSession("islogined", "1");
                        CurrentContext.WriteCookie("BSDevelopLogin",
                            new string[] { "islogined","password" },
                            new string[] { "1",realPassword },
                            System.DateTime.Now.AddDays(30), 
                            HttpContext.Current.Request.ApplicationPath);
                        HttpContext.Current.Response.Write("1");
                        HttpContext.Current.Response.End();
                    }
                    else
                    {
                        HttpContext.Current.Response.Write("2");
                        HttpContext.Current.Response.End();
                    }
                    #endregion
                }
            }

            #endregion
        }
        /// <summary>
        /// Builds the complete login page, whose form posts back here with _action=login. The
        /// message script is appended after the closing html tag, and only when Action set a
        /// message.
        /// </summary>
        private StringBuilder Load()
        {
            StringBuilder s = new StringBuilder();
            s.Append("<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            s.Append("<html>");
            s.Append("<head>");
            s.Append("<title>示例B/S开发平台</title>");
            s.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
            s.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
            s.Append("<script src=\"utility.js\"></script>");
            s.Append("<script src=\"login.js\"></script>");
            s.Append("</head>");
            s.Append("<body onload=\"ResetSize()\">");
            s.Append("<div id=\"top\">");
            s.Append("<H1>登录系统</H1>");
            s.Append("</div>");
            s.Append("<div id=\"main\">");
            s.Append("<form name=\"client\" method=\"post\" action=\"?_action=login\">");
            s.Append("密码:<input name=\"password\" size=\"23\" type=\"password\"/><button type=\"submit\">登录</button>");
            s.Append("</form>");
            s.Append("</div>");
            s.Append("<div id=\"bottom\">");
            s.Append("<pre id=\"message\"></pre>");
            s.Append("</div>");
            s.Append("</body>");
            s.Append("</html>");
            #region
            if (!string.IsNullOrEmpty(_message))
            {
                s.Append("<script>");
                s.Append("ShowMessageDialog(\"提示\",\"" + _message + "\");");
                s.Append("</script>");
            }
            #endregion

            return s;
        }

        /// <summary>
        /// Called at the start of protected pages with the physical platform folder. When the
        /// session lacks islogined, it is restored from the BSDevelopLogin cookie if the cookie's
        /// islogined is non-empty and its password equals the stored encrypted value. Otherwise the
        /// request is turned away in a form suited to the caller: "0" for isajax, a parent.Login
        /// script for isiframe, and a redirect to login.ashx for anything else.
        /// </summary>
        public static void CheckPermision(string physicalBSDevelopPath)
        {
            string isajax = "";
            // isajax is reused for the isiframe check; the return value of GetRequest alone
            // selects the branch.
            if (CurrentContext.GetRequest(ref isajax, "isajax"))
            {
                #region
                if (HttpContext.Current.Session["islogined"] == null)
                {
                    // The config is read before the cookie checks because the last check compares
                    // against it.
                    XmlDocument doc = ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                    string realPassword = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;

                    // The cookie's presence is checked first because the following checks index
                    // into it; each failed check ends the response.
                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"] == null)
                    {
                        CurrentContext.WriteResponse("0");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"] == null)
                    {
                        CurrentContext.WriteResponse("0");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    if (string.IsNullOrEmpty(HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"].ToString()))
                    {
                        CurrentContext.WriteResponse("0");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    // The cookie value must equal the stored encrypted string exactly, so after
                    // the password changes, older cookies no longer match.
                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["password"].ToString() != realPassword)
                    {
                        CurrentContext.WriteResponse("0");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    // Restores the session flag so later requests in this session skip the cookie
                    // checks.
                    CurrentContext.WriteSession("islogined", "1");
                }
                #endregion
            }
            else if (CurrentContext.GetRequest(ref isajax, "isiframe"))
            {
                #region
                if (HttpContext.Current.Session["islogined"] == null)
                {
                    XmlDocument doc = ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                    string realPassword = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"] == null)
                    {
                        // The iframe branch emits a script that calls Login on the parent window
                        // with a not-logged-in message, instead of redirecting inside the frame.
                        CurrentContext.WriteResponse("<script>parent.Login(\"当前处于非登录状态,请先登录\");</script>");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"] == null)
                    {
                        CurrentContext.WriteResponse("<script>parent.Login(\"当前处于非登录状态,请先登录\");</script>");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    if (string.IsNullOrEmpty(HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"].ToString()))
                    {
                        CurrentContext.WriteResponse("<script>parent.Login(\"当前处于非登录状态,请先登录\");</script>");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["password"].ToString() != realPassword)
                    {
                        CurrentContext.WriteResponse("<script>parent.Login(\"当前处于非登录状态,请先登录\");</script>");
                        HttpContext.Current.Response.End();
                        return;
                    }

                    CurrentContext.WriteSession("islogined", "1");
                }
                #endregion
            }
            else
            {
                #region
                if (HttpContext.Current.Session["islogined"] == null)
                {
                    XmlDocument doc = ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                    string realPassword = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"] == null)
                    {
                        // Ordinary page requests are redirected to the login page.
                        HttpContext.Current.Response.Redirect("login.ashx");
                        return;
                    }

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"] == null)
                    {
                        HttpContext.Current.Response.Redirect("login.ashx");
                        return;
                    }

                    if (string.IsNullOrEmpty(HttpContext.Current.Request.Cookies["BSDevelopLogin"]["islogined"].ToString()))
                    {
                        HttpContext.Current.Response.Redirect("login.ashx");
                        return;
                    }

                    if (HttpContext.Current.Request.Cookies["BSDevelopLogin"]["password"].ToString() != realPassword)
                    {
                        HttpContext.Current.Response.Redirect("login.ashx");
                        return;
                    }

                    CurrentContext.WriteSession("islogined", "1");
                }
                #endregion
            }
        }
    }
}
