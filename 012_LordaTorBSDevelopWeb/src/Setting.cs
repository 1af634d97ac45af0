/*
 * Serves the platform's settings page: compile mode, default namespace, login password and the
 * list of database connections. The constructor resolves the application, platform, template and
 * bin folders, loads language files and starts pool services. It enforces login when the
 * application path is "../", runs Action for a posted _action, then writes the page from Load.
 * Action either saves settings through BLL Action.UpdateSetting and restarts the application, or
 * tests one connection and ends the response with the result text. Load reads develop.config to
 * prefill the form, with one table row per configured connection.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;
using LordaTor.IOUtility;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.BSDevelop.BLL;

namespace LordaTor.BSDevelop.Web
{
    /// <summary>
    /// One instance per request; the constructor does all the work and writes the response.
    /// </summary>
    public class Setting
    {
        private string _physicalApplicationPath;
        private string _physicalBSDevelopPath;
        /// <summary>
        /// Physical template folder, built the same way as the application folder.
        /// </summary>
        private string _physicalTemplatePath;
        /// <summary>
        /// The bin folder under the site's physical root, passed to UpdateSetting.
        /// </summary>
        private string _physicalBinPath;

        /// <summary>
        /// Error or result text from the BLL calls; Load shows it in a dialog when it is set.
        /// </summary>
        private string _message;

        /// <summary>
        /// Runs in fixed order: path setup, permission check, Action, then page output, all inside
        /// try/finally so the thread's connections are recycled even after a redirect or ended
        /// response.
        /// </summary>
        public Setting(string applicationPath, string templatePath)
        {
            try
            {
                #region
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    applicationPath += "/";
                }
                // templatePath gets the same trailing-slash handling as applicationPath; an empty
                // value stays empty.
                if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
                {
                    templatePath += "/";
                }
                // Empty paths get a backslash appended, while slash-terminated paths are mapped as
                // they are.
                _physicalApplicationPath = applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + "\\" : HttpContext.Current.Request.MapPath(applicationPath);
                _physicalBSDevelopPath = HttpContext.Current.Request.MapPath(".") + "\\";
                _physicalTemplatePath = templatePath == "" ? HttpContext.Current.Request.MapPath(templatePath) + "\\" : HttpContext.Current.Request.MapPath(templatePath);
                _physicalBinPath = HttpContext.Current.Request.PhysicalApplicationPath + "bin\\";
                Language.Load(_physicalApplicationPath + "language\\");
                ConnectionPool.StartService(_physicalApplicationPath,_physicalBSDevelopPath + "develop.config");
                ConnectionPool.StartService(_physicalApplicationPath,_physicalApplicationPath + "application.config");
                #endregion

                // Login is enforced only when the application path is exactly "../" after
                // normalising. For example, ".." qualifies because it gained a slash above, while
                // any other path skips the check.
                if (applicationPath == "../")
                {
                    Login.CheckPermision(_physicalBSDevelopPath);
                }

                // Runs after the permission check, so a request that fails it is ended or
                // redirected before any setting changes.
                Action();


                HttpContext.Current.Response.Write(Load());
            }
            finally
            {
                ConnectionPool.RecycleCurentThreadConnections();
            }
        }

        /// <summary>
        /// Handles updatesetting (form post) and testconnection (request values); any other value
        /// falls to default and nothing happens.
        /// </summary>
        private void Action()
        {
            string _action = "";

            if (HttpContext.Current.Request["_action"] != null)
            {
                #region
                _action = HttpContext.Current.Request["_action"].ToString();
                switch (_action)
                {
                    case "updatesetting":
                        #region
                        {
                            string dllname = CurrentContext.GetForm("dllname");
                            // compilemode starts at 1 and keeps that value unless GetForm
                            // overwrites it.
                            int compilemode = 1;
                            CurrentContext.GetForm(ref compilemode, "compilemode");
                            string password = CurrentContext.GetForm("password");
                            // The four connection arrays are parallel: each table row posts one
                            // value per field under the same name, so index i across them
                            // describes one connection.
                            string[] connectionnames = null;
                            string[] connectionmaxpoolsizes = null;
                            string[] connectiontypes = null;
                            string[] connectionstrings = null;
                            CurrentContext.GetForm(ref connectionnames, "connectionname");
                            CurrentContext.GetForm(ref connectionmaxpoolsizes, "connectionmaxpoolsize");
                            CurrentContext.GetForm(ref connectiontypes, "connectiontype");
                            CurrentContext.GetForm(ref connectionstrings, "connectionstring");

                            // Max pool sizes arrive as strings and are converted to ints before
                            // the call. On success the application is restarted and the browser is
                            // sent to index.ashx. On failure _message holds the reason and the
                            // page renders again.
                            if (LordaTor.BSDevelop.BLL.Action.UpdateSetting(ref _message, _physicalApplicationPath, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, compilemode, dllname, password, connectionnames, Convert.ToInt(connectionmaxpoolsizes), connectiontypes, connectionstrings))
                            {
                                CurrentContext.RestartApplication();
                                HttpContext.Current.Response.Redirect("index.ashx");
                            }
                        }
                        break;
                        #endregion
                    case "testconnection":
                        #region
                        {
                            string connectiontype = CurrentContext.GetRequest("connectiontype");
                            string connectionstring = CurrentContext.GetRequest("connectionstring");

                            // Success replies with a leading space before the message and failure
                            // with the message alone, so the two differ in their first character.
                            // The response then ends, so no page is rendered.
                            if (LordaTor.BSDevelop.BLL.Action.TestConnection(ref _message, _physicalApplicationPath, connectiontype, connectionstring))
                            {
                                CurrentContext.WriteResponse(" " + _message);
                            }
                            else
                            {
                                CurrentContext.WriteResponse(_message);
                            }
                            HttpContext.Current.Response.End();
                        }
                        break;
                        #endregion
                    default:
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// Reads the compile mode and default namespace from develop.config and the connection list
        /// through ConnectionPool, then builds the page. The form's field names match what Action
        /// reads on updatesetting.
        /// </summary>
        private StringBuilder Load()
        {
            #region 获取编译模式和默认命名空间
            XmlDocument doc = ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
            // int.Parse throws if the mode attribute is not numeric.
            int compile_mode = int.Parse(doc.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
            string dll_name = doc.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;
            #endregion


            StringBuilder s = new StringBuilder();
            
            s.Append("<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            s.Append("<html>");
            s.Append("<head>");
            s.Append("<title>示例B/S开发平台</title>");
            s.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
            s.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
            s.Append("<script src=\"utility.js\"></script>");
            s.Append("<script src=\"setting.js\"></script>");
            s.Append("</head>");
            s.Append("<body onload=\"ResetSize()\" onresize=\"ResetSize()\">");
            s.Append("<div id=\"top\">");
            s.Append("<H1>设置</H1>");
            s.Append("</div>");
            s.Append("<div id=\"main\" class=\"setting\">");
            s.Append("<form name=\"client\" method=\"post\" action=\"?_action=updatesetting\">");

            s.Append("<table><tr>");
            // Modes 2 and 3 select their own option; any other value, including 1, shows mode 1
            // selected. For example, a stored mode of 5 displays as option 1 and is posted as 1 on
            // submit.
            if (compile_mode == 2)
            {
                s.Append("<td>编译模式:</td><td><select name=\"compilemode\"><option value=\"1\">所有页面编译成一个dll文件</option><option value=\"2\" selected>一个目录编译成一个dll文件</option><option value=\"3\">一个页面编译成一个dll文件</option></select></td>");
            }
            else if (compile_mode == 3)
            {
                s.Append("<td>编译模式:</td><td><select name=\"compilemode\"><option value=\"1\">所有页面编译成一个dll文件</option><option value=\"2\">一个目录编译成一个dll文件</option><option value=\"3\" selected>一个页面编译成一个dll文件</option></select></td>");
            }
            else
            {
                s.Append("<td>编译模式:</td><td><select name=\"compilemode\"><option value=\"1\" selected>所有页面编译成一个dll文件</option><option value=\"2\">一个目录编译成一个dll文件</option><option value=\"3\">一个页面编译成一个dll文件</option></select></td>");
            }
            s.Append("<td>默认命名空间:</td><td><input name=\"dllname\" value=\"" + dll_name + "\" size=\"20\"/></td>");

            // The password input starts empty and disabled. A disabled input is not posted, so a
            // password is only sent after the checkbox enables the field.
            s.Append("<td><input id=\"changepassword\" type=\"checkbox\" onclick=\"ChangePassword(this);\"/><label for=\"changepassword\">更改登录系统的密码:</label></td><td><input name=\"password\" type=\"password\" value=\"\" size=\"20\" disabled=\"disabled\" class=\"disabledt\"/></td>");

            s.Append("</tr></table>");

            s.Append("<table style=\"width:100%;\" class='attribtes' id='connections'>");
            s.Append("<thead><tr><th width=\"80\"><button type=\"button\" onclick=\"ListAdd()\">新建配置</button></th><th width=\"155\">数据库连接名称(英文名)</th><th width=\"65\">最大连接数</th><th width=\"100\">数据库类型</th><th>连接字符串</th><th width=\"115\">生成连接字符串</th><th width=\"50\">测试</th></tr></thead>");
            s.Append("<tbody>");
            #region
            string[] connectionnames = null;
            int[] connectionmaxpoolsizes = null;
            string[] connectiontypes = null;
            string[] connectionstrings = null;
            // Fills the four parallel arrays from develop.config; when connectionnames is null the
            // loop is skipped and the table body stays empty.
            ConnectionPool.ReadConnectionConfigFile(_physicalBSDevelopPath + "develop.config", ref connectionnames, ref connectionmaxpoolsizes, ref connectiontypes, ref connectionstrings);

            if (connectionnames != null)
            {
                for (int i = 0; i < connectionnames.Length; i++)
                {
                    s.Append("<tr>");
                    
                    s.Append("<td><button type=\"button\" onclick=\"ListRemove(this)\">移除配置</button></td>");
                    // Each row's inputs get ids suffixed with the index i, the same number passed
                    // to that row's SetConnectionString and TestConnection buttons.
                    s.Append("<td><input id=\"connectionname" + i + "\" name=\"connectionname\" maxlength=\"30\" value=\"" + connectionnames[i] + "\" style=\"width:150px\"/></td>");
                    s.Append("<td><input id=\"connectionmaxpoolsize" + i + "\" name=\"connectionmaxpoolsize\" maxlength=\"5\" value=\"" + connectionmaxpoolsizes[i] + "\" style=\"width:60px\"/></td>");
                    // A type outside the five listed values gets no select cell, so that row posts
                    // no connectiontype.
                    if (connectiontypes[i] == "excel")
                    {
                        s.Append("<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\" selected>Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (connectiontypes[i] == "access")
                    {
                        s.Append("<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\" selected>Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (connectiontypes[i] == "sqlserver")
                    {
                        s.Append("<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\" selected>SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (connectiontypes[i] == "mysql")
                    {
                        s.Append("<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\" selected>MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (connectiontypes[i] == "oracle")
                    {
                        s.Append("<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\" selected>Oracle</option></select></td>");

                    }
                    // The connection string is attribute-encoded so that quotes and ampersands in
                    // it stay inside the value attribute.
                    s.Append("<td><input id=\"connectionstring" + i + "\" name=\"connectionstring\" maxlength=\"500\" value=\"" + HttpUtility.HtmlAttributeEncode(connectionstrings[i]) + "\" style=\"width:99%;\"/></td>");
                    s.Append("<td><button type=\"button\" onclick=\"SetConnectionString(" + i + ")\">生成连接字符串</button></td>");
                    s.Append("<td><button type=\"button\" onclick=\"TestConnection(" + i + ")\">测试</button></td>");

                    s.Append("</tr>");
                }
            }
            #endregion
            s.Append("</tbody>");
            s.Append("</table>");
            s.Append("</form>");
            s.Append("</div>");

            s.Append("<div id=\"bottom\">");
            // The save and return buttons sit outside the form and call script functions rather
            // than submitting directly.
            s.Append("<pre><button type=\"button\" onclick=\"UpdateSetting();\">保存</button><button type=\"button\" onclick=\"Cancel();\">返回目录</button></pre>");
           
            s.Append("<pre id=\"message\"></pre>");
            s.Append("</div>");
            s.Append("</body>");
            s.Append("</html>");
            #region
            // Appended after the closing html tag, and only when Action left a message.
            if (!string.IsNullOrEmpty(_message))
            {
                s.Append("<script>");
                s.Append("ShowMessageDialog(\"提示\",\"" + _message + "\");");
                s.Append("</script>");
            }
            #endregion

            return s;
        }
    }
}
