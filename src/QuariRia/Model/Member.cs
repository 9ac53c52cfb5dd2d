/*
 * Shared column list for member queries; GetSql uses Field when no columns are given, and it
 * covers every column Info_Str reads.
 */
namespace QuariRia.Model
{
    public class Member
    {
        public static readonly string Table = "HM..HRM.HR_BASEVIEW";
        public static readonly string Field = "id,XM,EMP_NO,XB,YD_DH,YG_SX,GS,DEPT_2,DEPT_NAME,GZ,DH_XH,SFZ_H";
    }
}
