/*
 * Holds the receive and transmit values of one device, refreshed on demand from the API's RSSI
 * list. The RX and TX getters call Update when the last read is more than a second old. Update
 * fetches the whole list, finds the entry whose device attribute equals DeviceString, and re-runs
 * Init on it. Init stores the values along with the time of the read.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    public class HMRSSI : HMElement
    {
        private HMDevice _device;
        private String _deviceString;

        private int _rx;
        private int _tx;

        /// <summary>
        /// Set only by Init, that is, only when an entry has actually been read.
        /// </summary>
        private DateTime lastUpdate;

        public override string ToString()
        {
            return "[System.Net.HomeMatic.HMRSSI[" + ValuesToString() + "]]";
        }
        private String ValuesToString()
        {
            return _device.IseID + ";" + _deviceString + ";" + _rx + ";" + _tx + ";";
        }

        public HMRSSI(QuariRia Api, HMDevice Device) : base(Api)
        {
            _device = Device;
        }
        public HMRSSI(QuariRia Api, HMDevice Device, XmlNode Data) : base(Api)
        {
            _device = Device;
            Init(Data);
        }
        public HMRSSI(QuariRia Api, HMDevice Device, String DeviceName) : base(Api)
        {
            _device = Device;
            _deviceString = DeviceName;
        }

        public HMDevice Device { get { return _device; } }
        public String DeviceString { get { return _deviceString; } }
        public int RX
        {
            get
            {
                if (UpdateRequired()) Update();
                return _rx;
            }
        }
        public int TX
        {
            get
            {
                if (UpdateRequired()) Update();
                return _tx;
            }
        }

        private void Init(XmlNode Data)
        {
            /*<rssi device="?" rx="?" tx="?" />*/
            _deviceString = Attr_String(Data, "device");
            _rx = Attr_Int32(Data, "rx");
            _tx = Attr_Int32(Data, "tx");
            lastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Stale after one second; a never-set lastUpdate (DateTime.MinValue) always counts as
        /// stale.
        /// </summary>
        private bool UpdateRequired()
        {
            return (DateTime.Now.Ticks - lastUpdate.Ticks) > TimeSpan.TicksPerSecond;
        }
        public void Update()
        {
            // An empty DeviceString skips the request and leaves the values unchanged.
            if (_deviceString == "") return;
            XmlDocument doc = _api.GetApiData(ApiMethode.RSSIList);
            // Entries are taken from the document's second top-level node.
            XmlNodeList root = doc.ChildNodes[1].ChildNodes;
            int c = root.Count;
            if (c > 0)
            {
                for (int i = 0; i < c; i++)
                {
                    if (root[i].Name == "rssi")
                    {
                        String DevStr = Attr_String(root[i], "device");
                        // If no entry matches, lastUpdate is not renewed, so each later RX or TX
                        // access repeats the request; if several entries match, the last one wins.
                        if (DevStr == _deviceString)
                        {
                            /*<xml>
                        <rssi device="12A17B6" rx="?" tx="?"/>
                        <rssi device="127DB6D" rx="?" tx="?"/>
                        <rssi device="1284548" rx="?" tx="?"/>
                    </xml>*/
                            Init(root[i]);
                        }
                    }
                }
            }
        }
    }
}
