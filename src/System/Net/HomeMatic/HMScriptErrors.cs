/*
 * Holds one script error record with its timestamp, row, column, code and message attributes, read
 * at construction.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMScriptErrors : HMElement
    {
        private int _timestamp;
        private int _row, _col;
        private String _code, _msg;

        public override String ToString()
        {
            return "[System.Net.HomeMatic.HMScriptErrors[" + ValuesToString() + "]]";
        }
        /// <summary>
        /// Joins the fields with semicolons in declaration order, for example "0;3;12;E1;text;".
        /// </summary>
        private String ValuesToString()
        {
            return _timestamp + ";" + _row + ";" + _col + ";" + _code + ";" + _msg + ";";
        }

        public HMScriptErrors(QuariRia Api) : base(Api)
        {
        }
        public HMScriptErrors(QuariRia Api, XmlNode Data) : base(Api)
        {
            Init(Data);
        }

        /// <summary>
        /// Only the constructor taking XML calls Init; the other constructor leaves every field at
        /// its default.
        /// </summary>
        private void Init(XmlNode Data)
        {
            _timestamp = Attr_Int32(Data, "timestamp");
            _row = Attr_Int32(Data, "row");
            _col = Attr_Int32(Data, "col");
            _code = Attr_String(Data, "code");
            _msg = Attr_String(Data, "msg");
        }

        public int TimeStamp { get { return _timestamp; } }
        public int Row { get { return _row; } }
        public int Col { get { return _col; } }
        public String Code { get { return _code; } }
        public String Message { get { return _msg; } }
    }
}
