/*
 * Holds eight boolean device status flags, set either all at once from arguments or from the
 * "datapoint" children of an XML node, and read back through read-only properties. Log appends a
 * line of text to a file.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace System.Net.HomeMatic
{
   /// <summary>
   /// Because this is a struct, calling Data on a copy, such as a value returned from a property,
   /// changes only that copy.
   /// </summary>
   public struct DeviceInfo
   {
      bool _unreach;
      bool _stickyUnreach;
      bool _configPending;
      bool _lowBattery;
      bool _rssiDevice;
      bool _rssiPeer;
      bool _bootLoader;
      bool _updatePending;

      public void Data(bool Unreach,
                      bool StickyUnreach,
                      bool ConfigPending,
                      bool LowBattery,
                      bool RssiDevice,
                      bool RssiPeer,
                      bool BootLoader,
                      bool UpdatePending)
      {
         _unreach = Unreach;
         _stickyUnreach = StickyUnreach;
         _configPending = ConfigPending;
         _lowBattery = LowBattery;
         _rssiDevice = RssiDevice;
         _rssiPeer = RssiPeer;
         _bootLoader = BootLoader;
         _updatePending = UpdatePending;
      }

      /// <summary>
      /// Opens the file in the working directory for appending, creating it if absent, and writes
      /// the text plus a newline in the platform default encoding.
      /// </summary>
      void Log(string text)
      {
         FileStream file = new FileStream("HMDeviceInfo.log", FileMode.Append, FileAccess.Write);
         System.Text.Encoding encoding = System.Text.Encoding.Default;
         Byte[] bytes = encoding.GetBytes(text + "\n");
         file.Write(bytes, 0, bytes.Length);
         file.Close();
      }

      /// <summary>
      /// Only children named "datapoint" are read, and each matching type overwrites its flag, so
      /// flags not mentioned keep their earlier values.
      /// </summary>
      public void Data(XmlNode node)
      {
         if (node.HasChildNodes)
         {
            foreach (XmlNode n in node.ChildNodes)
            {
               if (n.Name == "datapoint")
               {
                  // The comparison is exact and case-sensitive, so "True" or "1" gives false.
                  bool bValue = n.Attributes["value"].Value == "true";
                  // The type is upper-cased first, so "lowbat" and "LOWBAT" both set the low
                  // battery flag.
                  switch (n.Attributes["type"].Value.ToUpper())
                  {
                     case "UNREACH":
                        _unreach = bValue;
                        break;
                     case "STICKY_UNREACH":
                        _stickyUnreach = bValue;
                        break;
                     case "CONFIG_PENDING":
                        _configPending = bValue;
                        break;
                     case "LOWBAT":
                        _lowBattery = bValue;
                        break;
                     case "RSSI_DEVICE":
                        _rssiDevice = bValue;
                        break;
                     case "RSSI_PEER":
                        _rssiPeer = bValue;
                        break;
                     case "DEVICE_IN_BOOTLOADER":
                        _bootLoader = bValue;
                        break;
                     case "UPDATE_PENDING":
                        _updatePending = bValue;
                        break;
                     // Unrecognised types are reported to debug output and otherwise ignored.
                     default:
                        Debug.WriteLine("DeviceInfo::Data() - Unknown DeviceInfo '" + n.Attributes["type"].Value + "'");
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// A default-constructed instance reports false for every flag until Data is called.
      /// </summary>
      public Boolean Unreach { get { return _unreach; } }
      public Boolean StickyUnreach { get { return _stickyUnreach; } }
      public Boolean ConfigPending { get { return _configPending; } }
      public Boolean LowBattery { get { return _lowBattery; } }
      public Boolean RSSI_Device { get { return _rssiDevice; } }
      public Boolean RSSI_Peer { get { return _rssiPeer; } }
      public Boolean BootLoader { get { return _bootLoader; } }
      public Boolean UpdatePending { get { return _updatePending; } }
   }
}
