/*
 * Runs the QuariRia client against a fresh test unit for each test, built by the StandIn base. It
 * checks that devices, channels, data points, rooms, favorites, functions, programs and system
 * variables load from the unit's lists, that writes reach the unit, and that refreshes only read.
 * Counts and ids such as 2 devices or channel 1010 come from the data file behind the unit. A
 * second client from Connect shows what the unit holds, because the first client is expected to
 * keep its own values until it refreshes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.HomeMatic;
using System.Net.HomeMatic.Events;
using System.Net.HomeMatic.Exceptions;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ClientTests : StandIn
    {
        /// <summary>
        /// Connected in the constructor; xUnit builds a new instance, and so a new unit and client,
        /// for each test.
        /// </summary>
        private readonly QuariRia api;

        public ClientTests()
        {
            api = Connect();
        }

        [Fact]
        public void LoadsDevicesChannelsAndDataPoints()
        {
            // The 5 channels are 1001, 1010 and 1020 on device 1000, and 2001 and 2040 on device
            // 2000, so the count includes system channels such as 1001.
            Assert.Equal(2, api.Devices.Length);
            Assert.Equal(5, api.Channels.Length);
            Assert.Equal(17, api.DataPoints.Length);

            HMDevice thermostat = api.GetDeviceList("HM-CC-RT-DN").Single();
            Assert.Equal("Thermostat Bad", thermostat.Name);
            // Passing two type names returns the devices of either type, here both of them.
            Assert.Equal(2, api.GetDeviceList(new[] { "HM-CC-RT-DN", "HM-LC-Sw2-FM" }).Length);
            Assert.Equal(new[] { 2001, 2040 }, thermostat.Channels.Select(c => c.IseID).OrderBy(i => i));

            HMChannel heating = api.GetChannel(2040);
            Assert.Same(thermostat, heating.Device);
            Assert.Equal("Thermostat Bad", heating.DeviceName);
            Assert.Equal(3, heating.Type);
            Assert.Equal(4, heating.DataPoints.Length);
            Assert.Equal(4, api.GetDataPointList(heating).Length);
            HMDataPoint setPoint = api.GetDataPoint(2042);
            // The same data point object is reached by name, by id and by type, so lookups are
            // expected to return shared instances and not copies.
            Assert.Same(setPoint, heating.GetDataPoint("BidCos-RF.LEQ0000002:4.SET_TEMPERATURE"));
            Assert.Same(setPoint, heating.GetDataPoint(2042));
            Assert.Same(setPoint, heating.GetDataPoint(DataPoint_Type.Set_Temperature));
            Assert.Same(setPoint, api.GetDataPoint(heating, DataPoint_Type.Set_Temperature));
            // Point 1011 belongs to channel 1010, so the heating channel's lookup gives null; the
            // unknown device id 9999 also gives null rather than throwing.
            Assert.Null(heating.GetDataPoint(1011));
            Assert.Null(api.GetDevice(9999));
        }

        [Fact]
        public void ReadsValuesAndUpdatesADataPointFromTheUnit()
        {
            Assert.Equal("false", api.GetChannel(1010).Value);
            Assert.Equal("21.5", api.GetDataPoint(2041).Value);
            // A switch channel reports a value, while the thermostat channel 2040 is expected to
            // give null.
            Assert.Null(api.GetChannel(2040).Value);

            // A second client writes 1011 on the unit; this client's value stays "false" until
            // Update reads the point back.
            Connect().SetState(1011, true);
            HMDataPoint state = api.GetDataPoint(1011);
            Assert.Equal("false", state.Value);
            state.Update();
            Assert.Equal("true", state.Value);
        }

        [Fact]
        public void SwitchingReachesTheUnit()
        {
            // Setting a channel's Value is expected to send it to the unit, as a new client then
            // sees.
            api.GetChannel(1010).Value = "true";
            Assert.Equal("true", Connect().GetChannel(1010).Value);

            api.SetState(api.GetChannel(1010), false);
            Assert.Equal("false", Connect().GetChannel(1010).Value);

            // Switching device 1000 is expected to set both of its switch channels, 1010 and 1020.
            api.SetState(api.GetDevice(1000), true);
            QuariRia fresh = Connect();
            Assert.Equal("true", fresh.GetChannel(1010).Value);
            Assert.Equal("true", fresh.GetChannel(1020).Value);

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE a float formats as "0,5". The assertion expects "0.5", so the client has
            // to write numbers culture-independently. The culture is restored in finally so later
            // tests keep theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { api.SetState(api.GetChannel(1010), 0.5f); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal("0.5", Connect().GetChannel(1010).Value);
        }

        [Fact]
        public void VetoKeepsTheValueAndChangesAreReported()
        {
            HMDataPoint state = api.GetDataPoint(1011);
            // The handler refuses the change, so neither the local value nor the unit's value
            // moves.
            state.OnBeforeValueChanged += (s, e) => ((BeforeValueChangedEventArgs)e).Accept = false;
            state.Value = "true";
            Assert.Equal("false", state.Value);
            Assert.Equal("false", Connect().GetDataPoint(1011).Value);

            HMDataPoint other = api.GetDataPoint(1021);
            ValueChangedEventArgs reported = null;
            // Point 1021 starts as "true", so writing "false" reports true to false, along with
            // the point itself.
            other.OnValueChanged += (s, e) => reported = e;
            other.Value = "false";
            Assert.Equal("true", reported.OldValue);
            Assert.Equal("false", reported.NewValue);
            Assert.Same(other, reported.DataPoint);
        }

        [Fact]
        public void RefreshBringsInValuesChangedOnTheUnit()
        {
            // A path under missing/ is not an XML-API script, so the unit answers 404, which is
            // expected to surface as a WebException.
            api.URL = Url + "missing/";
            Assert.Throws<WebException>(() => api.UpdateDevices(false));
            api.URL = Url;
            QuariRia second = Connect();
            second.SetState(second.GetChannel(1010), true);
            // After the second client switched 1010 on, a full refresh brings point 1011 to true.
            Refresh(() => api.UpdateDevices(false));
            Assert.Equal("true", api.GetDataPoint(1011).Value);

            second.SetState(second.GetChannel(1010), false);
            second.SetState(second.GetChannel(1020), false);
            // Refreshing only channel 1010 updates 1011 to false, but leaves 1021 (on channel
            // 1020) at its cached true, even though the unit now holds false.
            Refresh(() => api.UpdateDataPointValues(api.GetChannel(1010)));
            Assert.Equal("false", api.GetDataPoint(1011).Value);
            Assert.Equal("true", api.GetDataPoint(1021).Value);

            // Refreshing by data point id fetches just 1021, which now catches up to false.
            Refresh(() => api.UpdateDataPointValues(new[] { 1021 }));
            Assert.Equal("false", api.GetDataPoint(1021).Value);
        }

        /// <summary>
        /// A refresh reads from the unit and sends nothing back to it.
        /// </summary>
        private void Refresh(Action refresh)
        {
            // Requests grows by one line per request, so the text after this offset holds only the
            // refresh's requests; a statechange among them would mean the refresh wrote to the
            // unit.
            int asked = Requests.Length;
            refresh();
            Assert.DoesNotContain("statechange", Requests.Substring(asked));
        }

        [Fact]
        public void DeviceDiagnosticsComeFromTheSystemChannel()
        {
            HMDevice sw = api.GetDevice(1000);
            Assert.True(sw.Info.LowBattery);
            Assert.True(sw.Info.ConfigPending);
            Assert.False(sw.Info.Unreach);
            Assert.Equal(1001, sw.SystemChannel);
            Assert.True(api.GetChannel(1001).SystemChannel);
            Assert.False(api.GetChannel(1010).SystemChannel);
            Assert.True(api.GetChannel(1010).Info.LowBattery);
            Assert.Equal(DataPoint_Type.Low_Batt, api.GetDataPoint(1005).DataType);
            Assert.Same(api.GetDataPoint(1005), api.GetDataPoint(api.GetChannel(1001), DataPoint_Type.Low_Batt));

            DeviceInfo thermostat = api.GetDevice(2000).Info;
            Assert.True(thermostat.Unreach);
            Assert.True(thermostat.StickyUnreach);
            Assert.False(thermostat.LowBattery);
            Assert.False(thermostat.ConfigPending);
        }

        [Fact]
        public void RoomsFilterTheirChannelsAndSwitchOnlyTheirPoints()
        {
            // Only channel 1010 is in Flur, so its points are 1011 and 1012; system channel 1001
            // has no room.
            HMRoom hall = api.Rooms.Single(r => r.Name == "Flur");
            Assert.Equal(new[] { 1010 }, api.GetChannelList(hall).Select(c => c.IseID));
            Assert.Equal(new[] { 1011, 1012 }, api.GetDataPointList(hall).Select(d => d.IseID).OrderBy(i => i));
            Assert.Same(hall, api.GetChannel(1010).Room);
            Assert.Null(api.GetChannel(1001).Room);

            // 1020 already reads true in the data, so only 1010 shows the room switch. The kitchen
            // switch then leaves 1010 true, showing each room writes only its own points.
            api.SetState(hall, true);
            QuariRia fresh = Connect();
            Assert.Equal("true", fresh.GetChannel(1010).Value);
            Assert.Equal("true", fresh.GetChannel(1020).Value);

            HMRoom kitchen = api.Rooms.Single(r => r.Name == "Kueche");
            api.SetState(kitchen.IseID, false);
            fresh = Connect();
            Assert.Equal("false", fresh.GetChannel(1020).Value);
            Assert.Equal("true", fresh.GetChannel(1010).Value);
        }

        [Fact]
        public void FavoritesAndFunctions()
        {
            // Favorite Licht holds channels 1010 and 1020 in that order; an unknown name gives
            // null, and there is a single favorite.
            HMFavorite light = api.GetFavorite("Licht");
            Assert.Equal(new[] { 1010, 1020 }, light.Channels.Select(c => c.IseID));
            Assert.Same(light, api.GetFavorite(6001));
            Assert.Null(api.GetFavorite("Keller"));
            Assert.Single(api.Favorites);

            HMFunction heating = api.Functions.Single();
            Assert.Equal("Thermostate und Heizkoerper", heating.Description);
            Assert.Equal(2040, heating.Channels.Single().IseID);
            Assert.Equal(2000, heating.Devices.Single().IseID);
        }

        [Fact]
        public void ProgramsRunOnTheUnit()
        {
            Assert.Equal(new[] { 3001, 3002 }, api.Programs.Select(p => p.ID));

            // One program runs by id and one through its own Run. The unit stamps each run with
            // the current Unix second, so a fresh client sees new timestamps for both.
            api.RunProgram(3001);
            api.Programs[1].Run();

            HMProgram[] after = Connect().Programs;
            Assert.NotEqual(api.Programs[0].TimeStamp, after[0].TimeStamp);
            Assert.NotEqual(api.Programs[1].TimeStamp, after[1].TimeStamp);
        }

        [Fact]
        public void SystemVariablesAndTheirValues()
        {
            Dictionary<string, HMSystemVariable> vars = api.SysVar;
            Assert.Equal(SystemVariableType.Logic, vars["Anwesenheit"].VarType);
            Assert.Equal(SystemVariableType.Numeric, vars["Aussentemperatur"].VarType);
            Assert.Equal(SystemVariableType.ValueList, vars["Modus"].VarType);
            Assert.Equal(SystemVariableType.String, vars["Nachricht"].VarType);
            Assert.Equal(new[] { "Aus", "Tag", "Nacht" }, vars["Modus"].ValueList);

            HMSystemVariable message = vars["Nachricht"];
            Assert.Equal("Hallo", message.Value);
            // A raw statechange from another client writes the variable on the unit. No update is
            // called here, so the wait of over a second expects this client to reread system
            // variable values on its own.
            Connect().GetApiData(ApiMethode.StateChange, new Dictionary<string, object> { { "ise_id", message.IseID }, { "new_value", "Tschuess" } });
            Thread.Sleep(1100);
            Assert.Equal("Tschuess", message.Value);
        }

        [Fact]
        public void RadioStrengthOfADeviceByName()
        {
            HMDevice sw = api.GetDevice(1000);
            // Radio values are looked up by device address; an address the unit does not list
            // gives 0.
            var rssi = new HMRSSI(api, sw, sw.Address);
            Assert.Equal(-61, rssi.RX);
            Assert.Equal(-57, rssi.TX);
            Assert.Equal(0, new HMRSSI(api, sw, "LEQ9999999").RX);
        }

        [Fact]
        public void RawCallsCheckTheirArguments()
        {
            // RunProgram without program_id throws, and the message names the argument.
            var e = Assert.Throws<Exception_MissingArgument>(() => api.GetApiData(ApiMethode.RunProgram));
            Assert.Contains("program_id", e.Message);
            // State needs one of three ids; an unrelated program_id does not count.
            e = Assert.Throws<Exception_MissingArgument>(() => api.GetApiData(ApiMethode.State, new Dictionary<string, object> { { "program_id", 3001 } }));
            Assert.Contains("device_id or channel_id or datapoint_id", e.Message);

            var reply = api.GetApiData(ApiMethode.RunProgram, new Dictionary<string, object> { { "program_id", 3001 } });
            // ChildNodes[1] skips the XML declaration the unit writes first, reaching the result
            // element.
            Assert.Equal("3001", reply.ChildNodes[1]["started"].GetAttribute("program_id"));
        }

        [Fact]
        public void ElementsPrintTheirOwnValues()
        {
            HMChannel hall = api.GetChannel(1010), kitchen = api.GetChannel(1020);
            // ToString is expected to start with the type name and the channel's name and id, and
            // to contain RECEIVER among its semicolon-separated fields.
            Assert.StartsWith("[System.Net.HomeMatic.HMChannel[Licht Flur;1010;", hall.ToString());
            Assert.Contains(";RECEIVER;1;", hall.ToString());
            Assert.StartsWith("[System.Net.HomeMatic.HMChannel[Licht Kueche;1020;", kitchen.ToString());
            // Hash codes are expected to differ for two different channels.
            Assert.NotEqual(hall.GetHashCode(), kitchen.GetHashCode());
        }
    }
}
