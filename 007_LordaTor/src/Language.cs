/*
 * Loads translation tables from XML ".config" files into a process-wide static cache and
 * translates strings between languages through them. Each language name maps to a sorted table
 * from key to value. GetValue treats the keys as the "english" text, so it translates either
 * directly by key or by a reverse lookup of the source value. Load must run for a directory before
 * GetValue can find its entries. A string that cannot be translated is returned unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace LordaTor
{
	/// <summary>
	/// 语言
	/// </summary>
	public class Language
	{
		/// <summary>
		/// Directories already loaded, which keeps Load from reading the same directory twice. This
		/// list also serves as the lock object.
		/// </summary>
		static private List<string> _physicalPaths = new List<string>();
		static private Dictionary<string, SortedList<string, string>> _languages = new Dictionary<string, SortedList<string, string>>();
		static private string _defaultLanguage = null;

		#region 载入

		/// <summary>
		/// 载入配置文件
		/// </summary>
		/// <param name="physicalPath">路径</param>
		static public void Load(string physicalPath)
		{
			// Checks once outside the lock and again inside it, so a directory loaded by another
			// thread while this one waited is not read a second time.
			if (!_physicalPaths.Contains(physicalPath))
			{
				lock (_physicalPaths)
				{
					if (!_physicalPaths.Contains(physicalPath))
					{
						XmlTextReader reader = null;

						try
						{
							var directory = new DirectoryInfo(physicalPath);
							// Reads only files directly in the directory whose extension is
							// exactly ".config".
							var files = directory.GetFiles();
							for (var f = 0; f < files.Length; f++)
							{
								if (files[f].Extension == ".config")
								{
									reader = new XmlTextReader(files[f].FullName);
									reader.XmlResolver = null;

									var languageDoc = new XmlDocument();
									languageDoc.Load(reader);
									var languageNodes = languageDoc.GetElementsByTagName("language");
									var languageCount = languageNodes.Count;
									if (languageCount > 0)
									{
										XmlNodeList itemNodes = null;
										var itemCount = 0;
										string key = null, value = null;
										for (var l = 0; l < languageCount; l++)
										{
											itemNodes = languageNodes[l].ChildNodes;
											itemCount = itemNodes.Count;
											if (itemCount > 0)
											{
												// A language is registered only when its element has
												// child nodes. Its isdefault attribute is read only
												// when the name is first seen, and a later default
												// language replaces an earlier one.
												if (!_languages.ContainsKey(languageNodes[l].Attributes["name"].Value))
												{
													_languages.Add(languageNodes[l].Attributes["name"].Value, new SortedList<string, string>());
													if (languageNodes[l].Attributes["isdefault"] != null
														&& Convert.ToBool(languageNodes[l].Attributes["isdefault"].Value))
													{
														_defaultLanguage = languageNodes[l].Attributes["name"].Value;
													}
												}
												for (var i = 0; i < itemCount; i++)
												{
													// Comments, whitespace and other non-element
													// children are skipped.
													if (itemNodes[i].NodeType != XmlNodeType.Element)
														continue;
													key = itemNodes[i].Attributes["name"].Value;
													// The first entry for a key wins, and later
													// duplicates in any file are ignored. An item
													// without a value attribute maps to its own key.
													if (!_languages[languageNodes[l].Attributes["name"].Value].ContainsKey(key))
													{
														if (itemNodes[i].Attributes["value"] != null)
														{
															value = itemNodes[i].Attributes["value"].Value;
														}
														else
														{
															value = key;
														}
														_languages[languageNodes[l].Attributes["name"].Value].Add(key, value);
													}
												}
											}
										}
									}
								}
							}
						}
						finally
						{
							if (reader != null)
							{
								reader.Close();
							}
						}
						// Reached only when every file loaded without an exception, so a directory
						// that failed to load is read again on the next call.
						_physicalPaths.Add(physicalPath);
					}
				}
			}
		}

		/// <summary>
		/// 清除缓存
		/// </summary>
		static public void ClearCache()
		{
			// The loaded paths are forgotten too, so the next Load of a path reads its files again.
			_physicalPaths.Clear();
			_languages.Clear();
			// With no default language, GetValue returns its input unchanged whenever destLanguage
			// is empty.
			_defaultLanguage = null;
		}

		#endregion

		#region 语言处理

		/// <summary>
		/// 转换语言
		/// </summary>
		/// <param name="sourceLanguage">源语种</param>
		/// <param name="destLanguage">目标语种</param>
		/// <param name="value">值</param>
		/// <returns>转换结果</returns>
		static public string GetValue(string sourceLanguage, string destLanguage, string value)
		{
			if (string.IsNullOrEmpty(sourceLanguage))
				return value;
			if (string.IsNullOrEmpty(destLanguage))
			{
				if (_defaultLanguage != null)
					destLanguage = _defaultLanguage;
				else
					return value;
			}

			// Same source and target languages, or a missing source language, return the value
			// untouched.
			if (sourceLanguage != destLanguage)
			{
				if (sourceLanguage == "english")
				{
					if (_languages.ContainsKey(destLanguage) && _languages[destLanguage].ContainsKey(value))
					{
						return _languages[destLanguage][value];
					}
					else
					{
						return value;
					}
				}
				else
				{
					if (_languages.ContainsKey(sourceLanguage) && _languages[sourceLanguage].ContainsValue(value))
					{
						if (destLanguage == "english")
						{
							// A non-english source is searched by value, and the matching key is
							// the english text. If several keys share a value, IndexOfValue picks
							// the first one in sorted key order.
							return _languages[sourceLanguage].Keys[_languages[sourceLanguage].IndexOfValue(value)];
						}
						else
						{
							if (_languages.ContainsKey(destLanguage))
							{
								// Translates through the shared key. For example, if the source
								// maps "Save" to "S1" and the target maps "Save" to "D1", then
								// "S1" becomes "D1".
								var key = _languages[sourceLanguage].Keys[_languages[sourceLanguage].IndexOfValue(value)];
								if (_languages[destLanguage].ContainsKey(key))
								{
									return _languages[destLanguage][key];
								}
								else
								{
									return value;
								}
							}
							else
							{
								return value;
							}
						}
					}
					else
					{
						return value;
					}
				}
			}
			else
			{
				return value;
			}
		}

		#endregion
	}
}
