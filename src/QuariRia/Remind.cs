/*
 * Creates and deletes reminders through the remote A_Remind handlers and returns each handler's
 * response text unchanged.
 */
using System;
namespace QuariRia
{
    public class Remind
    {
        /// <summary>
        /// 添加提醒
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="Typeid">类型</param>
        /// <param name="Kstime">开始时间</param>
        /// <param name="ISRepeat">是否重复</param>
        /// <param name="Unit">重复天数 小时 分钟 秒</param>
        /// <param name="counts">间隔时间数量</param>
        /// <param name="Jstime">截止时间</param>
        /// <param name="Jscount">截至次数</param>
        /// <param name="zh">账号</param>
        /// <param name="Text">内容</param>
        public static string Add(string name, string Typeid, DateTime Kstime, int ISRepeat, int Unit, int counts, DateTime Jstime, int Jscount,string zh,string Text)
        {
            string T_name = F.FDES(name.Trim(), 1);
            string T_Typeid = F.FDES(Typeid.Trim(), 1);
            // Both times use the pattern yyyy-MM-dd HH:mm:ss, so the hour is on a 24-hour clock
            // and seconds are always included.
            string T_Kstime = F.FDES(Kstime.ToString("yyyy-MM-dd HH:mm:ss"), 1);
            string T_ISRepeat = F.FDES(ISRepeat.ToString().Trim(), 1);
            string T_Unit = F.FDES(Unit.ToString(), 1);
            string T_counts = F.FDES(counts.ToString(), 1);
            string T_Jstime = F.FDES(Jstime.ToString("yyyy-MM-dd HH:mm:ss"), 1);
            string T_Jscount = F.FDES(Jscount.ToString().Trim(), 1);
            string T_zh = F.FDES(zh.ToString().Trim(), 1);
            string T_Text = F.FDES(Text.ToString().Trim(), 1);
            // The query names must match the handler: counts goes out as Counts, and every value
            // has already passed through F.FDES(value, 1). The string arguments were trimmed
            // first, so leading and trailing spaces in name, Typeid, zh or Text are never sent.
            return Config.Z_F.GetWeb("A_Remind/Add.ashx?name=" + T_name + "&Typeid=" + T_Typeid + "&Kstime=" + T_Kstime
                 + "&ISRepeat=" + T_ISRepeat + "&Unit=" + T_Unit + "&Counts=" + T_counts + "&Jstime=" + T_Jstime + "&Jscount=" + T_Jscount
                 + "&zh=" + T_zh + "&Text=" + T_Text);
        }

         /// <summary>
         /// 删除提醒
         /// </summary>
         /// <param name="id">指定id</param>
        public static string Del(string id)
        {
            // Returns the handler's raw text; no result code is parsed.
            return Config.Z_F.GetWeb("A_Remind/Delete.ashx?id=" + F.FDES(id, 1));
        }
    }
}
