/*
 * Posts work notifications and review notifications to two remote handlers, each on its own new
 * thread. The public Set overloads build a dictionary with juser, nr and fuser and pass mode 1;
 * the public Set1 builds juser, url, title and app and passes mode 2. Set_Th maps mode 1 to the
 * private Set1(object), which calls Send1.ashx, and any other mode to Set2, which calls
 * Send2.ashx. Both build the same ?Ip=&key=value query.
 */
using System.Collections.Generic;
using System.Threading;

namespace QuariRia
{
    /// <summary>
    /// 访问网博团队管理 发送工作通知的类
    /// </summary>
    public class GXT
    {
        /// <summary>
        /// 发送工作通知
        /// </summary>
        /// <param name="juser">接收人 网博账号</param>
        /// <param name="nr">提示内容</param>
        public static void Set(string juser, string nr)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("juser", juser);
            dic.Add("nr", nr);
            // Without an explicit sender, the fixed account WXTS is sent as fuser.
            dic.Add("fuser", "WXTS");
            Set_Th(dic, 1);
        }
        /// <summary>
        /// 发送工作通知 自定义发送人
        /// </summary>
        /// <param name="juser">接收人 网博账号</param>
        /// <param name="nr">提示内容</param>
        /// <param name="fuser">发送人 网博账号</param>
        public static void Set(string juser, string nr, string fuser)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("juser", juser);
            dic.Add("nr", nr);
            dic.Add("fuser", fuser);
            Set_Th(dic, 1);
        }

        /// <summary>
        /// 发送审核通知
        /// </summary>
        /// <param name="juser">接收人 权限ID</param>
        /// <param name="url">页面路径</param>
        /// <param name="title">标题</param>
        /// <param name="app">模块名称</param>
        public static void Set1(string juser, string url, string title, string app)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("juser",juser);
            dic.Add("url", url);
            dic.Add("title", title);
            dic.Add("app",app);
            // Mode 2 routes this to the private Set2, not to the private Set1 overload that shares
            // this method's name.
            Set_Th(dic, 2);
        }

        #region 线程访问

        /// <summary>
        /// 线程访问
        /// </summary>
        private static void Set_Th(Dictionary<string, string> dic,int i)
        { 
            Thread th;
            // Any value other than 1 falls through to Set2; the callers here pass only 1 or 2.
            if (i==1)
            {
                th = new Thread(new ParameterizedThreadStart(Set1));
                th.Start(dic);
            }
            else
            {
                th = new Thread(new ParameterizedThreadStart(Set2));
                th.Start(dic);
            }
        }

        /// <summary>
        /// 发送工作通知
        /// </summary>
        private static void Set1(object obj)
        {
            Dictionary<string, string> dic = (Dictionary<string, string>)obj;
            string Url = "?Ip=";
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                // Keys go out unchanged and only the values are passed through F.FDES(value, 1);
                // the leading ?Ip= carries an empty value.
                Url = Url + "&" + kvp.Key + "=" + F.FDES(kvp.Value, 1);
            }
            // The response is discarded; callers of Set and Set1 get no result.
            Config.Z_F.GetWeb("A_Gxt/Send1.ashx" + Url);
        }

        /// <summary>
        /// 发送审核通知
        /// </summary>
        private static void Set2(object obj)
        {
            Dictionary<string, string> dic = (Dictionary<string, string>)obj;
            string Url = "?Ip=";
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                Url = Url + "&" + kvp.Key + "=" + F.FDES(kvp.Value, 1);
            }
            Config.Z_F.GetWeb("A_Gxt/Send2.ashx" + Url);
        }

        #endregion
    }
}
