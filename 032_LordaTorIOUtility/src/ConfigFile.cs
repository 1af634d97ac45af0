/*
 * Loads XML files by physical path and keeps each parsed document in a static dictionary shared by
 * all callers. A cached copy is used until `ClearCache` empties the whole dictionary.
 */
using System.Collections.Generic;
using System.Xml;

namespace LordaTor.IOUtility {
	/// <summary>
	/// 配置文件（XML），按路径缓存
	/// </summary>
	public class ConfigFile {
		private static readonly Dictionary<string, XmlDocument> _cache = new Dictionary<string, XmlDocument>();

		/// <summary>
		/// 读取配置文件，第一次读取后缓存，修改文件后调用 <see cref="ClearCache"/>
		/// </summary>
		/// <param name="physicalPath">物理路径</param>
		public static XmlDocument Read( string physicalPath ) {
			// `Dictionary` is not thread-safe, so the lookup and the insert both run under the
			// same lock.
			lock( _cache ) {
				XmlDocument document;
				if( ! _cache.TryGetValue( physicalPath, out document ) ) {
					document = new XmlDocument();
					// With no resolver, DTDs or external entities that the file references are not
					// fetched while it loads.
					document.XmlResolver = null;
					document.Load( physicalPath );
					_cache[physicalPath] = document;
				}
				return document;
			}
		}

		/// <summary>
		/// 清除缓存
		/// </summary>
		public static void ClearCache() {
			lock( _cache ) {
				_cache.Clear();
			}
		}
	}
}
