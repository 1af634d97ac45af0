/*
 * Keeps project settings (compile mode, assembly name, current path, package password) in static
 * fields filled from an XML config file, and writes them back. Load parses the file once. When the
 * file leaves the name or password empty, Load fills the gap and saves it through SetAttribute,
 * which reuses the path Load stored. ReLoad clears the once-only flag so Load runs again. Write
 * edits the file directly and does not touch the static fields, so a ReLoad is needed to see its
 * values.
 */
using System;
using System.Xml;
using LordaTor;
using LordaTor.BSDevelop.BLL;
using LordaTor.DBUtility;

namespace LordaTor.BSDevelop.BLL
{
	/// <summary>
	/// Config 的摘要说明。
	/// </summary>
	public class Config
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public Config()
		{}

		/// <summary>
		/// 当前的路径
		/// </summary>
		public static string CurrentPath = "";

		/// <summary>
		/// 程序集名称
		/// </summary>
		public static string DllName = "myproject";

		/// <summary>
		/// 编译方式
		/// </summary>
		public static int CompileMode = 1;

		/// <summary>
		/// 密码
		/// </summary>
		public static string PassWord="hailisoft";

		
		/// <summary>
		/// Set by Load so later calls skip parsing; only ReLoad clears it.
		/// </summary>
		private static bool _isLoad= false;

		/// <summary>
		/// Path from the last Load; SetAttribute reads and saves this file.
		/// </summary>
		private static string _physicalConfigFilePath="";


		/// <summary>
		/// 读取配置文件，将项目配置文件中的属性加载到对应的静态变量中
		/// </summary>
        public static void Load(string physicalConfigFilePath)
        {
            //防止重复加载
            if (!_isLoad)
            {
                //项目配置文件路径
                _physicalConfigFilePath = physicalConfigFilePath;

                // The flag is set before parsing, so if reading throws, later Load calls still do
                // nothing until ReLoad is called.
                _isLoad = true;
                XmlTextReader reader = null;
                try
                {

                    reader = new XmlTextReader(_physicalConfigFilePath);
                    // A null resolver stops the reader from fetching external resources such as
                    // DTDs.
                    reader.XmlResolver = null;
                    XmlDocument doc = new XmlDocument();
                    // Each element read below must exist with its attribute, or Item(0) yields
                    // null and the access throws; a non-numeric mode makes int.Parse throw. Fields
                    // assigned before a failure keep their new values.
                    doc.Load(reader);

                    //编译方式
                    CompileMode = int.Parse(doc.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);

                    //项目名
                    DllName = doc.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;

                    //当前路径
                    CurrentPath = doc.GetElementsByTagName("currentpath").Item(0).Attributes["value"].Value;

                    //文件解压密码
                    PassWord = doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value;

                    // Closed here so SetAttribute can reopen and save the same file.
                    reader.Close();

                    //如果项目名为空，设置一个随机字符串
                    if (DllName == null || DllName.Length == 0)
                    {
                        DllName = Random.NextLetters(5);
                        // Saved at once so the next load reads this name instead of generating
                        // another.
                        SetAttribute("dllname", "value", DllName);
                    }

                    //如果文件解压密码为空，设置密码为"hailisoft",不做设置的时候，打包文件的读取关闭了密码功能
                    if (PassWord == null || PassWord.Length == 0)
                    {
                        // The value is stored in the form Security.AESEncrypt returns, with the
                        // same arguments Write uses.
                        PassWord = Security.AESEncrypt("hailisoft", "lordator", "lordator", false);
                        SetAttribute("password", "value", PassWord);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 重新读取配置文件
        /// </summary>
        public static void ReLoad(string physicalConfigFilePath)
        {
            // Static fields keep their current values until Load overwrites them.
            _isLoad = false;
            Load(physicalConfigFilePath);
        }

        /// <summary>
        /// 更新编译方式、项目名称、连接字符串、文件解压密码
        /// </summary>
        public static void Write(string physicalConfigFilePath, int compileMode, string dllName, string password, string[] connectionNames, int[] connectionMaxPoolSizes, string[] connectionTypes, string[] connectionStrings)
        {
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(physicalConfigFilePath);
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                // Closed before doc.Save writes to the same path.
                reader.Close();

                //编译方式
                doc.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value = compileMode.ToString();

                //项目名称
                doc.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value = dllName;

                //文件解压密码
                if (password != null && password.Length > 0)
                {
                    // A null or empty password leaves the stored one unchanged.
                    doc.GetElementsByTagName("password").Item(0).Attributes["value"].Value = Security.AESEncrypt(password, "lordator", "lordator", false);
                }
                // Saved before ConnectionPool.WriteConnectionConfigFile receives the same path.
                doc.Save(physicalConfigFilePath);

                //更新连接字符串
                ConnectionPool.WriteConnectionConfigFile(physicalConfigFilePath, connectionNames, connectionMaxPoolSizes, connectionTypes, connectionStrings);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

		/// <summary>
		/// 为指定节点设置属性值
		/// </summary>
		private static void SetAttribute(string tagName,string atributeName,string atributeValue)
		{
			XmlTextReader reader = null;
			try
			{                
				// Uses the path stored by Load; before any Load it is empty.
				reader = new XmlTextReader(_physicalConfigFilePath);
				reader.XmlResolver = null;
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				reader.Close();

				// Only the first element with the tag is changed.
				doc.GetElementsByTagName(tagName).Item(0).Attributes[atributeName].Value = atributeValue;
				doc.Save(_physicalConfigFilePath);
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
		}

	}
}
