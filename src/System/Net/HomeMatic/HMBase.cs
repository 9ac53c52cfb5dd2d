/*
 * Base types for HomeMatic objects read from XML. HMBase takes the name and ise_id attributes of
 * an element in its XML constructor and builds a text form from a subclass's class name and
 * values. HMChannelList adds a list of channel ids read from the element's channel children. On
 * every access it turns those ids into channels, datapoints and devices by asking the QuariRia
 * instance. Nothing is cached there, so each access repeats all lookups. Subclasses supply
 * GetClassName and ValuesToString.
 */
using System.Collections.Generic;
using System.Xml;

namespace System.Net.HomeMatic
{
    #region HMBase

    public abstract class HMBase : HMElement
    {
        /// <summary>
        /// Empty string when the XML has no name attribute; stays null with the Api-only
        /// constructor.
        /// </summary>
        protected string _name;
        /// <summary>
        /// 0 means no id was read: a missing or empty ise_id attribute also yields 0.
        /// </summary>
        protected int _ise_id = 0;
        protected bool _allowApiCalls = true;

        /// <summary>
        /// Both feed ToString, and through it GetHashCode; ValuesToString supplies the tail after
        /// name and id.
        /// </summary>
        protected abstract string GetClassName();
        protected abstract string ValuesToString();

        public HMBase(QuariRia Api) : base(Api)
        {
        }

        public HMBase(QuariRia Api, XmlNode Data) :
            base(Api)
        {
            _name = Attr_String(Data, "name");
            _ise_id = Attr_Int32(Data, "ise_id");
        }

        /// <summary>
        /// Kennzeichnet die Instanz, dass API-Calls an die HomeMatic-Zentrale gemacht weden dürfen.
        /// wenn dieses auf False gestzt wird, so kann nur noch agesendet werden.
        /// Default ist True
        /// </summary>
        [ComponentModel.Browsable(false)]
        [ComponentModel.Category("General")]
        [ComponentModel.Description("")]
        public bool AllowApiCalls
        {
            get { return _allowApiCalls; }
            set { _allowApiCalls = value; }
        }

        /// <summary>
        /// Name des Objektes
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("General")]
        [ComponentModel.Description("")]
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// ID des Objektes
        /// </summary>
        [ComponentModel.Browsable(true)]
        [ComponentModel.Category("General")]
        [ComponentModel.Description("")]
        public int IseID
        {
            get { return _ise_id; }
        }

        public override string ToString()
        {
            // For an HMFunction named Kitchen with id 1234 and description Lights this gives
            // [System.Net.HomeMatic.HMFunction[Kitchen;1234;Lights]].
            return "[System.Net.HomeMatic." + GetClassName() + "[" + _name + ";" + _ise_id + ";" + ValuesToString() + "]]";
        }

        public override int GetHashCode()
        {
            // The hash follows the text form, so it changes whenever the name, the id or any value
            // in ValuesToString changes, such as a datapoint's value.
            return ToString().GetHashCode();
        }
    }

    #endregion



    #region HMChannelList

    public abstract class HMChannelList : HMBase
    {
        /// <summary>
        /// Holds only ids above zero, in document order; duplicate ids from the XML are kept.
        /// </summary>
        private List<int> _channels_ise = new List<int>();

        public HMChannelList(QuariRia Api) : base(Api)
        {
        }

        /// <summary>
        /// Anzahl der Channels in der Channellist.
        /// </summary>
        public int ChannelCount
        {
            get { return _channels_ise.Count; }
        }

        /// <summary>
        /// Reads ise_id from each direct child named channel; other children and deeper nodes are
        /// ignored, and ids of 0, from missing or empty attributes, are dropped.
        /// </summary>
        public HMChannelList(QuariRia Api, XmlNode Data) :
           base(Api, Data)
        {
            if (Data.HasChildNodes)
            {
                var ChannelNodeCount = Data.ChildNodes.Count;
                for (int j = 0; j < ChannelNodeCount; j++)
                {
                    if (Data.ChildNodes[j].Name == "channel")
                    {
                        var ise_id = Attr_Int32(Data.ChildNodes[j], "ise_id");
                        if (ise_id > 0) _channels_ise.Add(ise_id);
                    }
                }
            }
        }

        /// <summary>
        /// Gibt alle Channels zurück
        /// </summary>
        public HMChannel[] Channels
        {
            get
            {
                var ret = new List<HMChannel>();

                foreach (var ChannelIseID in _channels_ise)
                {
                    if (ChannelIseID > 0)
                    {
                        // Ids for which GetChannel gives null are skipped, so the array can be
                        // shorter than ChannelCount.
                        var channel = Api.GetChannel(ChannelIseID);
                        if (channel != null) ret.Add(channel);
                    }
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// Gibt alle Datenpunkte zurück
        /// </summary>
        public HMDataPoint[] DataPoints
        {
            get
            {
                var ret = new List<HMDataPoint>();

                foreach (var ChannelIseID in _channels_ise)
                {
                    if (ChannelIseID > 0)
                    {
                        var channel = Api.GetChannel(ChannelIseID);
                        if (channel != null)
                        {
                            // Collects each channel's datapoints from Api in channel order; a
                            // channel with none adds nothing.
                            var dataPoints = Api.GetDataPointList(channel);
                            if (dataPoints.Length > 0) ret.AddRange(dataPoints);
                        }
                    }
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Gibt alle Geräte zurück
        /// </summary>
        public HMDevice[] Devices
        {
            get
            {
                var ret = new List<HMDevice>();

                foreach (var ChannelIseID in _channels_ise)
                {
                    if (ChannelIseID > 0)
                    {
                        var channel = Api.GetChannel(ChannelIseID);
                        if (channel != null)
                        {
                            // Channels that share a device add that device only once. Contains
                            // compares references, as HMDevice does not override Equals.
                            if (channel.Device != null && !ret.Contains(channel.Device)) ret.Add(channel.Device);
                        }
                    }
                }

                return ret.ToArray();
            }
        }
    }

    #endregion
}
