/*
 * Wraps the A_User account handlers. Every method builds a query from its arguments, passes each
 * value through F.FDES(value, 1), and calls Z_F.GetWeb or Z_F.XML on the calling thread. Most
 * results are the response text run through F.FToInt or F.FToDecimal, and the bool methods return
 * true only when that number is exactly 1. The lockout, password, security, login and balance
 * calls also send JM.ip() as ip; the plain lookups and the phone-code calls do not.
 */
using System.Data;
namespace QuariRia
{
    public class User
    {

        /// <summary>
        /// 获取账户密码信息
        /// </summary>
        public static DataTable GetPwd(int Memberid)
        {
            // Returns the first table of the XML response, or an empty table if the request or the
            // parsing fails.
            return Config.Z_F.XML("A_User/GetPwd.ashx?Memberid=" + F.FDES(Memberid.ToString(), 1));
        }

        /// <summary>
        /// 获取账户日志
        /// </summary>
        public static DataTable GetLog(int Memberid)
        {
            // Same path as GetPwd: a failed request shows up as zero rows, not as an exception.
            return Config.Z_F.XML("A_User/GetLog.ashx?Memberid=" + F.FDES(Memberid.ToString(), 1));
        }

        /// <summary>
        /// 判断主键ID在本项目否被创建
        /// </summary>
        /// <param name="Memberid">主键ID</param>
        public static bool IsMemberReg(int Memberid)
        {
            // Only a response that converts to 1 counts as registered; every other number reads as
            // not created.
            int i = F.FToInt(Config.Z_F.GetWeb("A_User/IsMemberReg.ashx?Memberid=" + F.FDES(Memberid.ToString(), 1)));
            if (i == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解锁账户
        /// </summary>
        /// <param name="Memberid">账户ID</param>
        public static int UserJS(int Memberid)
        {
            // The status integer is returned without interpretation, so callers must compare it
            // against the handler's codes themselves.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserJS.ashx?Memberid=" + F.FDES(Memberid.ToString(), 1)+"&ip="+F.FDES(JM.ip(),1)));
        }


        /// <summary>
        /// 锁定账户
        /// </summary>
        /// <param name="Memberid">账户ID</param>
        public static int UserLock(int Memberid)
        {
            // Mirrors UserJS with a different handler and returns its status integer unchanged.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserLock.ashx?Memberid=" + F.FDES(Memberid.ToString(), 1) + "&ip=" + F.FDES(JM.ip(), 1)));
        }

        /// <summary>
        /// 获取员工 账户ID
        /// </summary>
        /// <param name="xph">员工工号</param>
        public static int GetMemberid(string xph)
        {
            // Returns the account id that F.FToInt produces from the response text.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserGetMemberid.ashx?xph=" + F.FDES(xph.ToString(), 1)));
        }

        /// <summary>
        /// 更改员工账户密码
        /// </summary>
        /// <param name="xph">员工工号</param>
        /// <param name="newpwd">新密码 经MD5加密</param>
        public static int GetPwdUpdate(string xph, string newpwd)
        {
            // Unlike UserPwdUpdate, this call sends no current password, only the employee number
            // and the new value.
            return F.FToInt(Config.Z_F.GetWeb("A_User/GetPwdUpdate.ashx?xph=" +
                F.FDES(xph.ToString(), 1)  + "&newpwd=" + F.FDES( newpwd,1)+"&ip="+F.FDES(JM.ip(),1)));
        }

         /// <summary>
        /// 验证二级密码
        /// </summary>
        /// <param name="ErpId">员工ID</param>
        /// <param name="pwd2">密码 经MD5加密</param>
        /// <param name="newpwd">新密码 经MD5加密</param>
        public static int UserPwd2Update(int ErpId,string pwd2,string newpwd)
        {
            // Sends the current second-level password together with the new one, keyed by
            // Memberid.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserPwd2Update.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1) + "&pwd2=" + F.FDES(pwd2, 1) + "&newpwd=" + F.FDES(newpwd, 1) + "&ip=" + F.FDES(JM.ip(), 1)));
        }

        /// <summary>
        /// 获得员工问题
        /// </summary>
        /// <param name="ErpId">员工ID</param>
        public static string GetWT(int ErpId) 
        {
            // Returns the response text without conversion.
            return Config.Z_F.GetWeb("A_User/GetWT.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1));
        }

        /// <summary>
        /// 添加/修改 安全码 用于账户通过检测
        /// </summary>
        /// <param name="ErpId">用户Id</param>
        /// <param name="APM">安全码</param>
        public static bool UserAPM(int ErpId, string APM) 
        { 
            // Adding and changing go through the same handler; success is a converted value of
            // exactly 1.
            int j=F.FToInt(Config.Z_F.GetWeb("A_User/UserAPM.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1) +"&APM="+F.FDES(APM,1)+ "&ip=" + F.FDES(JM.ip(), 1)));
            if (j==1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加/修改 安全问题 用于账户通过检测
        /// </summary>
        /// <param name="ErpId">用户Id</param>
        /// <param name="WT">问题</param>
        /// <param name="DA">答案</param>
        public static bool UserWtDa(int ErpId, string WT, string DA) 
        {
            int j = F.FToInt(Config.Z_F.GetWeb("A_User/UserWtDa.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1) + "&WT=" + F.FDES(WT, 1) + "&DA=" + F.FDES(DA, 1) + "&ip=" + F.FDES(JM.ip(), 1)));
            // As in UserAPM, only 1 means the question and answer were stored.
            if (j == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更改用户密码
        /// </summary>
        /// <param name="ErpId">用户ID</param>
        /// <param name="pwd">原密码 经MD5加密</param>
        /// <param name="newpwd">新密码 经MD5加密</param>
        public static int UserPwdUpdate(int ErpId, string pwd, string newpwd)
        {
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserPwdUpdate.ashx?Memberid=" +
               F.FDES(ErpId.ToString(), 1) + "&pwd=" + F.FDES(pwd, 1) + "&newpwd=" + F.FDES(newpwd, 1) +"&ip="+F.FDES(JM.ip(),1)));
        }

        /// <summary>
        /// 添加账户
        /// </summary>
        /// <param name="Xph">工号</param>
        /// <param name="Pwd">登陆密码 经MD5加密</param>
        /// <param name="Pwd2">二级密码 经MD5加密</param>
        /// <param name="Aqm">安全码</param>
        /// <param name="Wt">密码问题</param>
        /// <param name="Da">密码答案</param>
        public static int UserAdd(string Xph, string Pwd, string Pwd2, string Aqm, string Wt, string Da)
        {
            // All six values go in one request, with Xph as the only identifier; no Memberid is
            // sent.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserAdd.ashx?Xph=" +
                F.FDES(Xph.ToString(),1)+"&Pwd="+F.FDES(Pwd,1)+"&Pwd2="+F.FDES(Pwd2,1)+"&Aqm="+F.FDES(Aqm,1)+"&Wt="+F.FDES(Wt,1)
                +"&Da="+F.FDES(Da,1)+"&ip="+F.FDES(JM.ip(),1)));
        }

        /// <summary>
        /// 登录员工账户信息 通过API访问 并非API生成cookie 该方法只返回状态码
        /// </summary>
        /// <param name="xph">工号</param>
        /// <param name="pwd">密码 经MD5加密</param>
        /// <returns>状态码</returns>
        public static int UserLogin(string xph, string pwd)
        {
            // Every login sends the same fixed xt value alongside the credentials and the client
            // ip.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserLogin.ashx?xph=" +
                F.FDES(xph.ToString(), 1)  +"&pwd="+F.FDES(pwd,1)+ "&xt=" + F.FDES("框架调用", 1)+"&ip="+F.FDES(JM.ip(),1)));
        }

        /// <summary>
        /// 获取账户是否锁定
        /// </summary>
        /// <param name="ErpId">账户ID</param>
        public static bool ISUserLock(int ErpId)
        {
            // Only 1 means locked; any other number reads as unlocked.
            int i = F.FToInt(Config.Z_F.GetWeb("A_User/ISUserLock.ashx?Memberid=" + F.FDES(ErpId.ToString(), 1)));
            if (i == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 验证二级密码是否正常
        /// </summary>
        /// <param name="ErpId">账户ID</param>
        /// <param name="pwd2">二级密码</param>
        public static bool UserPwd2(int ErpId,string pwd2)
        {
            // The check runs entirely on the handler side; only a converted 1 counts as a match.
            int i = F.FToInt(Config.Z_F.GetWeb("A_User/UserPwd2.ashx?Memberid=" + F.FDES(ErpId.ToString(), 1) +"&pwd2=" + F.FDES(pwd2, 1) + "&ip=" + F.FDES(JM.ip(), 1)));
            if (i == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 消耗 用户余额
        /// </summary>
        /// <param name="ErpId">账户ID</param>
        /// <param name="pwd2">账户二级密码</param>
        /// <param name="money">金额</param>
        /// <param name="log">日志</param>
        public static int UserMoneyDel(int ErpId,string pwd2,decimal money,string log)
        {
            // money.ToString() follows the current thread culture, so its decimal separator
            // depends on that culture: 12.5 may be sent as 12,5.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserMoneyDel.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1) + "&pwd2=" + F.FDES(pwd2, 1) +
                "&money=" + F.FDES(money.ToString(), 1)+ "&log=" +F.FDES(log,1)
                + "&ip=" + F.FDES(JM.ip(), 1)));
        }

        /// <summary>
        /// 添加 用户余额
        /// </summary>
        /// <param name="Memberid">账户ID</param>
        /// <param name="money">金额</param>
        public static int UserMoneyAdd(int Memberid,decimal money)
        {
            // Unlike UserMoneyDel, adding to the balance needs no second-level password.
            return F.FToInt(Config.Z_F.GetWeb("A_User/UserMoneyAdd.ashx?Memberid=" +
                F.FDES(Memberid.ToString(), 1) + "&money=" + F.FDES(money.ToString(), 1)+"&ip="+F.FDES(JM.ip(),1)));
        }

        /// <summary>
        /// 发送手机验证码
        /// </summary>
        /// <param name="ErpId">用户I</param>
        public static int SendPhone(int ErpId)
        {
            // SendPhone and GetPhone both send only the Memberid; no code value is passed in the
            // GetPhone request.
            return F.FToInt(Config.Z_F.GetWeb("A_User/SendPhone.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1)));
        }

        /// <summary>
        /// 验证手机验证码
        /// </summary>
        /// <param name="ErpId">用户I</param>
        public static int GetPhone(int ErpId)
        {
            return F.FToInt(Config.Z_F.GetWeb("A_User/GetPhone.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1)));
        }


        /// <summary>
        /// 获取用户手机号码
        /// </summary>
        /// <param name="ErpId">用户I</param>
        public static string GetSJ(int ErpId)
        {
            // Returns the phone number as the raw response text.
            return Config.Z_F.GetWeb("A_User/GetSJ.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1));
        }

        /// <summary>
        /// 获取用户金额
        /// </summary>
        /// <param name="ErpId">用户I</param>
        public static decimal GetMoney(int ErpId)
        {
            // The balance is the response text converted by F.FToDecimal.
            return F.FToDecimal(Config.Z_F.GetWeb("A_User/GetMoney.ashx?Memberid=" +
                F.FDES(ErpId.ToString(), 1)));
        }

    }
}
