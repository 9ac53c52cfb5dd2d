/*
 * Represents a system variable of the central unit, loaded from a systemVariable node and
 * refreshed by name. Init copies the attributes and maps the numeric type code to
 * SystemVariableType. The Value getter calls Update once the last read is more than a second old.
 * Update fetches the full variable list and re-runs Init on the entry whose name attribute equals
 * the inherited _name. All other getters return the stored values without refreshing.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMSystemVariable : HMBase
    {
        //Werte
        private Object _variable;
        private Object _value;
        private String _valueList;
        private int _min;
        private int _max;
        private String _unit;
        private SystemVariableType _type;
        private String _subType;
        private int _timeStamp;
        private String _valueName0;
        private String _valueName1;
        private String _valueText;
        private Boolean _logged;
        private Boolean _visible;
        /// <summary>
        /// Set at the end of Init; a variable never read from XML keeps DateTime.MinValue and
        /// therefore counts as stale.
        /// </summary>
        private DateTime lastUpdate;

        protected override string GetClassName()
        {
            return "HMSystemVariable";
        }
        protected override String ValuesToString()
        {
            return _variable.ToString() + ";" + _value.ToString() + ";" + _valueList + ";" + _min +
                ";" + _max + ";" + _unit + ";" + _type.ToString() + ";" + _subType + ";" + _timeStamp + ";" +
                _valueName0 + ";" + _valueName1 + ";" + _valueText + ";" + (_logged ? "true" : "false") + ";" + (_visible ? "true" : "false") + ";";
        }

        /// <summary>
        /// _name comes from HMBase; Update matches list entries against it.
        /// </summary>
        public String Name { get { return _name; } }
        public Object Variable { get { return _variable; } }
        public Object Value
        {
            get
            {
                if (UpdateRequired()) Update();
                return _value;
            }
        }
        /// <summary>
        /// Splits on ';' on each call; an empty value_list yields an array holding one empty
        /// string.
        /// </summary>
        public String[] ValueList { get { return _valueList.Split(';'); } }
        public int Min { get { return _min; } }
        public int Max { get { return _max; } }
        public String Unit { get { return _unit; } }
        public SystemVariableType VarType { get { return _type; } }
        public String SubType { get { return _subType; } }
        public int TimeStamp { get { return _timeStamp; } }
        public String ValueName0 { get { return _valueName0; } }
        public String ValueName1 { get { return _valueName1; } }
        public String ValueText { get { return _valueText; } }
        public Boolean Logged { get { return _logged; } }
        public Boolean Visible { get { return _visible; } }
        //Methoden

        public HMSystemVariable(QuariRia Api) : base(Api)
        {
        }
        /// <summary>
        /// The base constructor handles Data before Init reads the variable's own attributes.
        /// </summary>
        public HMSystemVariable(QuariRia Api, XmlNode Data) : base(Api, Data)
        {
            Init(Data);
        }

        private void Init(XmlNode Data)
        {
            /*
            <systemVariable name="Wert1" variable="7" value="1" value_list="" min="-21.0" max="123.0" unit="°C"
             * type="4" sub_type="10" timestamp="2018-09-25T14:30:22+02:00" value_name_0="" value_name_1=""*/
            _variable = Attr_Object(Data, "variable");
            _value = Attr_Object(Data, "value");
            _valueList = Attr_String(Data, "value_list");
            // Min and max are read as whole numbers; Attr_Int32 throws FormatException on a
            // decimal bound such as "-21.0".
            _min = Attr_Int32(Data, "min");
            _max = Attr_Int32(Data, "max");
            _unit = Attr_String(Data, "unit");
            String s = Attr_String(Data, "type");
            // Type codes map as 2 to Logic, 4 to Numeric, 6 to Alert, 16 to ValueList and 20 to
            // String; any other text, such as "8", gives Unknown. The sample's type="4" therefore
            // yields Numeric.
            switch (s)
            {
                case "2":
                    _type = SystemVariableType.Logic;
                    break;
                case "4":
                    _type = SystemVariableType.Numeric;
                    break;
                case "16":
                    _type = SystemVariableType.ValueList;
                    break;
                case "6":
                    _type = SystemVariableType.Alert;
                    break;
                case "20":
                    _type = SystemVariableType.String;
                    break;
                default:
                    _type = SystemVariableType.Unknown;
                    break;
            }
            _subType = Attr_String(Data, "sub_type");
            _timeStamp = Attr_Int32(Data, "timestamp");
            _valueName0 = Attr_String(Data, "value_name_0");
            _valueName1 = Attr_String(Data, "value_name_1");
            _valueText = Attr_String(Data, "value_text");
            _logged = Attr_Bool(Data, "logged");
            _visible = Attr_Bool(Data, "visible");
            lastUpdate = DateTime.Now;
        }

        /// <summary>
        /// True when more than TimeSpan.TicksPerSecond ticks have passed; for example, a read 1.5 s
        /// ago gives 15,000,000 ticks, which is above 10,000,000, so Value refetches.
        /// </summary>
        private bool UpdateRequired()
        {
            return (DateTime.Now.Ticks - lastUpdate.Ticks) > TimeSpan.TicksPerSecond;
        }
        public void Update()
        {
            // Every refresh downloads the whole variable list; entries are taken from the
            // document's second top-level node.
            XmlDocument doc = _api.GetApiData(ApiMethode.SystemVariableList);
            XmlNodeList root = doc.ChildNodes[1].ChildNodes;
            int c = root.Count;
            if (c > 0)
            {
                for (int i = 0; i < c; i++)
                {
                    if (root[i].Name == "systemVariable")
                    {
                        String name = Attr_String(root[i], "name");
                        // Without a matching name lastUpdate stays old, so each Value access
                        // requests the list again; with several matches the last one wins.
                        if (name == _name)
                        {
                            /*<xml>
                        <systemVariable name="Wert1" variable="7" value="13" value_list="" min="-21.0" max="123.0" unit="°C" type="4" sub_type="10"
                            timestamp="2018-09-25T14:30:22+02:00" value_name_0="" value_name_1="">
                       </xml>*/
                            Init(root[i]);
                        }
                    }
                }
            }
        }
    }
}
