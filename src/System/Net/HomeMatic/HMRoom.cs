/*
 * Room variant of HMChannelList that names itself "HMRoom" and contributes no values of its own.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMRoom : HMChannelList
    {
        public HMRoom(QuariRia Api) : base(Api)
        {
        }
        public HMRoom(QuariRia Api, XmlNode Data) : base(Api, Data)
        {
        }

        protected override string GetClassName()
        {
            return "HMRoom";
        }
        protected override string ValuesToString()
        {
            return "";
        }
    }
}
