/*
 * Builds and refreshes a local model of a home-automation unit by calling the unit's XML interface
 * over HTTP. Every request goes through GetApiData. It checks permission flags and required
 * parameters, builds the query URL from the base URL, then downloads and parses the reply. The
 * list and refresh methods then walk the children of the reply's root. UpdateDevices, first run by
 * the constructor, fills three id-keyed dictionaries for devices, channels and data points, which
 * the lookups, value refreshes and SetState calls then scan. Rooms, system variables, favorites,
 * programs and functions load on first property access and reload only through their Update
 * methods.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Net.HomeMatic.Exceptions;

namespace System.Net.HomeMatic
{
    public class QuariRia
    {
        #region "Konstanten"
        /// <summary>
        /// Placed between the base URL and the method name, so a base URL ending in "/" gives
        /// "base/addons/xmlapi/state.cgi". The constants below are the script names that
        /// MethodToString returns for each ApiMethode.
        /// </summary>
        const string api_path = "addons/xmlapi";
        const string api_devicelist = "devicelist";
        const string api_functionlist = "functionlist";
        const string api_favoritelist = "favoritelist";
        const string api_mastervalue = "mastervalue";
        const string api_programlist = "programlist";
        const string api_protocol = "protocol";
        const string api_roomlist = "roomlist";
        const string api_rssilist = "rssilist";
        const string api_scripterrors = "scripterrors";
        const string api_state = "state";
        const string api_statelist = "statelist";
        const string api_systemNotification = "systemNotification";
        const string api_systemNotificationClear = "systemNotificationClear";
        const string api_sysvarlist = "sysvarlist";
        const string api_sysvar = "sysvar";
        const string api_mastervaluechange = "mastervaluechange";
        const string api_programactions = "programactions";
        const string api_statechange = "statechange";
        const string api_runprogram = "runprogram";
        const string api_version = "version";
        #endregion

        #region "Felder"
        /// <summary>
        /// Base URL of the unit. GetApiData appends api_path to it directly, so it needs a trailing
        /// slash. A null or empty value makes every request log a failure and return null without
        /// touching the network.
        /// </summary>
        private string _url;
        /// <summary>
        /// Devices, channels and data points keyed by the ise_id parsed from the state list;
        /// UpdateDevices creates the entries and re-reads existing ones through Init.
        /// </summary>
        private Dictionary<int, HMDevice> _devices;
        private Dictionary<int, HMChannel> _channels;
        private Dictionary<int, HMDataPoint> _dataPoints;
        private List<HMRoom> _rooms;
        /// <summary>
        /// Keyed by each variable's name attribute rather than its id, so two variables with the
        /// same name make loading throw from Dictionary.Add.
        /// </summary>
        private Dictionary<string, HMSystemVariable> _sysvar;
        private List<HMFavorite> _favorites;
        private List<HMProgram> _programs;
        private List<HMFunction> _functions;
        /// <summary>
        /// Gates checked first in GetApiData. The first blocks every request; the others block only
        /// state changes, program runs and program-action calls, which then return null.
        /// </summary>
        private bool _allowApiCalls = true;
        private bool _allowApiStateChange = true;
        private bool _allowApiRunProgram = true;
        private bool _allowApiProgramActions = true;
        /// <summary>
        /// Comma-separated id lists that the UpdateDataPointValues overloads send as datapoint_id.
        /// One list covers all data points, one is cached per channel id and one per device id;
        /// UpdateDevices empties all three so the next refresh rebuilds them.
        /// </summary>
        private string update_datapoint_string = "";
        private Dictionary<int, string> update_datapoint_string_Channel = new Dictionary<int, string>();
        private Dictionary<int, string> update_datapoint_string_Device = new Dictionary<int, string>();
        /// <summary>
        /// Set only while UpdateDevices runs, so a second call during that time returns without
        /// loading.
        /// </summary>
        private bool bUpdateInProgress = false;
        private bool bDevicesInit = false;
        private bool bRoomsInit = false;
        /// <summary>
        /// Lazy-load flags: each property loads its list on first access and sets its flag. Later
        /// reads use the stored list until the matching Update method reloads it.
        /// </summary>
        private bool bSysVarInit = false;
        private bool bFavoriteInit = false;
        private bool bProgramInit = false;
        private bool bFunctionInit = false;
        #endregion

        /// <summary>
        /// The constructor downloads the whole state list at once, so a wrong URL or an unreachable
        /// unit shows up here as an exception from the download or the XML parsing.
        /// </summary>
        public QuariRia(string URL)
        {
            _url = URL;
            UpdateDevices(true);
        }

        #region "DEBUG"
        /// <summary>
        /// Opens the log file in append mode on every call. If opening fails, the exception is
        /// dropped, a debug line is written and null is returned, which Log treats as "skip this
        /// message".
        /// </summary>
        private StreamWriter OpenLog()
        {
            try
            {
                return new StreamWriter("d:\\QuariRia.log", true);
            }
            catch
            {
                Debug.WriteLine("Failed to Open HomeMatic Log:'d:\\QuariRia.log'");
            }
            return null;
        }

        /// <summary>
        /// Each message opens the file, writes one line and closes it again, so nothing stays
        /// buffered between messages, at the cost of one file open per line.
        /// </summary>
        private void Log(string text)
        {
            var sw = OpenLog();
            if (sw != null)
            {
                sw.WriteLine(text);
                sw.Close();
            }
        }
        /// <summary>
        /// The typed overloads only format their value and forward to the string version, so every
        /// message takes the same open-write-close path.
        /// </summary>
        private void Log(int text)
        {
            Log(text.ToString());
        }
        private void Log(long text)
        {
            Log(text.ToString());
        }
        private void Log(object text)
        {
            Log(text.ToString());
        }
        private void Log(bool text)
        {
            Log(text ? "True" : "False");
        }
        private void Log(decimal text)
        {
            Log(text.ToString());
        }
        #endregion

        #region "Update Daten"
        /// <summary>
        /// With bClear false, objects already in the dictionaries are re-read in place through
        /// Init, so references held by callers stay part of the model, and entries missing from the
        /// new reply are kept. With bClear true, every object is created anew and earlier
        /// references are no longer in the model.
        /// </summary>
        public void UpdateDevices(bool bClear = false)
        {
            // Re-entrancy guard: a call made while an update is running returns at once without
            // loading anything. The flag is reset even if GetApiData or parsing throws.
            if (bUpdateInProgress) return;

            bUpdateInProgress = true;

            // Created here on the constructor's call; later calls reuse the same dictionaries.
            if (_devices == null) _devices = new Dictionary<int, HMDevice>();
            if (_channels == null) _channels = new Dictionary<int, HMChannel>();
            if (_dataPoints == null) _dataPoints = new Dictionary<int, HMDataPoint>();

            if (bClear)
            {
                _devices.Clear();
                _channels.Clear();
                _dataPoints.Clear();
            }

            // The id lists cached by UpdateDataPointValues are rebuilt, so they take in new data points.
            update_datapoint_string = "";
            update_datapoint_string_Channel.Clear();
            update_datapoint_string_Device.Clear();

            try
            {
                // ChildNodes[1] is the second top-level node of the reply, which is the root
                // element when the reply starts with an XML declaration; its children are the
                // device elements.
                XmlNode xml = GetApiData(ApiMethode.StateList);
                InitDevices(xml.ChildNodes[1].ChildNodes);
            }
            finally
            {
                bUpdateInProgress = false;
            }
        }
        /// <summary>
        /// For each device element, a known id re-reads the stored object and a new id adds one. In
        /// both cases its channel elements are then processed with the instance stored in _devices,
        /// so new channels link to that object.
        /// </summary>
        private void InitDevices(XmlNodeList nodes)
        {
            var n = nodes.Count;
            for (int i = 0; i < n; i++)
            {
                if (nodes[i].Name == "device")
                {
                    // Int32.Parse throws if ise_id is missing or not a number, which ends the
                    // whole update. Ids of zero or below are skipped together with all their
                    // channels.
                    int iseID = Int32.Parse(nodes[i].Attributes["ise_id"].Value);
                    if (iseID > 0)
                    {
                        if (_devices.ContainsKey(iseID))
                        {
                            _devices[iseID].Init(nodes[i]);
                        }
                        else
                        {
                            HMDevice dev = new HMDevice(this, nodes[i]);
                            _devices.Add(iseID, dev);
                        }
                        InitChannels(nodes[i].ChildNodes, _devices[iseID]);

                    }
                }
            }
        }
        /// <summary>
        /// Same pattern one level down: a new channel is created with the device passed in, while a
        /// known channel only gets its new node through Init. Its data points are then processed
        /// with the stored channel.
        /// </summary>
        private void InitChannels(XmlNodeList nodes, HMDevice device)
        {
            var n = nodes.Count;
            for (int i = 0; i < n; i++)
            {
                if (nodes[i].Name == "channel")
                {
                    int iseID = Int32.Parse(nodes[i].Attributes["ise_id"].Value);
                    if (iseID > 0)
                    {
                        if (_channels.ContainsKey(iseID))
                        {
                            _channels[iseID].Init(nodes[i]);
                        }
                        else
                        {
                            HMChannel ch = new HMChannel(this, device, nodes[i]);
                            _channels.Add(iseID, ch);
                        }
                        InitDataPoints(nodes[i].ChildNodes, _channels[iseID]);
                    }
                }
            }
        }
        /// <summary>
        /// Innermost level: new data points are created with a link to their channel. The refresh,
        /// lookup and SetState methods later follow that link to channel, device and room ids.
        /// </summary>
        private void InitDataPoints(XmlNodeList nodes, HMChannel channel)
        {
            var n = nodes.Count;
            for (int i = 0; i < n; i++)
            {
                if (nodes[i].Name == "datapoint")
                {
                    int iseID = Int32.Parse(nodes[i].Attributes["ise_id"].Value);
                    if (iseID > 0)
                    {
                        if (_dataPoints.ContainsKey(iseID))
                        {
                            _dataPoints[iseID].Init(nodes[i]);
                        }
                        else
                        {
                            HMDataPoint dp = new HMDataPoint(this, channel, nodes[i]);
                            _dataPoints.Add(iseID, dp);
                        }
                    }
                }
            }
        }
        #endregion

        #region "Eigenschaften"
        /// <summary>
        /// Changing the URL affects later requests only; the loaded model is not reloaded.
        /// </summary>
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
        /// <summary>
        /// Each read copies the dictionary values into a new array, so the array does not grow or
        /// shrink with later updates, though its elements are the live model objects.
        /// </summary>
        public HMDevice[] Devices
        {
            get
            {
                return _devices.Values.ToArray();
            }
        }
        public HMChannel[] Channels
        {
            get
            {
                return _channels.Values.ToArray();
            }
        }
        public HMDataPoint[] DataPoints
        {
            get
            {
                return _dataPoints.Values.ToArray();
            }
        }
        #endregion

        #region Update wichtiger Datenpunkte

        /// <summary>
        /// Refreshes only battery, state and temperature data points with one request. For matching
        /// ids 101 and 205 the cached string is "101,205,". Each value in the reply is handed to
        /// the stored object through changeValue.
        /// </summary>
        public void UpdateDataPointValues()
        {
            // The cached id list is built on the first call after each UpdateDevices. If no data
            // point has a matching type, the string stays empty, and it is rebuilt on every call.
            if (update_datapoint_string == "")
            {
                foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
                {
                    switch (kvp.Value.DataType)
                    {
                        case DataPoint_Type.Low_Batt:
                        case DataPoint_Type.State:
                        case DataPoint_Type.Battery_State:
                        case DataPoint_Type.Actual_Temperature:
                        case DataPoint_Type.Set_Temperature:
                            update_datapoint_string += kvp.Key + ",";
                            break;
                    }
                }
            }

            XmlDocument xml = GetApiData(ApiMethode.State, new Dictionary<string, object> { { "datapoint_id", update_datapoint_string } });
            // Reply entries whose id is not in the model are ignored, so a refresh never adds data
            // points.
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "datapoint")
                    {
                        int iseID = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                        string value = nodes[i].Attributes["value"].Value;

                        if (_dataPoints.ContainsKey(iseID))
                        {
                            // changeValue receives the raw attribute text from the reply.
                            _dataPoints[iseID].changeValue(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same refresh, limited to data points whose channel id equals the given channel's id. A
        /// channel with no matching data point caches an empty string, and that string is still
        /// sent.
        /// </summary>
        public void UpdateDataPointValues(HMChannel channel)
        {
            // A null channel returns without sending a request.
            if (channel == null) return;

            if (!update_datapoint_string_Channel.ContainsKey(channel.IseID))
            {
                // This local shadows the field of the same name, so the all-data-point cache is
                // not touched. The result is cached per channel id until the next UpdateDevices.
                string update_datapoint_string = "";
                foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
                {
                    if (kvp.Value.Channel.IseID == channel.IseID)
                    {
                        switch (kvp.Value.DataType)
                        {
                            case DataPoint_Type.Low_Batt:
                            case DataPoint_Type.State:
                            case DataPoint_Type.Battery_State:
                            case DataPoint_Type.Actual_Temperature:
                            case DataPoint_Type.Set_Temperature:
                                update_datapoint_string += kvp.Key + ",";
                                break;
                        }
                    }
                }
                // Add cannot meet a duplicate key here because the key was checked just above.
                update_datapoint_string_Channel.Add(channel.IseID, update_datapoint_string);
            }

            XmlDocument xml = GetApiData(ApiMethode.State, new Dictionary<string, object> { { "datapoint_id", update_datapoint_string_Channel[channel.IseID] } });
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "datapoint")
                    {
                        int iseID = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                        string value = nodes[i].Attributes["value"].Value;

                        if (_dataPoints.ContainsKey(iseID))
                        {
                            _dataPoints[iseID].changeValue(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Like the channel overload, but matches through each data point's channel's device id, so
        /// one request covers every channel of the device.
        /// </summary>
        public void UpdateDataPointValues(HMDevice device)
        {
            // A null device returns without sending a request.
            if (device == null) return;

            // The cache is keyed by device id and built once after each UpdateDevices.
            if (!update_datapoint_string_Device.ContainsKey(device.IseID))
            {
                string update_datapoint_string = "";
                foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
                {
                    if (kvp.Value.Channel.Device.IseID == device.IseID)
                    {
                        switch (kvp.Value.DataType)
                        {
                            case DataPoint_Type.Low_Batt:
                            case DataPoint_Type.State:
                            case DataPoint_Type.Battery_State:
                            case DataPoint_Type.Actual_Temperature:
                            case DataPoint_Type.Set_Temperature:
                                update_datapoint_string += kvp.Key + ",";
                                break;
                        }
                    }
                }
                update_datapoint_string_Device.Add(device.IseID, update_datapoint_string);
            }

            XmlDocument xml = GetApiData(ApiMethode.State, new Dictionary<string, object> { { "datapoint_id", update_datapoint_string_Device[device.IseID] } });
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "datapoint")
                    {
                        int iseID = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                        string value = nodes[i].Attributes["value"].Value;

                        if (_dataPoints.ContainsKey(iseID))
                        {
                            _dataPoints[iseID].changeValue(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// No caching and no type filter: every given id is requested, joined without a trailing
        /// comma, so {7, 9} sends "7,9" and an empty array sends an empty string.
        /// </summary>
        public void UpdateDataPointValues(int[] dataPointIDs)
        {
            string update_datapoint_string = string.Join(",", dataPointIDs);
            XmlDocument xml = GetApiData(ApiMethode.State, new Dictionary<string, object> { { "datapoint_id", update_datapoint_string } });
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "datapoint")
                    {
                        int iseID = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                        string value = nodes[i].Attributes["value"].Value;

                        if (_dataPoints.ContainsKey(iseID))
                        {
                            _dataPoints[iseID].changeValue(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends the caller's text as datapoint_id without checking its format, then updates
        /// whichever known data points the reply lists.
        /// </summary>
        public void UpdateDataPointValues(string dataPointIDs)
        {
            XmlDocument xml = GetApiData(ApiMethode.State, new Dictionary<string, object> { { "datapoint_id", dataPointIDs } });
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "datapoint")
                    {
                        int iseID = Convert.ToInt32(nodes[i].Attributes["ise_id"].Value);
                        string value = nodes[i].Attributes["value"].Value;

                        if (_dataPoints.ContainsKey(iseID))
                        {
                            _dataPoints[iseID].changeValue(value);
                        }
                    }
                }
            }
        }
        #endregion

        #region "Abfrage von Listen"
        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public HMDevice GetDevice(int iseID)
        {
            if (_devices.ContainsKey(iseID)) return _devices[iseID];
            else return null;
        }
        public HMDevice[] GetDeviceList()
        {
            return _devices.Values.ToArray();
        }
        /// <summary>
        /// Exact, case-sensitive comparison on DeviceType; no match gives an empty array.
        /// </summary>
        public HMDevice[] GetDeviceList(string DeviceType)
        {
            List<HMDevice> erg = new List<HMDevice>();
            foreach (KeyValuePair<int, HMDevice> kvp in _devices)
                if (kvp.Value.DeviceType == DeviceType)
                    erg.Add(kvp.Value);
            return erg.ToArray();
        }
        /// <summary>
        /// Keeps devices whose type equals any entry of the list; a null list makes Contains throw.
        /// </summary>
        public HMDevice[] GetDeviceList(string[] DeviceType_List)
        {
            List<HMDevice> erg = new List<HMDevice>();
            foreach (KeyValuePair<int, HMDevice> kvp in _devices)
                if (DeviceType_List.Contains(kvp.Value.DeviceType))
                    erg.Add(kvp.Value);
            return erg.ToArray();
        }
        public HMChannel GetChannel(int iseID)
        {
            if (_channels.ContainsKey(iseID)) return _channels[iseID];
            else return null;
        }
        public HMChannel[] GetChannelList()
        {
            return _channels.Values.ToArray();
        }
        /// <summary>
        /// A channel without a room gives null from Room?.IseID, which never equals room.IseID, so
        /// such channels are left out; room itself must not be null.
        /// </summary>
        public HMChannel[] GetChannelList(HMRoom room)
        {
            List<HMChannel> erg = new List<HMChannel>();
            foreach (KeyValuePair<int, HMChannel> kvp in _channels)
            {
                if (kvp.Value.Room?.IseID == room.IseID)
                {
                    erg.Add(kvp.Value);
                }
            }
            return erg.ToArray();
        }
        public HMDataPoint GetDataPoint(int iseID)
        {
            if (_dataPoints.ContainsKey(iseID)) return _dataPoints[iseID];
            else return null;
        }
        /// <summary>
        /// Returns the first data point of the given type on the channel in dictionary order, or
        /// null. A channel with several such data points yields only one of them.
        /// </summary>
        public HMDataPoint GetDataPoint(HMChannel ch, DataPoint_Type Type)
        {
            foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
            {
                if (kvp.Value != null)
                {
                    if ((kvp.Value.DataType == Type) && (ch.IseID == kvp.Value.Channel.IseID))
                        return kvp.Value;
                }
            }
            return null;
        }
        public HMDataPoint[] GetDataPointList()
        {
            return _dataPoints.Values.ToArray();
        }
        /// <summary>
        /// Only finds data points if a channel with the given id is in the model; for any other
        /// channel the outer loop matches nothing and the result is empty.
        /// </summary>
        public HMDataPoint[] GetDataPointList(HMChannel channel)
        {
            List<HMDataPoint> erg = new List<HMDataPoint>();
            foreach (KeyValuePair<int, HMChannel> kvp1 in _channels)
            {
                if (kvp1.Value.IseID == channel.IseID)
                {
                    foreach (KeyValuePair<int, HMDataPoint> kvp2 in _dataPoints)
                    {
                        if (kvp2.Value.Channel.IseID == kvp1.Value.IseID)
                        {
                            erg.Add(kvp2.Value);
                        }
                    }
                }
            }
            return erg.ToArray();
        }
        /// <summary>
        /// Pairs every loaded channel with every data point, so the work grows with channels times
        /// data points. A data point is added when its channel id matches a loaded channel that
        /// lies in the given room.
        /// </summary>
        public HMDataPoint[] GetDataPointList(HMRoom room)
        {
            List<HMDataPoint> erg = new List<HMDataPoint>();
            foreach (KeyValuePair<int, HMChannel> kvp1 in _channels)
            {
                foreach (KeyValuePair<int, HMDataPoint> kvp2 in _dataPoints)
                {
                    if (kvp2.Value.Channel.IseID == kvp1.Value.IseID)
                    {
                        if (kvp1.Value.Room?.IseID == room.IseID)
                            erg.Add(kvp2.Value);
                    }
                }
            }
            return erg.ToArray();
        }

        /// <summary>
        /// The first read loads rooms from the unit; later reads copy the stored list until
        /// UpdateRooms replaces it.
        /// </summary>
        public HMRoom[] Rooms
        {
            get
            {
                if (!bRoomsInit) UpdateRooms();

                if (_rooms == null) return new HMRoom[0];
                else return _rooms.ToArray();
            }
        }
        /// <summary>
        /// Only "room" elements become rooms; other child nodes of the root are passed over by the
        /// name check.
        /// </summary>
        private List<HMRoom> GetRooms()
        {
            List<HMRoom> erg = new List<HMRoom>();
            XmlDocument xml = GetApiData(ApiMethode.RoomList);
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "room")
                    {
                        erg.Add(new HMRoom(this, nodes[i]));
                    }
                }
            }
            return erg;
        }
        /// <summary>
        /// Replaces the whole list, so room objects handed out earlier are not updated by a reload.
        /// </summary>
        public void UpdateRooms()
        {
            _rooms = GetRooms();
            bRoomsInit = true;
        }

        /// <summary>
        /// Unlike the array properties, returns the stored dictionary itself, so changes a caller
        /// makes to it are seen by later reads until UpdateSysVar replaces it.
        /// </summary>
        public Dictionary<string, HMSystemVariable> SysVar
        {
            get
            {
                if (!bSysVarInit) UpdateSysVar();
                return _sysvar;
            }
        }
        private Dictionary<string, HMSystemVariable> GetSysVar()
        {
            Dictionary<string, HMSystemVariable> erg = new Dictionary<string, HMSystemVariable>();
            XmlDocument xml = GetApiData(ApiMethode.SystemVariableList);
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "systemVariable")
                    {
                        // A missing name attribute throws here, and a repeated name makes Add
                        // throw ArgumentException; either ends the whole load.
                        erg.Add(nodes[i].Attributes["name"].Value, new HMSystemVariable(this, nodes[i]));
                    }
                }
            }
            return erg;
        }
        public void UpdateSysVar()
        {
            _sysvar = GetSysVar();
            bSysVarInit = true;
        }

        /// <summary>
        /// Same lazy pattern as Rooms: loaded on first read, copied on each later read.
        /// </summary>
        public HMFavorite[] Favorites
        {
            get
            {
                if (!bFavoriteInit) UpdateFavorite();

                if (_favorites == null) return new HMFavorite[0];
                else return _favorites.ToArray();
            }
        }
        private List<HMFavorite> GetFavoriteList()
        {
            List<HMFavorite> erg = new List<HMFavorite>();
            XmlDocument xml = GetApiData(ApiMethode.FavoriteList);
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "favorite")
                    {
                        erg.Add(new HMFavorite(this, nodes[i]));
                    }
                }
            }
            return erg;
        }
        public void UpdateFavorite()
        {
            _favorites = GetFavoriteList();
            bFavoriteInit = true;
        }
        /// <summary>
        /// Goes through Favorites, so the first lookup loads the list. Names are compared exactly,
        /// and the first match or null is returned.
        /// </summary>
        public HMFavorite GetFavorite(string s)
        {
            foreach (HMFavorite fav in Favorites)
            {
                if (fav.Name == s)
                {
                    return fav;
                }
            }
            return null;
        }
        /// <summary>
        /// Same linear search as the name overload, comparing IseID instead.
        /// </summary>
        public HMFavorite GetFavorite(int ise_id)
        {
            foreach (HMFavorite fav in Favorites)
            {
                if (fav.IseID == ise_id)
                {
                    return fav;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lazy pattern as Rooms; UpdatePrograms reloads the list.
        /// </summary>
        public HMProgram[] Programs
        {
            get
            {
                if (!bProgramInit) UpdatePrograms();

                if (_programs == null) return new HMProgram[0];
                else return _programs.ToArray();
            }
        }
        private List<HMProgram> GetProgramList()
        {
            List<HMProgram> erg = new List<HMProgram>();
            XmlDocument xml = GetApiData(ApiMethode.ProgramList);
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "program")
                    {
                        erg.Add(new HMProgram(this, nodes[i]));
                    }
                }
            }
            return erg;
        }
        public void UpdatePrograms()
        {
            _programs = GetProgramList();
            bProgramInit = true;
        }
        /// <summary>
        /// Prog must not be null. Its ID goes out as program_id, and the request is blocked when
        /// program runs are not allowed.
        /// </summary>
        public void RunProgram(HMProgram Prog)
        {
            GetApiData(ApiMethode.RunProgram, new Dictionary<string, object> { { "program_id", Prog.ID } });
        }
        /// <summary>
        /// Sends any number as program_id; it is not checked against the loaded programs.
        /// </summary>
        public void RunProgram(int ID)
        {
            GetApiData(ApiMethode.RunProgram, new Dictionary<string, object> { { "program_id", ID } });
        }

        /// <summary>
        /// Same lazy pattern as Rooms; UpdateFunctions reloads the list.
        /// </summary>
        public HMFunction[] Functions
        {
            get
            {
                if (!bFunctionInit) UpdateFunctions();

                if (_functions == null) return new HMFunction[0];
                else return _functions.ToArray();
            }
        }
        private List<HMFunction> GetFunctionList()
        {
            List<HMFunction> erg = new List<HMFunction>();
            XmlDocument xml = GetApiData(ApiMethode.FunctionList);
            XmlNodeList nodes = xml.ChildNodes[1].ChildNodes;
            var n = nodes.Count;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (nodes[i].Name == "function")
                    {
                        erg.Add(new HMFunction(this, nodes[i]));
                    }
                }
            }
            return erg;
        }
        public void UpdateFunctions()
        {
            _functions = GetFunctionList();
            bFunctionInit = true;
        }
        #endregion

        #region "GetApiData"
        /// <summary>
        /// Overload for methods that take no parameters; validation still runs, so a method with
        /// required parameters throws.
        /// </summary>
        public XmlDocument GetApiData(ApiMethode Methode)
        {
            return GetApiData(Methode, null);
        }
        /// <summary>
        /// Checks run in this order: permission flags, required parameters, method name, base URL.
        /// The first three end before any network access. The result is the parsed reply, or null
        /// when a check fails or the reply has no root element.
        /// </summary>
        public XmlDocument GetApiData(ApiMethode Methode, Dictionary<string, object> parameters)
        {
            // Debug
            string pars = "";
            // Builds a summary for the log only, such as "[datapoint_id] => 101,205,". A null
            // parameter value throws here, before the request is built.
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> kvp in parameters)
                    pars += "[" + kvp.Key + "] => " + kvp.Value.ToString();
            }
            Log("GetApiData(" + MethodToString(Methode) + "{" + pars + "})");
            // Debug ENDE

            if (!_allowApiCalls || (Methode == ApiMethode.StateChange && !_allowApiStateChange) || (Methode == ApiMethode.ProgramActions && !_allowApiProgramActions) || (Methode == ApiMethode.RunProgram && !_allowApiRunProgram))
            {
                Log("- Failed because ApiCall is not allowed");
                return null;
            }
            // A missing required parameter arrives here as an Exception_MissingArgument thrown
            // from isValidApiCall.
            if (!isValidApiCall(Methode, parameters))
            {
                Log("- Failed because the call is not valid");
                return null;
            }
            string apiName = MethodToString(Methode);
            // Reached for an ApiMethode value that MethodToString does not map.
            if (apiName == "")
            {
                Log("- Failed because the methode is empty");
                return null;
            }
            XmlDocument ret = new XmlDocument();
            if (_url != null && _url != "")
            {
                var wc = new WebClient();
                // For base "base/" and State with datapoint_id "101,205,", this yields
                // "base/addons/xmlapi/state.cgi?datapoint_id=" followed by the escaped id list.
                var url = _url + api_path + "/" + apiName + ".cgi";
                Log("- Base URL is: " + url);
                if (parameters != null)
                {
                    bool first = true;
                    foreach (KeyValuePair<string, object> p in parameters)
                    {
                        var par = FormatValue(p.Value);
                        // Values are URL encoded, so state text with '&', '=' or spaces stays one value.
                        url += (first ? "?" : "&") + p.Key + "=" + Uri.EscapeDataString(par);
                        first = false;
                    }
                }
                Log("- Called URL is: " + url);
                // Network errors from WebClient and XML parse errors from LoadXml propagate to the
                // caller.
                string s;
                // The using block disposes the WebClient after the download, including when
                // DownloadString throws.
                using (wc) s = wc.DownloadString(url);
                // Writes the full URL and raw reply to the debug output in addition to the log
                // file.
                System.Diagnostics.Debug.WriteLine("URL: " + url);
                System.Diagnostics.Debug.WriteLine(s);
                Log("- XML Success: " + s);
                // LoadXml throws on empty or malformed text, so only a parsed document reaches the
                // root check below.
                ret.LoadXml(s);
                if (ret != null && ret.DocumentElement != null)
                {
                    Log("- Success");
                    return ret;
                }
            }
            else Log("- Failed because the URL is empty");
            return null;
        }
        /// <summary>
        /// Booleans go out in lower case because bool.ToString gives "True" and "False". Other
        /// values use ToString, which for floats follows the current culture, so the float SetState
        /// overloads convert with the invariant culture before calling in.
        /// </summary>
        private string FormatValue(object v)
        {
            if (v is bool)
            {
                if ((bool)v) return "true";
                else return "false";
            }
            else
                return v.ToString();
        }
        #endregion

        #region "SetState"
        public void SetState(HMChannel Channel, float state)
        {
            // The unit reads numbers with a decimal point, whatever the current culture.
            SetState(Channel, state.ToString(Globalization.CultureInfo.InvariantCulture));
        }
        public void SetState(HMChannel Channel, int state)
        {
            SetState(Channel, state.ToString());
        }
        public void SetState(HMChannel Channel, bool state)
        {
            SetState(Channel, state ? "true" : "false");
        }
        /// <summary>
        /// Sets the new value on every State data point of the channel in the local model, then
        /// sends one state change for all of them; for ids 1234 and 1240 ise_id is "1234,1240". The
        /// local value is set before the request, so it keeps the new value even when the request
        /// is blocked or fails.
        /// </summary>
        public void SetState(HMChannel Channel, string state)
        {
            List<int> ids = new List<int>();
            foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
            {
                if (kvp.Value.Channel.IseID == Channel.IseID)
                {
                    if (kvp.Value.DataType == DataPoint_Type.State)
                    {
                        ids.Add(kvp.Value.IseID);
                        kvp.Value.Value = state;
                    }
                }
            }
            // Skipped when no State data point matched, so no request goes out with an empty
            // ise_id.
            if (ids.Count > 0)
                GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", string.Join(",", ids) }, { "new_value", state } });
        }
        public void SetState(HMDevice Device, float state)
        {
            SetState(Device, state.ToString(Globalization.CultureInfo.InvariantCulture));
        }
        public void SetState(HMDevice Device, int state)
        {
            SetState(Device, state.ToString());
        }
        public void SetState(HMDevice Device, bool state)
        {
            SetState(Device, state ? "true" : "false");
        }
        /// <summary>
        /// Same as the channel overload, but covers State data points on every channel of the
        /// device in one request.
        /// </summary>
        public void SetState(HMDevice Device, string state)
        {
            List<int> ids = new List<int>();
            foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
            {
                if (kvp.Value.Channel.Device.IseID == Device.IseID)
                {
                    if (kvp.Value.DataType == DataPoint_Type.State)
                    {
                        ids.Add(kvp.Value.IseID);
                        kvp.Value.Value = state;
                    }
                }
            }
            if (ids.Count > 0)
                GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", string.Join(",", ids) }, { "new_value", state } });
        }
        public void SetState(HMRoom Room, float state)
        {
            SetState(Room, state.ToString(Globalization.CultureInfo.InvariantCulture));
        }
        public void SetState(HMRoom Room, int state)
        {
            SetState(Room, state.ToString());
        }
        public void SetState(HMRoom Room, bool state)
        {
            SetState(Room, state ? "true" : "false");
        }
        /// <summary>
        /// Matches through each data point's channel room; channels without a room are passed over
        /// by the null-conditional comparison.
        /// </summary>
        public void SetState(HMRoom Room, string state)
        {
            List<int> ids = new List<int>();
            foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
            {
                if (kvp.Value.Channel.Room?.IseID == Room.IseID)
                {
                    if (kvp.Value.DataType == DataPoint_Type.State)
                    {
                        ids.Add(kvp.Value.IseID);
                        kvp.Value.Value = state;
                    }
                }
            }
            if (ids.Count > 0)
                GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", string.Join(",", ids) }, { "new_value", state } });
        }
        public void SetState(int Ise_ID, float state)
        {
            SetState(Ise_ID, state.ToString(Globalization.CultureInfo.InvariantCulture));
        }
        public void SetState(int Ise_ID, int state)
        {
            SetState(Ise_ID, state.ToString());
        }
        public void SetState(int Ise_ID, bool state)
        {
            SetState(Ise_ID, state ? "true" : "false");
        }
        /// <summary>
        /// The number is compared with the data point's own id, its channel id, its device id and
        /// its room id. One call can therefore reach a single data point or a whole channel, device
        /// or room, depending on which object has that id; only State data points change.
        /// </summary>
        public void SetState(int Ise_ID, string state)
        {
            List<int> ids = new List<int>();
            foreach (KeyValuePair<int, HMDataPoint> kvp in _dataPoints)
            {
                if (kvp.Value.DataType == DataPoint_Type.State)
                {
                    if ((kvp.Value.Channel.IseID == Ise_ID) || (kvp.Value.IseID == Ise_ID) || (kvp.Value.Channel.Device.IseID == Ise_ID) || (kvp.Value.Channel.Room?.IseID == Ise_ID))
                    {
                        ids.Add(kvp.Value.IseID);
                        kvp.Value.Value = state;
                    }
                }
            }
            if (ids.Count > 0)
                GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", string.Join(",", ids) }, { "new_value", state } });
        }
        #endregion

        #region "Methoden"
        /// <summary>
        /// Each entry of pars is a group: a group of one name requires that parameter, and a longer
        /// group requires at least one of its names. Methods not in the switch need nothing. The
        /// method throws for a missing parameter and otherwise returns true.
        /// </summary>
        private bool isValidApiCall(ApiMethode Methode, Dictionary<string, object> parameters)
        {
            string[][] pars = new string[0][];
            // No dictionary counts as no parameters, so a method with requirements throws the
            // missing-argument exception.
            if (parameters == null) parameters = new Dictionary<string, object>();
            switch (Methode)
            {
                case ApiMethode.MasterValue:
                case ApiMethode.State:
                    // Only the key is checked, so datapoint_id with an empty string still passes.
                    pars = new string[1][] { new string[] { "device_id", "channel_id", "datapoint_id" } };
                    break;
                case ApiMethode.MasterValueChange:
                    pars = new string[3][] { new string[] { "device_id" }, new string[] { "name" }, new string[] { "value" } };
                    break;
                case ApiMethode.ProgramActions:
                case ApiMethode.RunProgram:
                    pars = new string[1][] { new string[] { "program_id" } };
                    break;
                case ApiMethode.StateChange:
                    // Both groups hold one name, so both ise_id and new_value must be present.
                    pars = new string[2][] { new string[] { "ise_id" }, new string[] { "new_value" } };
                    break;
                case ApiMethode.SystemVariables:
                    pars = new string[1][] { new string[] { "ise_id" } };
                    break;
            }
            if (pars.Length > 0)
            {
                foreach (var par in pars)
                {
                    if (par.Length == 0)
                    {
                        continue;
                    }
                    if (par.Length == 1)
                    {
                        if (!parameters.ContainsKey(par[0]))
                        {
                            // The exception carries every required group, not only the one that is
                            // missing.
                            throw new Exception_MissingArgument(pars);
                        }
                    }
                    else
                    {
                        // Set when any name of the group is present; for State, channel_id alone
                        // is enough.
                        bool check = false;
                        foreach (var s in par)
                        {
                            if (parameters.ContainsKey(s))
                            {
                                check = true;
                            }
                        }
                        if (!check)
                        {
                            throw new Exception_MissingArgument(pars);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Maps each API method to its script name. Unmapped values give "", which GetApiData
        /// rejects before any request.
        /// </summary>
        private string MethodToString(ApiMethode Methode)
        {
            switch (Methode)
            {
                case ApiMethode.DeviceList: return api_devicelist;
                case ApiMethode.FavoriteList: return api_favoritelist;
                case ApiMethode.FunctionList: return api_functionlist;
                case ApiMethode.MasterValue: return api_mastervalue;
                case ApiMethode.MasterValueChange: return api_mastervaluechange;
                case ApiMethode.ProgramActions: return api_programactions;
                case ApiMethode.ProgramList: return api_programlist;
                case ApiMethode.Protocol: return api_protocol;
                case ApiMethode.RoomList: return api_roomlist;
                case ApiMethode.RSSIList: return api_rssilist;
                case ApiMethode.RunProgram: return api_runprogram;
                case ApiMethode.ScriptErrors: return api_scripterrors;
                case ApiMethode.State: return api_state;
                case ApiMethode.StateChange: return api_statechange;
                case ApiMethode.StateList: return api_statelist;
                case ApiMethode.SystemNotification: return api_systemNotification;
                case ApiMethode.SystemNotificationClear: return api_systemNotificationClear;
                case ApiMethode.SystemVariableList: return api_sysvarlist;
                case ApiMethode.SystemVariables: return api_sysvar;
                case ApiMethode.Version: return api_version;
                default: return "";
            }
        }
        #endregion
    }
}
