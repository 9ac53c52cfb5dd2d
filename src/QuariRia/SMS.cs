/*
 * Queues a text message by posting it to the A_Sms handler on a new thread. The shorter AddSMS
 * overloads fill in the current time and, when no sender is given, the configured system name. The
 * four-argument overload then packs the values into a positional list that the private Set reads
 * back by index.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

namespace QuariRia
{
    /// <summary>
    /// 短信发送的类
    /// </summary>
    public class SMS
    {
         /// <summary>
        /// 发送短信的函数
        /// </summary>
        /// <param name="mbno">手机号码</param>
        /// <param name="msg">短信内容</param>
        public static void AddSMS(long mbno, string msg)
        {
            AddSMS(mbno, msg, DateTime.Now, Config.SysConfig.Get_SystemName());
        }

        /// <summary>
        /// 发送短信的函数
        /// </summary>
        /// <param name="mbno">手机号码</param>
        /// <param name="msg">短信内容</param>
        /// <param name="name">发送人姓名</param>
        public static void AddSMS(long mbno, string msg, string name)
        {
            AddSMS(mbno, msg, DateTime.Now, name);
        }

        /// <summary>
        /// 发送短信的函数
        /// </summary>
        /// <param name="mbno">手机号码</param>
        /// <param name="msg">短信内容</param>
        /// <param name="sendtime">发送时间</param>
        /// <param name="Name">发送人名字</param>
        public static void AddSMS(long mbno, string msg, DateTime sendtime, string Name)
        {
            Thread th = new Thread(Set);
            List<string> lis = new List<string>();
            lis.Add(mbno.ToString());
            lis.Add(msg);
            // sendtime.ToString() uses the current culture's default format, so the text that is
            // sent depends on the server's culture.
            lis.Add(sendtime.ToString());
            lis.Add(Name);
            // JM.ip() is evaluated here on the calling thread, before the new thread starts; the
            // empty entry after it is sent as Url.
            lis.Add(JM.ip());
            lis.Add("");
            th.Start(lis);
        }

        /// <summary>
        /// 发送短信的函数
        /// </summary>
        private static void Set(object obj)
        {
            List<string> lis = (List<string>)obj;
            // Indexes 0 to 5 map to mbno, msg, sendtime, v1, ip and Url, so the list order in
            // AddSMS must stay in step with this line.
            Config.Z_F.GetWeb("A_Sms/AddSMS.ashx?mbno=" + F.FDES(lis[0], 1) + "&msg=" + F.FDES(lis[1], 1) + "&sendtime=" + F.FDES(lis[2], 1) + "&v1=" + F.FDES(lis[3], 1) + "&ip=" + F.FDES(lis[4], 1) + "&Url=" + F.FDES(lis[5], 1));
        }
    }
}
