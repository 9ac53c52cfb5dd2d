/*
 * Represents one channel of a HomeMatic device: the XML constructor reads its attributes through
 * Init, and the channel keeps a reference to its parent HMDevice. GetDataPoint and Value query
 * Api.GetDataPointList on every call. DataPoints instead builds a list from Api.DataPoints once
 * and keeps it until UpdateDataPoints. Room, SystemChannel and Info look through Api's rooms and
 * the parent device, so reading them can lead to further lookups or, through the device, a state
 * request via Api.
 */
using System.Collections.Generic;
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMChannel : HMBase
    {
        protected int _type = 0;
        protected string _address;
        /// <summary>
        /// Unknown until Init reads a direction attribute; any text other than sender or receiver,
        /// in any case, also gives Unknown.
        /// </summary>
        protected Direction _direction = Direction.Unknown;
        protected int _parentDevice = 0;
        protected int _index = 0;
        protected string _groupPartner;
        protected bool _aesAvailable = false;
        /// <summary>
        /// Default only with the Api-only constructor; Init replaces it and gives Unknown when the
        /// attribute is missing.
        /// </summary>
        protected TransmissionMode _transmissionMode = TransmissionMode.Default;
        protected bool _visible = false;
        protected bool _readyConfig = false;
        protected bool _operate = false;
        /// <summary>
        /// Parent device passed to the constructor; it can be null, which SystemChannel and
        /// DeviceName allow for.
        /// </summary>
        protected HMDevice _device;
        /// <summary>
        /// Written by every read of Room; not read elsewhere in this class.
        /// </summary>
        protected HMRoom _room;
        /// <summary>
        /// False until InitDataPointList first runs; guards the lazy build in DataPoints.
        /// </summary>
        private bool _initDatapointList = false;
        private HMDataPoint[] _datapointList = null;

        /// <summary>
        /// Leaves all attributes at their field defaults; Init can fill them later.
        /// </summary>
        public HMChannel(QuariRia Api, HMDevice Device) :
            base(Api)
        {
            _device = Device;
        }

        public HMChannel(QuariRia Api, HMDevice Device, XmlNode Data) :
            base(Api, Data)
        {
            _device = Device;
            Init(Data);
        }

        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Device")]
        [ComponentModel.Description("")]
        public bool SystemChannel
        {
            get
            {
                // Without a device there is no system channel to compare with.
                if (_device == null) return false;

                // Reading the device's SystemChannel sends a state request while the device has
                // not found its system channel, and repeats it on each read until one is found.
                return _device.SystemChannel == this._ise_id;
            }
        }

        /// <summary>
        /// Initialisiert die Klasse
        /// </summary>
        /// <param name="Data"></param>
        public void Init(XmlNode Data)
        {
            // Each attribute is read again, so calling Init on an existing channel overwrites all
            // of them with the helpers' fallbacks for missing ones; name and ise_id are not
            // re-read here.
            _type = Attr_Int32(Data, "type");
            _address = Attr_String(Data, "address");
            _direction = Attr_Direction(Data, "direction");
            _parentDevice = Attr_Int32(Data, "parent_device");
            _index = Attr_Int32(Data, "index");
            _groupPartner = Attr_String(Data, "group_partner");
            _aesAvailable = Attr_Bool(Data, "aes_available");
            _transmissionMode = Attr_TransmissionMode(Data, "transmission_mode");
            _visible = Attr_Bool(Data, "visible");
            _readyConfig = Attr_Bool(Data, "ready_config");
            _operate = Attr_Bool(Data, "operate");
        }


        /// <summary>
        /// Type der Channel
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public int Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Adresse des Channels
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// Gibt an, ob der Channel als Sender oder Empfänger agiert.
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public Direction Direction
        {
            get { return _direction; }
        }

        /// <summary>
        /// ID des Parent Gerätes
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Device")]
        [ComponentModel.Description("")]
        public int ParentDevice
        {
            get { return _parentDevice; }
        }

        /// <summary>
        /// Index der Channel
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Gruppen Partner
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Group")]
        [ComponentModel.Description("")]
        public string GroupPartner
        {
            get { return _groupPartner; }
        }

        /// <summary>
        /// AES Verfügbarkeit
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Security")]
        [ComponentModel.Description("")]
        public bool AES_Available
        {
            get { return _aesAvailable; }
        }

        /// <summary>
        /// Übertragungsmethode
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public TransmissionMode TransmissionMode
        {
            get { return _transmissionMode; }
        }

        /// <summary>
        /// Wert gibt an ob der Channel sichtbar ist.
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public bool Visible
        {
            get { return _visible; }
        }

        /// <summary>
        /// Einstellungen wurden noch nicht auf die Gerät übertragen
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public bool ReadyConfig
        {
            get { return _readyConfig; }
        }

        /// <summary>
        /// Wert gibt an ob der Channel aktuell bedient werden kann
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Channel")]
        [ComponentModel.Description("")]
        public bool Operate
        {
            get { return _operate; }
        }

        /// <summary>
        /// Übergeordnetes Gerät
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Device")]
        [ComponentModel.Description("")]
        public HMDevice Device
        {
            get { return _device; }
        }

        /// <summary>
        /// gibt den Namen des übergeordneten Gerätes zurück.
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Device")]
        [ComponentModel.Description("")]
        public string DeviceName
        {
            get
            {
                // Empty string, not null, when there is no device.
                if (_device != null) return _device.Name;
                else return "";
            }
        }

        /// <summary>
        /// Raum auf dem sich das Gerät befindet
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Room")]
        [ComponentModel.Description("")]
        public HMRoom Room
        {
            get
            {
                // Searches Api.Rooms on every read for the first room whose Channels holds this
                // instance; each room resolves its channels again, so this costs one lookup round
                // per room. Matching is by reference, as Equals is not overridden, and the result
                // is null when no room lists the channel.
                _room = Array.Find(Api.Rooms, r => Array.IndexOf(r.Channels, this) >= 0);
                return _room;
            }
        }


        /// <summary>
        /// Gibt einen DataPoint für diesen Channel anhand seines Namens zurück
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public HMDataPoint GetDataPoint(string Name)
        {
            // Api supplies the list for this channel; the loop still checks each item's channel id
            // and returns the first with an exact, case-sensitive name match, or null.
            var dataPoints = Api.GetDataPointList(this);

            foreach (var item in dataPoints)
            {
                if (item.Channel.IseID == this._ise_id)
                {
                    if (item.Name == Name)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gibt einen DataPoint für diesen Channel anhand seiner ISE ID zurück
        /// </summary>
        /// <param name="IseID"></param>
        /// <returns></returns>
        public HMDataPoint GetDataPoint(int IseID)
        {
            // Same search as by name, matched on the datapoint's ise_id instead.
            var dataPoints = Api.GetDataPointList(this);

            foreach (var item in dataPoints)
            {
                if (item.Channel.IseID == this._ise_id)
                {
                    if (item.IseID == IseID)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// gibt den Wert des Channels zurück
        /// Wrann der Wert gesetzt wird, so wird dieser an den 
        /// Channel  gesendet.
        /// HINWEIS: Wenn mehrere Datenpunkte existieren, so wird nur der wert von STATE behandelt.
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("DataPoint")]
        [ComponentModel.Description("")]
        public string Value
        {
            get
            {
                // Returns the value of the first State datapoint, or null when the channel has
                // none.
                var dataPoints = Api.GetDataPointList(this);
                foreach (var item in dataPoints)
                {
                    if (item.DataType == DataPoint_Type.State)
                    {
                        return item.Value;
                    }
                }
                return null;
            }
            set
            {
                // Unlike the getter, every State datapoint gets the value, and each assignment
                // goes through HMDataPoint.Value, which sends it to the unit when it differs and
                // is accepted.
                var dataPoints = Api.GetDataPointList(this);
                foreach (var item in dataPoints)
                {
                    if (item.DataType == DataPoint_Type.State)
                    {
                        item.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gibt eine Datenpunkt Instance zurück.
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public HMDataPoint GetDataPoint(DataPoint_Type Type)
        {
            // The first datapoint of this channel with the given type wins when there are several;
            // null when none matches.
            var dataPoints = Api.GetDataPointList(this);

            foreach (var item in dataPoints)
            {
                if (item.Channel.IseID == this._ise_id)
                {
                    if (item.DataType == Type)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gibt ein Array aller DataPoints des Channels wieder
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("DataPoint")]
        [ComponentModel.Description("")]
        public HMDataPoint[] DataPoints
        {
            get
            {
                // Built once on first read; later changes in Api.DataPoints show only after
                // UpdateDataPoints.
                if (!_initDatapointList) InitDataPointList();
                return _datapointList;
            }
        }

        private void InitDataPointList()
        {
            var tmp = new List<HMDataPoint>();

            // Filters the whole Api.DataPoints collection by channel id, so the cost grows with
            // all datapoints, not just this channel's.
            foreach (var datapoint in _api.DataPoints)
            {
                if (datapoint.Channel.IseID == this._ise_id)
                {
                    tmp.Add(datapoint);
                }
            }

            // The cache is replaced as a whole; arrays handed out earlier keep their old contents.
            _datapointList = tmp.ToArray();
            _initDatapointList = true;
        }

        /// <summary>
        /// Forces a rebuild of the cached DataPoints array.
        /// </summary>
        public void UpdateDataPoints()
        {
            InitDataPointList();
        }

        /// <summary>
        /// Gibt Information des HomeMatic-Gerätes zurück
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("Device")]
        [ComponentModel.Description("")]
        public DeviceInfo Info
        {
            get
            {
                // Needs a device; the device refreshes its info when the last one is more than
                // three seconds old.
                return Device.Info;
            }
        }

        protected override string GetClassName()
        {
            return "HMChannel";
        }

        protected override string ValuesToString()
        {
            // Holds type, address, direction, index, group partner, AES flag, transmission mode
            // and three more flags, each followed by a semicolon, so the string ends with one; the
            // parent device id is not part of it.
            return
                this._type.ToString() + ";" +
                this._address + ";" +
                GetDirection_To_String(this._direction) + ";" +
                this._index.ToString() + ";" +
                this._groupPartner + ";" +
                (this._aesAvailable ? "true" : "false") + ";" +
                GetTransmissionMode_To_String(this._transmissionMode) + ";" +
                (this._visible ? "true" : "false") + ";" +
                (this._readyConfig ? "true" : "false") + ";" +
                (this._operate ? "true" : "false") + ";" ;
        }
    }
}
