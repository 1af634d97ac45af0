/*
 * Read-side helpers for the site's pages: each method creates a fresh data-access object and
 * returns its row, table, ID array or paging result unchanged, with no caching or checks of its
 * own. Province and city lookups, paging by province, city or keyword, and settings reads all
 * follow that one pattern. The class also holds static keyword state, whose template table is
 * prepared in the static constructor.
 */
using System.Data;
using System.Collections.Generic;

using LordaTor.Region.DAL;
using LordaTor.SearchEngine.DAL;

namespace LordaTor.SearchEngine.BLL
{
    #region Utility

    /// <summary>
    /// 工具类
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Static keyword state shared by all callers: a sorted list keyed by long, a template
        /// table whose only column, Title, is added in the static constructor, and a dedicated lock
        /// object.
        /// </summary>
        private static SortedList<long, string> _keywords = new SortedList<long, string>();
        private static DataTable _keywordsStruct = new DataTable("datatable");
        private static object _keywordsLock = new object();
        
        static Utility()
        {
            // Runs once before the class is first used, so the template table already has its
            // Title column when any member reads it.
            _keywordsStruct.Columns.Add("Title");
        }

        #region GetSetting

        /// <summary>
        /// 获得设置信息
        /// </summary>
        public static DataRow GetSetting()
        {
            Setting setting = new Setting();

            // Reads the row with key 1, the row Action.UpdateSetting writes.
            return setting.GetRow(1);
        }

        #endregion

        #region GetInfoPaging

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(int pageSize, int pageNo)
        {
            Info info = new Info();

            return info.GetPaging(pageSize, pageNo);   
        }

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(byte provinceID, int pageSize, int pageNo)
        {
            // Overloads are chosen by argument type: byte selects province and short selects city.
            // A constant int argument binds to the byte overload because byte converts to short,
            // so cast to short to filter by city.
            Info info = new Info();

            return info.GetPaging(provinceID, pageSize, pageNo);
        }

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(short cityID, int pageSize, int pageNo)
        {
            Info info = new Info();

            return info.GetPaging(cityID, pageSize, pageNo);
        }

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(string keyword, int pageSize, int pageNo)
        {
            Info info = new Info();

            return info.GetPaging(keyword, pageSize, pageNo);
        }

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(byte provinceID, string keyword, int pageSize, int pageNo)
        {
            Info info = new Info();

            // Combines the province filter with a keyword; the keyword is passed on exactly as
            // given, with no trimming or length check here.
            return info.GetPaging(provinceID, keyword, pageSize, pageNo);
        }

        /// <summary>
        /// 获得信息分页数据
        /// </summary>
        public static DataPaging GetInfoPaging(short cityID, string keyword, int pageSize, int pageNo)
        {
            Info info = new Info();

            return info.GetPaging(cityID, keyword, pageSize, pageNo);
        }

        #endregion

        #region GetProvince, GetProvinceTop

        /// <summary>
        /// 获得指定的省份的信息 
        /// </summary>
        public static DataRow GetProvince(byte id)
        {
            Province province = new Province();

            return province.GetRow(id);
        }

        /// <summary>
        /// 获得热门排名前 5 的省份的信息
        /// </summary>
        public static DataTable GetProvinceTop()
        {
            Province province = new Province();

            return province.GetTop();
        }

        #endregion

        #region GetCity, GetCityIDs, GetCityTop

        /// <summary>
        /// 获得指定的城市的信息
        /// </summary>
        public static DataRow GetCity(short id)
        {
            City city = new City();

            return city.GetRow(id);
        }

        /// <summary>
        /// 获得指定的省份下的城市主键列表
        /// </summary>
        public static short[] GetCityIDs(byte provinceID)
        {
            City city = new City();

            // The province ID is passed straight to City.GetIDs; no lookup checks first that the
            // province exists.
            return city.GetIDs(provinceID);
        }

        /// <summary>
        /// 获得指定的省份下热门排名前 5 的城市的信息
        /// </summary>
        public static DataTable GetCityTop(byte provinceID)
        {
            City city = new City();

            return city.GetTop(provinceID);
        }

        #endregion

        #region GetHotKeywordTop

        /// <summary>
        /// 获得热门关键词的排行表
        /// </summary>
        public static DataTable GetHotKeywordTop(string keyword)
        {
            Setting setting = new Setting();

            // Hot keywords come from settings row 1, the row Action.UpdateSetting writes.
            return setting.GetHotKeywordTop(1);
        }

        #endregion

    }

    #endregion

}
