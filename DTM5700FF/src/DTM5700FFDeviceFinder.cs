/*
 * Reads three identity items from a server device in Observer mode and turns them into a
 * DeviceIdentity. Find returns null when no device was given or the read reports an error.
 * Otherwise it returns an identity in which each field stays at its default when its item is
 * absent, null or not an integer, and each such case is logged. Each item is looked up by name in
 * the result collection and parsed on its own.
 */
using SOLRELIO.Common;
using System;
using System.Linq;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FF
{
    public class DTM5700FFDeviceFinder
    {
        protected ILogger _Log;

        #region Private Memebers
        private IServerDevice _Device;
        #endregion

        public DTM5700FFDeviceFinder(IServerDevice device, ILogger logger)
        {
            _Log = logger;
            _Device = device;
        }

        public DeviceIdentity Find()
        {
            DeviceIdentity identity = null;

            if (_Device == null)
            {
                return identity;
            }

            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection collection = null;

            // The lookups below search the results by these same strings, so a name changed here
            // must also be changed there.
            string[] ITEM_CONST = { "TRANSMIITER_DEVICE_TYPE",
                                    "TRANSMITTER_SW_REV",
                                    "MANUFAC_ID"
                                  };
            ItemCollection items = new ItemCollection();
            items.AddItems(ITEM_CONST);

            OperationContext opList = new OperationContext();
            opList.OperationMode = OperationMode.Observer;
            StatusCode status = _Device.Read(opList, items, out resultCollection, out collection);
            // An error status returns null rather than a partial identity.
            if (StatusCode.IsError(status))
            {
                _Log.Error("DTM5700FFDeviceFinder :: Find : Status Code is Bad, Device Validation failed.", LogType.FileOnly);
                return identity;
            }

            // Defaults are -1 for device type, board type and vendor code and 1 for software
            // revision; for example, a vendor value of "abc" leaves VendorCode at -1.
            identity = new DeviceIdentity();
            identity.DeviceTypeCode = -1;
            identity.SoftwareRevision = 1;
            identity.BoardType = -1;
            identity.VendorCode = -1;

            // A null collection with a non-error status still returns the default identity, not
            // null.
            if (resultCollection == null)
            {
                return identity;
            }
            //Device not yet initialized during configuration.So get the Manufacturer ID from EEPROM
            ItemValueResult itemValueResult1 = resultCollection.Where(I => I.Name == "MANUFAC_ID").FirstOrDefault();
            if (itemValueResult1 != null && itemValueResult1.Value != null)
            {
                int inputValue = -1;
                // The value is converted through ToString, so any value whose text is a plain
                // integer, such as "42", parses.
                if (int.TryParse(itemValueResult1.Value.ToString(), out inputValue))
                {
                    identity.VendorCode = inputValue;
                }
                else
                {
                    _Log.Error(string.Format("DTM5700FFDeviceFinder :: Find : Failed to convert Vendor Code value {0} " , itemValueResult1.Value.ToString()), LogType.FileOnly);
                }
            }
            else
            {
                _Log.Error("DTM5700FFDeviceFinder :: Find : Failed to read Vendor Code", LogType.FileOnly);
            }

            //Device not yet initialized during configuration.So get the Device type from EEPROM
            ItemValueResult itemValueResult2 = resultCollection.Where(I => I.Name == "TRANSMIITER_DEVICE_TYPE").FirstOrDefault();
            if (itemValueResult2 != null && itemValueResult2.Value != null)
            {
                int inputValue = -1;
                if (int.TryParse(itemValueResult2.Value.ToString(), out inputValue))
                {
                    identity.DeviceTypeCode = inputValue;
                }
                else
                {
                    _Log.Error(string.Format("DTM5700FFDeviceFinder :: Find : Failed to convert Device Type Code value {0} ", itemValueResult2.Value.ToString()), LogType.FileOnly);
                }
            }
            else
            {
                _Log.Error("DTM5700FFDeviceFinder :: Find : Failed to read Device Type Code", LogType.FileOnly);
            }


            //Device not yet initialized during configuration.So get the Software Revision from EEPROM
            ItemValueResult itemValueResult3 = resultCollection.Where(I => I.Name == "TRANSMITTER_SW_REV").FirstOrDefault();
            if (itemValueResult3 != null && itemValueResult3.Value != null)
            {
                int inputValue = -1;
                if (int.TryParse(itemValueResult3.Value.ToString(), out inputValue))
                {
                    identity.SoftwareRevision = inputValue;
                }
                else
                {
                    _Log.Error(string.Format("DTM5700FFDeviceFinder :: Find : Failed to convert Software Revision value {0} ", itemValueResult3.Value.ToString()), LogType.FileOnly);
                }
            }
            else
            {
                _Log.Error("DTM5700FFDeviceFinder :: Find : Failed to read Software Revision", LogType.FileOnly);
            }
            return identity;
        }
    }
}
