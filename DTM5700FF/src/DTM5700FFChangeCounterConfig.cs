/*
 * Supplies a fixed list of eight parameter names to the ConfigChangeManager base, which is built
 * with the device and monitor interval; the logger argument is neither passed on nor stored.
 */
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FF
{
    public class DTM5700FFChangeCounterConfig : ConfigChangeManager
    {

        public DTM5700FFChangeCounterConfig(IClientDevice device, int monitorInterval, ILogger logger)
            : base(device, monitorInterval)
        {
        }

        public override List<string> GetConfigParameters()
        {
            return new List<string>
            {
                "RB_ST_REV","MesurementTB_ST_REV","DeviceTB_ST_REV","TotalizerInventoryTB_ST_REV",
                "MVTB_ST_REV","APITB_ST_REV","CMTB_ST_REV","APMTB_ST_REV"
            };
        }
    }
}
