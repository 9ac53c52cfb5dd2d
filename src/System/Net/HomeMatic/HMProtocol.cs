/*
 * Holds the start, show and count attributes of a protocol node as integers, read once at
 * construction.
 */
using System.Xml;

namespace System.Net.HomeMatic
{ 
    public class HMProtocol : HMElement
    {
        private int _start;
        private int _show;
        private int _count;

        public HMProtocol(QuariRia Api) : base(Api)
        {
        }
        public HMProtocol(QuariRia Api, XmlNode Data) : base(Api)
        {
            Init(Data);
        }

        private void Init(XmlNode Data)
        {
            /*
             * <protocol start="0" show="25" count="26">
             */
            _start = Attr_Int32(Data, "start");
            _show = Attr_Int32(Data, "show");
            _count = Attr_Int32(Data, "count");
        }

        public int Start { get { return _start; } }
        public int Show { get { return _show; } }
        public int Count { get { return _count; } }

        /// <summary>
        /// For the sample node this gives "[System.Net.HomeMatic.HMProtocol[0;25;26;]]", and
        /// GetHashCode hashes that string.
        /// </summary>
        public override string ToString()
        {
            return "[System.Net.HomeMatic.HMProtocol[" + ValuesToString() + "]]";
        }
        private String ValuesToString()
        {
            return _start + ";" + _show + ";" + _count + ";";
        }
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
