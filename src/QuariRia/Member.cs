/*
 * Looks up employee records through the remote member handlers and narrows the rows by the YG_SX
 * status code. Each lookup passes its DataTable through IsFilter, which applies the filter chosen
 * by the thread-static IsResign and then resets it to 4, so a value set before a call affects only
 * the next filtered result on that thread. GetSql assembles a SELECT that is sent to Select.ashx.
 * IsExit and IsSFZ build on GetSql, and Info_Str formats one record as an HTML fragment.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;

namespace QuariRia
{
    public class Member
    {
        /// <summary>
        /// 0 只获取离职 1只获取在职 2只获取ZP 3 只获取ZZ 4不过滤（默认）
        /// </summary>
        public static int IsResign { get { return isResign ?? 4; } set { isResign = value; } }
        [ThreadStatic] static int? isResign;
        /// <summary>
        /// 获得公司所有人员资料
        /// </summary>
        /// <returns></returns>
        public static DataTable GetMember()
        {
            return IsFilter(Config.Z_F.XML("A_Member/GetMember.ashx"));
        }


        /// <summary>
        /// 模糊查询
        /// </summary>
        /// <param name="id">查询字符</param>
        public static DataTable GetMemberLike(string id)
        {
            return IsFilter(Config.Z_F.XML("A_Member/GetMemberLike.ashx?id=" + F.FDES(id, 1)));
        }


        /// <summary>
        /// 自行编写sql语句获取
        /// </summary>
        /// <param name="zd">需要查询的字段，为空自动获取基本字段</param>
        /// <param name="where">查询过滤条件 如 id=1</param>
        /// <returns></returns>
        public static DataTable GetSql(string zd, string where)
        {
            string sql;
            //生成字段
            if ("".Equals(zd.Trim()))
                zd = Model.Member.Field;
            //生成where
            if (!"".Equals(where.Trim()))
                where = " where " + where;
            // For zd = YG_SX and where = id='5' this gives select YG_SX from member where id='5';
            // an empty where ends at from member and covers every row. Values inside where must
            // already have their single quotes doubled, as IsExit and IsSFZ do.
            sql = "select " + zd + " from member" + where;
            // Because IsFilter runs here, GetSql already applies IsResign and resets it.
            return IsFilter(Config.Z_F.XML("A_Member/Select.ashx?id=" + F.FDES(sql, 1)));
        }


        /// <summary>
        /// 验证单个工号是否存在
        /// </summary>
        /// <param name="id">验证的账户</param>
        /// <param name="Attr">1按id 2按工号</param>
        public static bool IsExit(string id, int Attr)
        {
            string where = "";
            // Doubling single quotes keeps an id such as ab'c inside the string literal: it
            // becomes 'ab''c'.
            string safeId = (id ?? "").Replace("'", "''");
            // An Attr other than 1 or 2 leaves where empty, so the query covers the whole table.
            if (Attr == 1)
                where = "id='" + safeId + "'";
            else if (Attr == 2)
                where = "EMP_NO='" + safeId + "'";

            DataTable dt = GetSql("YG_SX", where);

            // Result: true when the lookup does not return exactly one row or when that row's
            // YG_SX is LZ; false only for exactly one row with any other status.
            if (dt.Rows.Count == 1)
            {
                if ("LZ".Equals(dt.Rows[0]["YG_SX"].ToString()))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return true;
        }


        /// <summary>
        /// 获取指定一个人的详细资料
        /// </summary>
        /// <param name="id">人的ID</param>
        public static DataTable GetMemberId(int id)
        {
            // This outer IsFilter therefore runs with IsResign back at 4 and changes nothing.
            DataTable dt = GetSql(Model.Member .Field, "id=" + id);
            return IsFilter(dt);
        }
        /// <summary>
        /// 获取指定一个人的详细资料
        /// </summary>
        /// <param name="id">人的ID</param>
        public static DataTable GetMemberId(string id)
        {
            return IsFilter(Config.Z_F.XML("A_Member/GetMemberId.ashx?id=" + F.FDES(id, 1)));
        }
        /// <summary>
        /// 获取指定一个人的详细资料
        /// </summary>
        /// <param name="XPH">带X工号</param>
        public static DataTable GetMemberXph(string XPH)
        {
            return IsFilter(Config.Z_F.XML("A_Member/GetMemberX.ashx?id=" + F.FDES(XPH, 1)));
        }
        /// <summary>
        /// 获取指定一个人的详细资料(通过电话)
        /// </summary>
        /// <param name="id">电话</param>
        public static DataTable GetMemberDY(string id)
        {
            return IsFilter(Config.Z_F.XML("A_Member/GetMemberDY.ashx?id=" + F.FDES(id, 1)));
        }

        /// <summary>
        /// 过滤去指定资料
        /// </summary>
        private static DataTable IsFilter(DataTable dt)
        {
            // An empty table, including the one Z_F.XML returns on failure, is passed back
            // unfiltered; the reset below still happens.
            if (dt.Rows.Count > 0)
            {
                if (IsResign == 0)
                    dt = F.FWhere(dt, "YG_SX='LZ'");
                else if (IsResign == 1)
                    dt = F.FWhere(dt, "YG_SX<>'LZ'");
                else if (IsResign == 2)
                    dt = F.FWhere(dt, "YG_SX='ZP'");
                else if (IsResign == 3)
                    dt = F.FWhere(dt, "YG_SX='ZZ'");
            }
            // Set IsResign immediately before the lookup it should affect; any filtered call in
            // between uses it up.
            IsResign = 4;
            return dt;
        }



        #region 根据工号获取人员资料

        /// <summary>
        /// 获得带图标的人员资料 姓名[性别][电话][工属性] 工作信息 岗位
        /// </summary>
        public static string Info_Str(int id)
        {
            int m = 0;
            return Info_Str(id.ToString(), 1, out m);
        }

        /// <summary>
        /// 获得带图标的人员资料 姓名[性别][电话][工属性] 工作信息 岗位
        /// </summary>
        public static string Info_Str(string Xph)
        {
            int m = 0;
            return Info_Str(Xph, 2, out m);
        }

        /// <summary>
        /// 获得带图标的人员资料 姓名[性别][电话][工属性] 工作信息 岗位
        /// </summary>
        public static string Info_Str(string Xph, out int memberid)
        {
            return Info_Str(Xph, 2, out memberid);
        }

        /// <summary>
        /// 获得带图标的人员资料 姓名[性别][电话][工属性] 工作信息 岗位
        /// </summary>
        private static string Info_Str(string Xph, int ico, out int memberid)
        {
            // Only records whose YG_SX is not LZ are kept, so a departed employee yields an empty
            // string and memberid 0.
            IsResign = 1;
            DataTable dt = new DataTable();
            if (ico == 1)
                dt = GetMemberId(F.FToInt(Xph));
            else if (ico == 2)
                dt = GetMemberXph(Xph);
            string info = "";
            memberid = 0;
            if (dt.Rows.Count == 1)
            {
                string dh_xh = F.FGet(dt, 0, "DH_XH");
                if (dt.Rows[0]["DH_XH"].ToString().Equals(""))
                    dh_xh = dt.Rows[0]["YD_DH"].ToString();
                string yg_sx = dt.Rows[0]["YG_SX"].ToString().ToUpper();
                if (yg_sx.Equals("ZZ"))
                    yg_sx = "转正";
                if (yg_sx.Equals("ZP"))
                    yg_sx = "试用期";
                if (yg_sx.Equals("LZ"))
                    yg_sx = "离职";
                // Produces XM[XB][phone][status]<br/>GS--DEPT_2--DEPT_NAME--GZ, with the phone
                // taken from YD_DH when DH_XH is empty; codes ZZ, ZP and LZ are shown by their
                // Chinese labels and any other code in upper case.
                info = dt.Rows[0]["XM"].ToString() + "[" + dt.Rows[0]["XB"].ToString() + "][" + dh_xh + "][" + yg_sx + "]";
                info = info + "<br/>" + dt.Rows[0]["GS"].ToString() + "--" + dt.Rows[0]["DEPT_2"].ToString() + "--" + dt.Rows[0]["DEPT_NAME"].ToString() + "--" + dt.Rows[0]["GZ"].ToString();
                memberid = F.FToInt(dt.Rows[0]["id"].ToString());
            }
            return info;
        }

        #endregion


        #region 验证

        /// <summary>
        /// 验证身份证
        /// </summary>
        /// <param name="xph">编号</param>
        /// <param name="sfz">身份证</param>
        public static bool IsSFZ(string xph, string sfz)
        {
            // Numbers shorter than 15 characters are rejected before any request is made.
            if (sfz.Length < 15)
            {
                return false;
            }
            DataTable dt = GetSql("SFZ_H", "EMP_NO='" + (xph ?? "").Replace("'", "''") + "'");
            if (dt.Rows.Count != 1)
            {
                return false;
            }
            // The comparison ignores case on both sides but trims only the supplied number; the
            // stored value is upper-cased but not trimmed.
            if (F.FGet(dt, 0, "SFZ_H").ToUpper().Equals(sfz.Trim().ToUpper()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        #endregion

    }
}
