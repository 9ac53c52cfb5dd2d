/*
 * Reads the system name from appSettings for other classes in the assembly, such as the default
 * sender in SMS, turning a missing key, an empty value or the placeholder 系统名称 into an empty
 * string.
 */
using System;
using System.Web;

using System.Configuration;
namespace QuariRia.Config
{
    public class SysConfig
    {
        #region 系统配置当前类使用的方法
        /// <summary>
        /// 来自：Web.Config
        /// 功能：获得特定的配置文件（字符型）,获得Web.config中的appSettings中的内容，字节为 \"key\";
        /// </summary>
        private static string GetConfig(string str)
        {
            return ConfigurationManager.AppSettings[str].ToString();
        }


        #endregion

        #region 系统配置

        /// <summary>
        /// 获得系统名称
        /// </summary>
        internal static string Get_SystemName()
        {
            string systemName = "";
            try
            {
                // A missing key makes GetConfig throw, because the indexer gives null and ToString
                // is then called on it; the catch below turns that into "".
                systemName = GetConfig("SystemName");
                if ((!"系统名称".Equals(systemName)) && (!"".Equals(systemName)))
                { }
                else
                {
                    systemName = ""; 
                }
            }
            catch (Exception)
            {
                systemName = "";
            }
            return systemName;
        }


        #endregion
    }
}
