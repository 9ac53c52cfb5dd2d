/*
 * Represents a program of the central unit, filled from a program XML node and able to start it.
 * Init copies the id, name, active, timestamp, description, visible and operate values through the
 * HMElement attribute helpers into read-only fields. Run sends the stored id to the API's
 * RunProgram method. ToString and GetHashCode are both built from the same semicolon-joined field
 * text.
 */
using System.Collections.Generic;
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMProgram : HMElement
    {
        private int _id;
        private String _name;
        private bool _active;
        private int _timestamp;
        private String _description;
        private bool _visible;
        private bool _operate;

        public HMProgram(QuariRia Api) : base(Api)
        {
        }
        public HMProgram(QuariRia Api, XmlNode Data) : base(Api)
        {
            Init(Data);
        }

        private void Init(XmlNode Data)
        {
            /*<program id="CP-A4CA87072DD7AA23">
                <name>Rolladen08 Hoch</name>
                <active>false</active>
                <timestamp>2018-04-27T22:58:27+02:00</timestamp>
                <description></description>
                <visible>true</visible>
                <operate>true</operate>
            </program>*/
            _id = Attr_Int32(Data, "id");
            _name= Attr_String(Data, "name");
            _active = Attr_Bool(Data, "active");
            // The timestamp attribute is read as whole seconds; Attr_Int32 throws FormatException
            // on date-time text such as the sample's.
            _timestamp = Attr_Int32(Data, "timestamp");
            _description = Attr_String(Data, "description");
            _visible = Attr_Bool(Data, "visible");
            _operate = Attr_Bool(Data, "operate");
        }

        public int ID { get { return _id; } }
        public String Name { get { return _name; } }
        public bool Active { get { return _active; } }
        public int TimeStamp { get { return _timestamp; } }
        public String Description { get { return _description; } }
        public bool Visible { get { return _visible; } }
        public bool Operate { get { return _operate; } }

        /// <summary>
        /// The reply of the RunProgram call is discarded, so Run returns no result from the unit.
        /// </summary>
        public void Run()
        {
            Dictionary<String, object> args = new Dictionary<string, object>();
            args.Add("program_id", _id);
            _api.GetApiData(ApiMethode.RunProgram, args);
        }

        public override string ToString()
        {
            return "[System.Net.HomeMatic.HMProgram[" + ValuesToString() + "]]";
        }
        /// <summary>
        /// Joins the fields with semicolons and writes booleans as lowercase text, for example
        /// "5;Lights;true;0;;true;false;"; ToString wraps this in the class name.
        /// </summary>
        private String ValuesToString()
        {
            return _id + ";" + _name + ";" + (_active ? "true" : "false") + ";" + _timestamp + ";" + _description + ";" + (_visible ? "true" : "false") + ";" + (_operate ? "true" : "false") + ";";
        }
        /// <summary>
        /// The hash derives from all seven fields through ToString, so objects with equal field
        /// values hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
