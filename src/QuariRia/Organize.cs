/*
 * Fetches organisation structure tables from the A_Organize handlers through Z_F.XML, which
 * returns the first table of each response. The parameterised lookups send their argument as the
 * id query value after passing it through F.FDES(value, 1). None of the lookups filter the result,
 * and a failed request gives an empty table with no columns.
 */
using System.Data;
namespace QuariRia
{
    public class Organize
    {
        /// <summary>
        /// 获取所有架构信息
        /// </summary>
        public static DataTable Get()
        {
            return Config.Z_F.XML("A_Organize/Get.ashx");
        }

        /// <summary>
        /// 获取指定级别的架构信息
        /// </summary>
        /// <param name="lv">部门级别</param>
        public static DataTable GetWhereLV(string lv)
        {
            return Config.Z_F.XML("A_Organize/GetWhereLV.ashx?id=" + F.FDES(lv, 1));
        }

        /// <summary>
        /// 获取指定父级的架构信息
        /// </summary>
        /// <param name="fid">父级部门级别</param>
        public static DataTable GetWhereFid(string fid)
        {
            return Config.Z_F.XML("A_Organize/GetWhereFid.ashx?id=" + F.FDES(fid, 1));
        }


        /// <summary>
        /// 根据子级ID 获取架构数据
        /// </summary>
        /// <param name="id">子级ID</param>
        public static DataTable GetWhereID(string id)
        {
            return Config.Z_F.XML("A_Organize/GetWhereID.ashx?id=" + F.FDES(id, 1));
        }

        /// <summary>
        /// 根据父级找ID
        /// </summary>
        public static DataTable GetWhereFidToId(string fid)
        {
            return Config.Z_F.XML("A_Organize/GetWhereFidToId.ashx?id=" + F.FDES(fid, 1));
        }
    }
}
