/*
 * Builds every API request by prefixing a relative handler path with the shared ApiUrl. The XML
 * overloads load the response into a DataSet and return one table from it, optionally filtered
 * through F.FWhere; GetWeb forwards the full address to JM.GetWeb and returns its text. The XML
 * readers swallow every exception and return a new, empty DataTable, so callers see a failed
 * request, bad XML or an out-of-range table index as zero rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QuariRia.Config
{
    public class Z_F
    {
        /// <summary>
        /// API Url
        /// </summary>
        public static string ApiUrl = "http://192.168.0.102/API/";//测试

        #region XML文件

        /// <summary>
        /// 返回XML文件所有数据
        /// </summary>
        /// <param name="Path">API XML开启路径</param>
        public static DataTable XML(string Path)
        {
            Path = ApiUrl + Path;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                ds.ReadXml(Path);
                dt = ds.Tables[0];
            }
            catch (Exception)
            { }
            return dt;
        }

        /// <summary>
        /// 返回XML文件指定一个表
        /// </summary>
        /// <param name="Path">API XML开启路径</param>
        /// <param name="i">指定DT位置</param>
        public static DataTable XML(string Path, int i)
        {
            Path = ApiUrl + Path;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                ds.ReadXml(Path);
                // An index past the last table throws inside the try and yields the empty table,
                // e.g. i = 2 when the response holds only two tables.
                dt = ds.Tables[i];
            }
            catch (Exception)
            { }
            return dt;
        }

        /// <summary>
        /// 返回XML文件指定一个表
        /// </summary>
        /// <param name="Path">API XML开启路径</param>
        /// <param name="where">过滤语句</param>
        /// <param name="i">过滤之后数据表内位置</param>
        public static DataTable XML(string Path, string where, int i)
        {
            Path = ApiUrl + Path;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                ds.ReadXml(Path);
                // The filter runs on table i before anything is returned, so a where text that
                // F.FWhere rejects also ends in the empty table.
                dt = F.FWhere(ds.Tables[i], where);
            }
            catch (Exception)
            { }
            return dt;
        }

        #endregion

        #region 网络访问

        /// <summary>
        /// 发送Http请求
        /// </summary>
        /// <param name="Path">API XML开启路径</param>
        public static string GetWeb(string Path)
        {
            Path = ApiUrl + Path;
            return JM.GetWeb(Path);
        }

        #endregion
    }
}
