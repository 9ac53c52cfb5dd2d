/*
 * Holds one datapoint of a channel: its type, value, unit and timestamp read from XML, and the
 * events raised when the value changes. Each change, whether from Init on a re-read, from Update
 * or from the Value setter, goes through changeValue. That method lets OnBeforeValueChanged veto
 * the change, stores it, raises OnValueChanged and, only for the setter, sends a state change
 * request through the QuariRia instance. Update fetches the state of the parent device and picks
 * this datapoint out of it, while the Value getter asks Api to refresh devices once the value is
 * more than ten seconds old.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.HomeMatic.Events;
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMDataPoint : HMBase
    {
        public delegate void ValueChangedHandler(object sender, ValueChangedEventArgs e);
        public event ValueChangedHandler OnValueChanged;
        public delegate void BeforeValueChangedHandler(object sender, ValueChangedEventArgs e);
        public event BeforeValueChangedHandler OnBeforeValueChanged;

        private DataPoint_Type _type;
        private string _value;
        private int _valueType = 0;
        private string _valueUnit;
        private int _timeStamp = 0;
        private HMChannel _channel;
        /// <summary>
        /// Set only by the XML constructor after its Init call, so later Init calls treat the value
        /// as a change; with the Api-only constructor it stays false.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// Set by Init and by each accepted change; its default DateTime value makes the first
        /// Value read ask for a refresh.
        /// </summary>
        private DateTime lastUpdateTime;

        public HMDataPoint(QuariRia Api, HMChannel Channel) :
            base(Api)
        {
            _channel = Channel;
        }

        public HMDataPoint(QuariRia Api, HMChannel Channel, XmlNode Data) :
            base(Api, Data)
        {
            _channel = Channel;
            Init(Data);
            bInit = true;
        }

        /// <summary>
        /// Initialisiert die Klasse
        /// </summary>
        /// <param name="Data"></param>
        public void Init(XmlNode Data)
        {
            _type = Attr_DataPointType(Data, "type");
            // On re-initialisation the value goes through the change path without sending, so
            // listeners can veto it and the value read from the unit is not sent back to it.
            if (bInit)
            {
                changeValue(Attr_String(Data, "value"));
            }
            else
            {
                _value = Attr_String(Data, "value");
            }
            _valueType = Attr_Int32(Data, "value_type");
            _valueUnit = Attr_String(Data, "value_unit");
            _timeStamp = Attr_Int32(Data, "timestamp");

            lastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Datenypen des Datenpunktes
        /// </summary>
        public DataPoint_Type DataType
        {
            get { return _type; }
        }

        public void Update()
        {
            // Asks for the state of the whole device by its id, so the channel and its device must
            // be set.
            var xml = _api.GetApiData(ApiMethode.State, new Dictionary<string, object> { { "device_id", this.Channel.Device.IseID } });

            // Takes the second top-level node of the response as the root to search.
            var nodes = xml.ChildNodes[1].ChildNodes;
            var nodecount = nodes.Count;

            if (nodecount > 0)
            {
                // Iteriere durch das komplette Dokument
                for (int i = 0; i < nodecount; i++)
                {
                    if (nodes[i].Name == "device")
                    {
                        // Es ist ein HomeMatic Device
                        var nc_device = nodes[i].ChildNodes;
                        var count = nc_device.Count;

                        if (count > 0)
                        {
                            for (int j = 0; j < count; j++)
                            {
                                // Only the channel whose id matches this datapoint's channel is
                                // searched.
                                if (nc_device[j].Name == "channel" && Attr_Int32(nc_device[j], "ise_id") == _channel.IseID)
                                {
                                    var nc_channel = nc_device[j].ChildNodes;
                                    var countchannel = nc_channel.Count;

                                    if (countchannel > 0)
                                    {
                                        for (int jj = 0; jj < countchannel; jj++)
                                        {
                                            if (nc_channel[jj].Name == "datapoint")
                                            {
                                                if (Attr_Int32(nc_channel[jj], "ise_id") == this.IseID)
                                                {
                                                    // The timestamp is kept even when a listener rejects
                                                    // the value, and no request is sent back.
                                                    _timeStamp = Attr_Int32(nc_channel[jj], "timestamp");
                                                    var val = Attr_String(nc_channel[jj], "value");
                                                    changeValue(val);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        public string Value
        {
            get
            {
                // Older than ten seconds: Api is asked to refresh devices first, and the field is
                // returned after that call.
                if ((DateTime.Now - lastUpdateTime).TotalSeconds > 10)
                {
                    _api.UpdateDevices(false);
                }
                return _value;
            }
            set
            {
                Debug.WriteLine("Change Value of Datapoint " + Channel.Name + "." + GetDataPointType_To_String(_type) + " From '" + _value + "' => '" + value + "'");
                // Sends to the unit only when the value differs and no listener rejects it.
                changeValue(value, true);
            }
        }

        /// <summary>
        /// Returns true only when the value differed and was accepted; an equal value, compared
        /// case-sensitively, fires no events and sends nothing. Example: value "0", new "1":
        /// OnBeforeValueChanged sees old "0" and new "1"; if Accept stays true the field becomes
        /// "1", OnValueChanged fires, and with bSendApi a StateChange request carries ise_id and
        /// "1".
        /// </summary>
        protected internal bool changeValue(string newValue, bool bSendApi = false)
        {
            if (_value != newValue)
            {
                var accept = true;

                #region OnBeforeValueChanged
                if (OnBeforeValueChanged != null)
                {
                    var e = new BeforeValueChangedEventArgs(this, this._value, newValue);
                    OnBeforeValueChanged(this, e);
                    accept = e.Accept;
                }
                #endregion

                if (accept)
                {
                    var old = _value;
                    // Stored before OnValueChanged so its handlers read the new value; the send
                    // happens only after them.
                    _value = newValue;

                    #region ValueChanged
                    if (OnValueChanged != null)
                    {
                        var e = new ValueChangedEventArgs(this, old, this._value);
                        OnValueChanged(this, e);
                    }
                    #endregion

                    lastUpdateTime = DateTime.Now;
                    if (bSendApi)
                    {
                        _api.GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", _ise_id }, { "new_value", newValue } });
                    }
                }
                return accept;
            }
            return false;
        }

        /// <summary>
        /// Typ Des Wertes
        /// </summary>
        public int ValueType
        {
            get { return _valueType; }
        }

        /// <summary>
        /// Einheit des Wertes
        /// </summary>
        public string Unit
        {
            get { return _valueUnit; }
        }

        /// <summary>
        /// Zeitstempel des Wertes als unix-timestamp in Sekunden seit 01.01.1970
        /// </summary>
        public int TimeStamp
        {
            get { return _timeStamp; }
        }

        /// <summary>
        /// zu welchem Channel gehört der DataPoint
        /// </summary>
        public HMChannel Channel
        {
            get { return _channel; }
        }

        protected override string GetClassName()
        {
            return "HMDataPoint";
        }

        protected override string ValuesToString()
        {
            return
                this._type.ToString() + ";" +
                this._value.ToString() + ";" +
                this._valueType.ToString() + ";" +
                this._valueUnit + ";" +
                this._timeStamp.ToString();
        }
    }
}
