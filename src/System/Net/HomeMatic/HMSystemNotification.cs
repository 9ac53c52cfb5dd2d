/*
 * Holds a system notification's type text and timestamp on top of the HMBase data. The base
 * constructor receives the XML first, and Init then reads the two attributes.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMSystemNotification : HMBase
    {
        private String _hssType;
        private int _timestamp;

        protected override string GetClassName()
        {
            return "HMSystemNotification";
        }
        /// <summary>
        /// Returns the type and timestamp joined by semicolons, for example "type text;0;".
        /// </summary>
        protected override String ValuesToString()
        {
            return _hssType + ";" + _timestamp + ";";
        }

        public HMSystemNotification(QuariRia Api) : base(Api)
        {
        }
        public HMSystemNotification(QuariRia Api, XmlNode Data) : base(Api, Data)
        {
            Init(Data);
        }

        private void Init(XmlNode Data)
        {
            /*<systemNotification type='Homematic official Update available V3.35.6'
             * timestamp="2018-09-26T15:44:32+02:00"/>*/
            _hssType = Attr_String(Data, "type");
            _timestamp = Attr_Int32(Data, "timestamp");
        }

        public String HSS_Type { get { return _hssType; } }
        public int TimeStamp { get { return _timestamp; } }
    }
}
