/*
 * Represents a HomeMatic device read from XML, with its address, interface, type and reachability
 * flags. Its channels are collected lazily from the QuariRia instance's channel list and cached
 * until UpdateChannels. UpdateDeviceInfo fetches the device's state through Api. The first time,
 * it finds the system channel by its diagnostic datapoints; from then on it refreshes the
 * DeviceInfo from that channel. SystemChannel and Info call it when the channel id is still
 * unknown or the info is more than three seconds old.
 */
using System.Collections.Generic;
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMDevice : HMBase
    {
        /// <summary>
        /// Id of the system channel; values below 1 mean it has not been found yet, and then every
        /// SystemChannel read fetches again.
        /// </summary>
        private int _systemChannel = 0;
        private string _address;
        private string _interface;
        private string _deviceType;
        private bool _readyConfig = false;
        private bool _unreach = false;
        private bool _stickyUnreach = false;
        private bool _configPending = false;
        private bool _initChannelList = false;
        private HMChannel[] _channelList = null;
        /// <summary>
        /// Stamped at the start of each UpdateDeviceInfo, so a fetch that finds nothing still holds
        /// off Info for three seconds; the default value forces the first fetch.
        /// </summary>
        private DateTime _lastDeviceInfoUpdate;
        /// <summary>
        /// Null until a matching channel is found; a later fetch without a match leaves the
        /// previous info in place.
        /// </summary>
        private DeviceInfo _lastDeviceInfo;



        public HMDevice(QuariRia Api) :
            base(Api)
        {
        }

        public HMDevice(QuariRia Api, XmlNode Data) :
            base(Api, Data)
        {
            Init(Data);
        }

        /// <summary>
        /// Klasse Initialisieren
        /// </summary>
        /// <param name="Data"></param>
        public void Init(XmlNode Data)
        {
            // Re-reads all device attributes, with missing flags read as false; name and ise_id
            // stay as the base constructor set them.
            _address = Attr_String(Data, "address");
            _interface = Attr_String(Data, "interface");
            _deviceType = Attr_String(Data, "device_type");
            _readyConfig = Attr_Bool(Data, "ready_config");
            _unreach = Attr_Bool(Data, "unreach");
            _stickyUnreach = Attr_Bool(Data, "sticky_unreach");
            _configPending = Attr_Bool(Data, "config_pending");
        }


        /// <summary>
        /// Adresse des Gerätes
        /// </summary>
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// Interface des Gerätes
        /// </summary>
        public string Interface
        {
            get { return _interface; }
        }

        /// <summary>
        /// Gerätetyp
        /// </summary>
        public string DeviceType
        {
            get { return _deviceType; }
        }

        /// <summary>
        /// Einstellungen wurden noch nicht übertragen.
        /// </summary>
        public bool ReadyConfig
        {
            get { return _readyConfig; }
        }

        /// <summary>
        /// Gerät ist nicht erreichbar. RF-Gerät ist evtl. im Batterie-Sparmodus
        /// </summary>
        public bool Unreach
        {
            get { return _unreach; }
        }

        /// <summary>
        /// Zurzeit nicht mit Gerät verbunden.
        /// </summary>
        public bool StickyUnreach
        {
            get { return _stickyUnreach; }
        }

        /// <summary>
        /// Einstellungsdaten stehen zur Übertragung an. Übertragung erfolgt automatisch bei der nächsten Kommunikation mit dem Gerät.
        /// </summary>
        public bool ConfigPending
        {
            get { return _configPending; }
        }

        /// <summary>
        /// Gibt die Channels des Gerätes zurück
        /// </summary>
        public HMChannel[] Channels
        {
            get
            {
                // Built on first read and kept until UpdateChannels, so channels added to Api
                // later are not seen before that.
                if (!_initChannelList) InitChannelList();
                return _channelList;
            }
        }

        private void InitChannelList()
        {
            var tmp = new List<HMChannel>();

            foreach (var channel in _api.Channels)
            {
                // Each channel in Api.Channels needs a device here; matching is by the device's
                // ise_id, not by reference.
                if (channel.Device.IseID == this._ise_id)
                {
                    tmp.Add(channel);
                }
            }
            _channelList = tmp.ToArray();
            _initChannelList = true;
        }

        public void UpdateChannels()
        {
            InitChannelList();
        }


        public int SystemChannel
        {
            get
            {
                if (_systemChannel < 1)
                {
                    UpdateDeviceInfo();
                }
                return _systemChannel;
            }
        }

        /// <summary>
        /// Gibt Informationen zur Diagnose des HomeMatic-Gerätes zurück.
        /// </summary>
        public DeviceInfo Info
        {
            get
            {
                // Example: two seconds after the last fetch the cached info is returned; three and
                // a half seconds after, it fetches again.
                if ((DateTime.Now - _lastDeviceInfoUpdate).TotalSeconds > 3)
                {
                    UpdateDeviceInfo();
                }
                return _lastDeviceInfo;
            }
        }

        public void UpdateDeviceInfo()
        {
            var xml = _api.GetApiData(ApiMethode.State, new Dictionary<string, object> { { "device_id", this._ise_id } });
            // The channels stand in the device node under the response's root, as in HMDataPoint.Update.
            var nodes = xml.ChildNodes[1]["device"].ChildNodes;

            var nodecount = nodes.Count;

            _lastDeviceInfoUpdate = DateTime.Now;

            #region SystemChannel finden
            // First run: searches for the system channel, returns at the first channel that
            // matches, and leaves both fields untouched if none does.
            if (_systemChannel < 1)
            {
                if (nodecount > 0)
                {
                    //Finde Channel 0
                    for (int i = 0; i < nodecount; i++)
                    {
                        if (nodes[i].Name == "channel")
                        {
                            if (nodes[i].HasChildNodes)
                            {
                                var datepointCount = nodes[i].ChildNodes.Count;
                                // Counts datapoints whose type, in any case, is one of the eight
                                // diagnostic types listed below.
                                var foundedDP = 0;

                                #region Findet die SystemChannel anhand der Daten punkte
                                for (int j = 0; j < datepointCount; j++)
                                {
                                    if (nodes[i].ChildNodes[j].Name == "datapoint")
                                    {
                                        // Throws if a datapoint has no type attribute.
                                        if (    nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "UNREACH" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "STICKY_UNREACH" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "CONFIG_PENDING" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "RSSI_DEVICE" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "LOWBAT" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "RSSI_PEER" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "DEVICE_IN_BOOTLOADER" ||
                                            nodes[i].ChildNodes[j].Attributes["type"].Value.ToUpper() == "UPDATE_PENDING")
                                        {
                                            foundedDP = foundedDP + 1;
                                        }
                                    }
                                }

                                // Two or more such datapoints mark the system channel: a channel
                                // with UNREACH and LOWBAT gives 2 and is taken, one with only
                                // LOWBAT gives 1 and is passed over.
                                if (foundedDP > 1)
                                {
                                    DeviceInfo info = new DeviceInfo();
                                    info.Data(nodes[i]);
                                    // Unlike Attr_Int32, this throws when the channel has no
                                    // ise_id attribute.
                                    _systemChannel = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                                    _lastDeviceInfo = info;
                                    return;
                                }
                                #endregion
                            }
                        }

                    }
                }
            }
            else
            {
                //Systemchannel ist bereits bekannt und wird Aktualisiert.
                if (nodecount > 0)
                {
                    // Later runs only refresh the info from the known channel; if it is no longer
                    // in the response, the old info stays.
                    for (int i = 0; i < nodecount; i++)
                    {
                        if (nodes[i].Name == "channel" && Convert.ToInt32(nodes[i].Attributes["ise_id"].Value) == _systemChannel)
                        {
                            DeviceInfo info = new DeviceInfo();
                            info.Data(nodes[i]);
                            _lastDeviceInfo = info;
                            return;
                        }
                    }
                }
            }
            #endregion
        }


        protected override string GetClassName()
        {
            return "HMDevice";
        }

        protected override string ValuesToString()
        {
            // Address, interface, type and the four flags, each followed by a semicolon.
            return
                _address + ";" +
                _interface + ";" +
                _deviceType + ";" +
                (_readyConfig ? "true" : "false") + ";" +
                (_unreach ? "true" : "false") + ";" +
                (_stickyUnreach ? "true" : "false") + ";" +
                (_configPending ? "true" : "false") + ";";
        }
    }
}
