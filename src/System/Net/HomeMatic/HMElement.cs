/*
 * Base for every HomeMatic element: it stores the QuariRia instance given to the constructor,
 * exposed as Api, and offers helpers that read XML attributes with a fixed fallback when the
 * attribute is missing. Enum-valued attributes go through the GetX_By_String readers, which ignore
 * case and fall back to Unknown. The GetX_To_String writers turn the enums back into the
 * upper-case text used in the subclasses' ToString forms. Subclass constructors and Init methods
 * call these helpers.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    /// <summary>
    /// Basis Klasse für die XML-Basiert Homematic-Elemente
    /// </summary>
    public abstract class HMElement
    {
        /// <summary>
        /// Subclasses use this field directly; Api exposes it read-only.
        /// </summary>
        protected QuariRia _api;

        public HMElement(QuariRia Api)
        {
            _api = Api;
        }

        public QuariRia Api
        {
            get { return _api; }
        }

        protected int Attr_Int32(XmlNode node, string Attr)
        {
            // Missing or empty gives 0, "42" gives 42, and text such as "4.2" or "abc" makes
            // Convert.ToInt32 throw a FormatException.
            if (node.Attributes[Attr] == null) return 0;
            if (node.Attributes[Attr].Value == "") return 0;
            return Convert.ToInt32(node.Attributes[Attr].Value);
        }

        protected string Attr_String(XmlNode node, string Attr)
        {
            // Missing gives the empty string, never null, so callers can concatenate without
            // checks.
            if (node.Attributes[Attr] == null) return "";
            return node.Attributes[Attr].Value;
        }

        protected Object Attr_Object(XmlNode node, string Attr)
        {
            // Same as Attr_String but typed as object; the fallback is the empty string, not null.
            if (node.Attributes[Attr] == null) return "";
            return node.Attributes[Attr].Value;
        }

        /// <summary>
        /// The unit writes numbers with a decimal point, whatever the current culture.
        /// </summary>
        protected float Attr_Single(XmlNode node, string Attr)
        {
            if (node.Attributes[Attr] == null) return 0;
            // A missing attribute gives 0; "21.5" reads as 21.5 in any culture, while an empty
            // value reaches Convert.ToSingle and throws a FormatException.
            return Convert.ToSingle(node.Attributes[Attr].Value, Globalization.CultureInfo.InvariantCulture);
        }

        protected bool Attr_Bool(XmlNode node, string Attr)
        {
            if (node.Attributes[Attr] == null) return false;
            // Only the exact text "1" is true; "true", "0", an empty value or a missing attribute
            // give false.
            return node.Attributes[Attr].Value == "1";
        }

        protected Direction Attr_Direction(XmlNode node, string Attr)
        {
            // Missing gives Unknown, as does any text other than sender or receiver.
            if (node.Attributes[Attr] == null) return Direction.Unknown;
            return GetDirection_By_String(node.Attributes[Attr].Value);
        }

        protected DataPoint_Type Attr_DataPointType(XmlNode node, string Attr)
        {
            // Missing gives Unknown; present text goes through GetDataPointType_By_String.
            if (node.Attributes[Attr] == null) return DataPoint_Type.Unknown;
            return GetDataPointType_By_String(node.Attributes[Attr].Value);
        }

        protected TransmissionMode Attr_TransmissionMode(XmlNode node, string Attr)
        {
            // Missing gives Unknown, and a present but unrecognised mode also gives Unknown.
            if (node.Attributes[Attr] == null) return TransmissionMode.Unknown;
            return GetTransmissionMode_By_String(node.Attributes[Attr].Value);
        }

        protected Direction GetDirection_By_String(string dir)
        {
            // Case is ignored: "SENDER" and "Sender" both give Sender.
            switch (dir.ToLower())
            {
                case "sender":
                    return Direction.Sender;
                case "receiver":
                    return Direction.Receiver;
            }
            return Direction.Unknown;
        }

        protected string GetDirection_To_String(Direction dir)
        {
            // Writes the upper-case form; Unknown and any other value give "UNKNOWN".
            switch (dir)
            {
                case Direction.Receiver:
                    return "RECEIVER";
                case Direction.Sender:
                    return "SENDER";
            }
            return "UNKNOWN";
        }



        protected DataPoint_Type GetDataPointType_By_String(string type)
        {
            // Matching ignores case, and unlisted types map to Unknown.
            switch (type.ToLower())
            {
                case "config_pending":
                    return DataPoint_Type.Config_Pending;
                case "device_in_bootloader":
                    return DataPoint_Type.Device_in_Bootloader;
                case "dutycycle":
                    return DataPoint_Type.DutyCycle;
                case "error":
                    return DataPoint_Type.Error;
                case "install_mode":
                    return DataPoint_Type.Install_Mode;
                case "level":
                    return DataPoint_Type.Level;
                case "lowbat":
                    return DataPoint_Type.Low_Batt;
                case "press_long":
                    return DataPoint_Type.Press_Long;
                case "press_short":
                    return DataPoint_Type.Press_Short;
                case "rssi_device":
                    return DataPoint_Type.RSSI_Device;
                case "rssi_peer":
                    return DataPoint_Type.RSSI_Peer;
                case "state":
                    return DataPoint_Type.State;
                case "sticky_unreach":
                    return DataPoint_Type.Sticky_Unreach;
                case "submit":
                    return DataPoint_Type.Submit;
                case "unreach":
                    return DataPoint_Type.Unreach;
                case "update_pending":
                    return DataPoint_Type.Update_Pending;

                case "control_mode":
                    return DataPoint_Type.Control_Mode;
                case "fault_reporting":
                    return DataPoint_Type.Fault_Reporting;
                case "battery_state":
                    return DataPoint_Type.Battery_State;

                case "valve_state":
                    return DataPoint_Type.Valve_State;
                case "boost_state":
                    return DataPoint_Type.Boost_State;

                case "actual_temperature":
                    return DataPoint_Type.Actual_Temperature;
                case "set_temperature":
                    return DataPoint_Type.Set_Temperature;
                case "auto_mode":
                    return DataPoint_Type.Auto_Mode;
                case "manu_mode":
                    // The text read is manu_mode, while the enum member is Manuel_Mode.
                    return DataPoint_Type.Manuel_Mode;
                case "boost_mode":
                    return DataPoint_Type.Boost_Mode;
                case "comfort_mode":
                    return DataPoint_Type.Comfort_Mode;
                case "lowering_mode":
                    return DataPoint_Type.Lowering_Mode;

                case "party_mode_submit":
                    return DataPoint_Type.Party_Mode_Submit;
                case "party_temperature":
                    return DataPoint_Type.Party_Temperature;
                case "party_start_time":
                    return DataPoint_Type.Party_Start_Time;
                case "party_start_day":
                    return DataPoint_Type.Party_Start_Day;
                case "party_start_month":
                    return DataPoint_Type.Party_Start_Month;
                case "party_start_year":
                    return DataPoint_Type.Party_Start_Year;
                case "party_stop_time":
                    return DataPoint_Type.Party_Stop_Time;
                case "party_stop_day":
                    return DataPoint_Type.Party_Stop_Day;
                case "party_stop_month":
                    return DataPoint_Type.Party_Stop_Month;
                case "party_stop_year":
                    return DataPoint_Type.Party_Stop_Year;

            }
            return DataPoint_Type.Unknown;
        }

        protected string GetDataPointType_To_String(DataPoint_Type type)
        {
            // Inverse of GetDataPointType_By_String: each name the reader accepts comes back in
            // upper case, e.g. "lowbat" reads as Low_Batt and writes as "LOWBAT"; Unknown gives an
            // empty string.
            switch (type)
            {
                case DataPoint_Type.Config_Pending:
                    return "CONFIG_PENDING";
                case DataPoint_Type.Device_in_Bootloader:
                    return "DEVICE_IN_BOOTLOADER";
                case DataPoint_Type.DutyCycle:
                    return "DUTYCYCLE";
                case DataPoint_Type.Error:
                    return "ERROR";
                case DataPoint_Type.Install_Mode:
                    return "INSTALL_MODE";
                case DataPoint_Type.Level:
                    return "LEVEL";
                case DataPoint_Type.Low_Batt:
                    return "LOWBAT";
                case DataPoint_Type.Press_Long:
                    return "PRESS_LONG";
                case DataPoint_Type.Press_Short:
                    return "PRESS_SHORT";
                case DataPoint_Type.RSSI_Device:
                    return "RSSI_DEVICE";
                case DataPoint_Type.RSSI_Peer:
                    return "RSSI_PEER";
                case DataPoint_Type.State:
                    return "STATE";
                case DataPoint_Type.Sticky_Unreach:
                    return "STICKY_UNREACH";
                case DataPoint_Type.Submit:
                    return "SUBMIT";
                case DataPoint_Type.Unreach:
                    return "UNREACH";
                case DataPoint_Type.Update_Pending:
                    return "UPDATE_PENDING";


                case DataPoint_Type.Control_Mode:
                    return "CONTROL_MODE";
                case DataPoint_Type.Fault_Reporting:
                    return "FAULT_REPORTING";
                case DataPoint_Type.Battery_State:
                    return "BATTERY_STATE";

                case DataPoint_Type.Valve_State:
                    return "VALVE_STATE";
                case DataPoint_Type.Boost_State:
                    return "BOOST_STATE";

                case DataPoint_Type.Actual_Temperature:
                    return "ACTUAL_TEMPERATURE";
                case DataPoint_Type.Set_Temperature:
                    return "SET_TEMPERATURE";
                case DataPoint_Type.Auto_Mode:
                    return "AUTO_MODE";
                case DataPoint_Type.Manuel_Mode:
                    return "MANU_MODE";
                case DataPoint_Type.Boost_Mode:
                    return "BOOST_MODE";
                case DataPoint_Type.Comfort_Mode:
                    return "COMFORT_MODE";
                case DataPoint_Type.Lowering_Mode:
                    return "LOWERING_MODE";

                case DataPoint_Type.Party_Mode_Submit:
                    return "PARTY_MODE_SUBMIT";
                case DataPoint_Type.Party_Temperature:
                    return "PARTY_TEMPERATURE";
                case DataPoint_Type.Party_Start_Time:
                    return "PARTY_START_TIME";
                case DataPoint_Type.Party_Start_Day:
                    return "PARTY_START_DAY";
                case DataPoint_Type.Party_Start_Month:
                    return "PARTY_START_MONTH";
                case DataPoint_Type.Party_Start_Year:
                    return "PARTY_START_YEAR";
                case DataPoint_Type.Party_Stop_Time:
                    return "PARTY_STOP_TIME";
                case DataPoint_Type.Party_Stop_Day:
                    return "PARTY_STOP_DAY";
                case DataPoint_Type.Party_Stop_Month:
                    return "PARTY_STOP_MONTH";
                case DataPoint_Type.Party_Stop_Year:
                    return "PARTY_STOP_YEAR";
                default:
                    return "";
            }
        }



        protected TransmissionMode GetTransmissionMode_By_String(string mode)
        {
            // Only default and aes, in any case, are recognised.
            switch (mode.ToLower())
            {
                case "default":
                    return TransmissionMode.Default;
                case "aes":
                    return TransmissionMode.AES;
            }
            return TransmissionMode.Unknown;
        }

        protected string GetTransmissionMode_To_String(TransmissionMode mode)
        {
            switch (mode)
            {
                case TransmissionMode.Default:
                    return "DEFAULT";
                case TransmissionMode.AES:
                    return "AES";
            }
            // Unknown and any other mode are written as "DEFAULT", so the text form does not tell
            // Unknown from Default.
            return "DEFAULT";
        }
    }
}
