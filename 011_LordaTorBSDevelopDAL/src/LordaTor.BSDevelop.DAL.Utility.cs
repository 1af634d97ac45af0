/*
 * Static helpers that check database connections and describe their schema as text. TryConnection
 * builds and opens one connection from a type name and a connection string. TryConnectionAll opens
 * each connection named in ConnectionPool and stops at the first failure. GetStructure opens each
 * pooled connection, lists its tables and views, filters out built-in Access and Oracle objects,
 * and writes everything as nested JavaScript array text. Status text is passed back through the
 * ref message parameter.
 */
using System;
using System.Collections;
using LordaTor.DBUtility;

namespace LordaTor.BSDevelop.DAL
{
	public class Utility
	{
		#region 原有的方法

		public static bool TryConnection(ref string message,string physicalApplicationPath,string connectionType,string connectionString)
		{
			try
			{
				// 尝试连接
				ConnectionType 	type = Connection.ParseConnectionType(connectionType);
				// Only Access connection strings get the application path put in place of the
				// placeholder; other types keep the string as given.
				if(type == ConnectionType.Access) // 替换 '{$physicalapplicationpath}' 字符
				{
					connectionString = connectionString.Replace("{$physicalapplicationpath}",physicalApplicationPath);
				}
				Connection connection = new Connection(type,connectionString);
				// Any failure in parsing, building or opening is caught below, so the caller gets
				// false and the error text instead of an exception.
				connection.Open();
				connection.Dispose();
				message = "连接成功";
				// 有消息
				return true;
			}
			catch(Exception ee)
			{
				message = "连接失败," + ee.Message;
				// 有消息
				return false;
			}
		}

		/// <summary>
		/// 试探所有连接
		/// </summary>
		/// <returns></returns>
		public static bool TryConnectionAll(ref string message)
		{
			string[] names = ConnectionPool.GetConnectionNames();
			// If no names come back, the loop is skipped and the check still reports success.
			if(names != null)
			{
				for(int i = 0; i < names.Length; i++)
				{
					Connection cn = null;
					try
					{
						cn = ConnectionPool.GetConnection(names[i]);
						cn.Open();
					}
					catch(Exception ee)
					{
						// The first connection that fails to open ends the check, and the message
						// names that connection.
						message = "数据库连接 " + names[i] + " 打开失败," + ee.Message;
						return false;
					}
				}
			}
			message = "数据库连接检测通过";
			return true;
		}

		public static string GetStructure()
		{
			// 返回 js 分析结构脚本
			string result = "[";

			// 取出所有连接名，例如可能有连接 'system' 和 'user'
			string[] connNames = ConnectionPool.GetConnectionNames();
			if(connNames != null)
			{
				for(int k = 0; k < connNames.Length; k++)
				{
					// This length is remembered so the catch can cut off any partial text written
					// for this connection.
					int resultLength = result.Length;
					try
					{
						// 每个循环处理一个连接，返回连接所有内容
						Connection conn = ConnectionPool.GetConnection(connNames[k]);
						conn.Open();

						// 返回该连接的所有表和视图
						string [] names = conn.ShowTablesAndViews();
						if(names != null)
						{
							if(conn.Type == ConnectionType.Access)
							{
								// 过滤掉 access 数据库的内置对象
								ArrayList al = new ArrayList();
								for(int i = 0; i < names.Length; i++)
								{
									// Access objects whose names start with "MSys" are left out.
									if(!names[i].StartsWith("MSys"))
									{
										al.Add(names[i]);
									}
								}
								// 如果至少有一个数据表，返回数组，否则返回 null
								if(al.Count > 0)
								{
									names = new string[al.Count];
									for(int i = 0; i < names.Length; i++)
									{
										names[i] = al[i].ToString();
									}
								}
								else
								{
									names = null;
								}
							}
							else if(conn.Type == ConnectionType.Oracle)
							{
								// 过滤掉 oracle 数据库的系统表
								ArrayList al = new ArrayList();
								for(int i = 0; i < names.Length; i++)
								{
									if(names[i] != "SQLPLUS_PRODUCT_PROFILE" &&
										names[i] != "PRODUCT_PRIVS" &&
										names[i] != "HELP" &&
										!names[i].StartsWith("LOGMNRC_") &&
										!names[i].StartsWith("LOGMNRP_") &&
										!names[i].StartsWith("MVIEW_") &&
										!Text.Contains(names[i],"$"))
									{
										// An Oracle object is kept only if it passes the name
										// filters and ShowColumns returns a non-null result for
										// it.
										if(conn.ShowColumns(names[i]) != null)
										{
											al.Add(names[i]);
										}
									}
								}
								// 如果至少有一个数据表，返回数组，否则返回 null
								if(al.Count > 0)
								{
									names = new string[al.Count];
									for(int i = 0; i < names.Length; i++)
									{
										names[i] = al[i].ToString();
									}
								}
								else
								{
									names = null;
								}
							}
						}

						// A connection with no objects left after filtering adds nothing to the
						// output.
						if(names != null)
						{
							// The result still equal to "[" means this is the first entry, so no
							// comma goes before it.
							if(result == "[")
							{
								result += "[";
							}
							else
							{
								result += ",[";
							}
							// 返回连接名
							result += "'" + connNames[k] + "'";
							result += ",[";
							if(names != null)
							{
								// 拼出数组
								for(int j = 0; j < names.Length; j++)
								{
									if(j == 0)
									{
										result += "[";
									}
									else
									{
										result += ",[";
									}
									result += "'" + names[j] + "'";
									result += ",[";
									// 返回数据表的所有列
									Column[] columns = conn.ShowColumns(names[j]);
									if(columns != null)
									{
										for(int m = 0; m < columns.Length; m++)
										{
											if(m == 0)
											{
												result += "['" + columns[m].Name + "','" + columns[m].Type.ToString() + "']";
											}
											else
											{
												result += ",['" + columns[m].Name + "','" + columns[m].Type.ToString() + "']";
											}
										}
									}
									result += "]";
									result += "]";
								}
							}
							// Each connection entry has the form ['name',[tables],'name']. For
							// example, connection system with table T and column Id gives
							// [['system',[['T',[['Id','<type text>']]]],'system']].
							result += "]";
							// 返回连接名
							result += ",'" + connNames[k] + "'";
							result += "]";
						}
					}
					catch
					{
						// On any error the text goes back to how it was before this connection, so
						// that connection is left out and the rest of the array stays well formed.
						result = result.Substring(0, resultLength);
					}
				}
			}
			result += "]";
			return result;
		}

		#endregion
	}
}
