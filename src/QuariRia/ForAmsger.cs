/*
 * Sends a notification to a remote handler on a separate thread, either through the static
 * AMsgerSet with four fixed fields or through an instance whose properties are filled in and then
 * posted with Set(). Both paths pack the values into a string dictionary and hand it to Set_Th,
 * which starts a new Thread running the static Set(object). That method turns every entry into a
 * query parameter and calls Z_F.GetWeb. The caller returns as soon as the thread starts and never
 * sees the response.
 */
using System.Collections.Generic;
using System.Threading; 
namespace QuariRia
{
    public class ForAmsger
    {
        /// <summary>
        /// 发送通知接收用户
        /// </summary>
        private string _Users;

        public string Users
        {
            get { return _Users; }
            set { _Users = value; }
        }

        /// <summary>
        /// 提示类型
        /// </summary>

        private string _Types = "提醒系统,温馨提醒";

        public string Types
        {
            get { return _Types; }
            set { _Types = value; }
        }


        /// <summary>
        /// 发送人 默认空
        /// </summary>

        private string _Fill = "";

        public string Fill
        {
            get { return _Fill; }
            set { _Fill = value; }
        }

        /// <summary>
        /// 发送内容
        /// </summary>

        private string _Content;

        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        /// <summary>
        /// 消息类型 默认0系统消息 1网博文档 2网博工作日志 3外发邮件 4固定电话 5网博审核 6打卡异常 7私信消息 11应收管理日志 21客户资料审核日志 31公司账户申请日志
        /// </summary>

        private int _MsgType = 0;

        public int MsgType
        {
            get { return _MsgType; }
            set { _MsgType = value; }
        }

        /// <summary>
        /// 需要人工确认 默认0直接发送 1提醒确认
        /// </summary>

        private int _NeedConfirm = 0;

        public int NeedConfirm
        {
            get { return _NeedConfirm; }
            set { _NeedConfirm = value; }
        }

        /// <summary>
        /// 发送的内容格式 默认1内容在ContentText字段 2内容在Params的jsondata字段
        /// </summary>

        private int _ContentType = 1;

        public int ContentType
        {
            get { return _ContentType; }
            set { _ContentType = value; }
        }


        private string _FillName = "";
        //* 发送人中文名 必须
        public string FillName
        {
            get { return _FillName; }
            set { _FillName = value; }
        }




        private string _AMIP = "";
        //* AMsger客户端IP，默认为127.0.0.1。 选填
        public string AMIP
        {
            get { return _AMIP; }
            set { _AMIP = value; }
        }




        //* AM 账户用户名 选填
        private string _User = "";
        public string User
        {
            get { return _User; }
            set { _User = value; }
        }






        //AM 账户密码 选填
        private string _Pwd = "";
        public string Pwd
        {
            get { return _Pwd; }
            set { _Pwd = value; }
        }


        #region AM线程访问 静态方法

        /// <summary>
        /// 简易访问
        /// </summary>
        /// <param name="Users_APP">用户工号 多个,接收应用程序端固定为Rhino.Im.Client.AMsgerService</param>
        /// <param name="Content_APP">发送内容</param>
        /// <param name="FillName">发送人</param>
        /// <param name="Types">标题 默认 提醒系统,温馨提醒</param>
        public static void AMsgerSet(string Users_APP, string Content_APP, string FillName = "", string Types = "提醒系统,温馨提醒")
        {
            // Only these four keys are sent here; MsgType, NeedConfirm, ContentType, Fill and the
            // account fields are left out of the request rather than sent with their defaults.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Users", Users_APP);
            dic.Add("Content", Content_APP);
            dic.Add("FillName", FillName);
            dic.Add("Types", Types);
            Set_Th(dic);
        }

        /// <summary>
        /// 访问
        /// </summary>
        public void Set()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Users", Users);
            dic.Add("Types", Types);
            dic.Add("Fill", Fill);
            dic.Add("Content", Content);
            dic.Add("MsgType", MsgType.ToString());
            dic.Add("NeedConfirm", NeedConfirm.ToString());
            dic.Add("ContentType", ContentType.ToString());
            dic.Add("FillName", FillName);
            // AMIP is sent only when set, so an empty value leaves the key out of the query
            // instead of sending an empty parameter.
            if (AMIP != "")
            {
                dic.Add("AMIP", AMIP);
            }
            // The account pair goes together: if either User or Pwd is empty, neither is added.
            if (User != "" && Pwd != "")
            {
                dic.Add("User", this.User);
                dic.Add("Pwd", Pwd);
            }

            Set_Th(dic);
        }


        #endregion

        #region 线程访问

        /// <summary>
        /// 线程访问
        /// </summary>
        private static void Set_Th(Dictionary<string, string> dic)
        {
            // Set here resolves to the static Set(object) overload, the only one matching
            // ParameterizedThreadStart; the instance Set() is a different method. The new thread
            // is a foreground thread by default, so the process does not exit while it is still
            // running.
            Thread th = new Thread(new ParameterizedThreadStart(Set));
            th.Start(dic);
        }

        /// <summary>
        /// 访问
        /// </summary>
        private static void Set(object obj)
        {
            Dictionary<string, string> dic = (Dictionary<string, string>)obj;
            // The query starts with an empty Ip parameter, and each entry appends &key=value with
            // the key as is and the value passed through F.FDES(value, 1). For entries Users=a and
            // Content=b the result is ?Ip=&Users=FDES(a)&Content=FDES(b), in the dictionary's
            // enumeration order.
            string Url = "?Ip=";
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                Url = Url + "&" + kvp.Key + "=" + F.FDES(kvp.Value, 1);
            }
            // The response string is discarded, so nothing about the outcome reaches the code that
            // called Set or AMsgerSet.
            Config.Z_F.GetWeb("A_ForAMsger/AMsgerSet.ashx" + Url);
        }

        #endregion
    }
}
