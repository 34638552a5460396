using Jigfdt.Fdt100;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A device DTM business object: the FDT IDtm plus the connection to its device.
    /// </summary>
    public interface IDeviceDtm : IDtm
    {
        /// <summary>Opens the connection to the device and validates it; false for a device this DTM does not support.</summary>
        bool Connect();

        void Disconnect();

        /// <summary>Hands the DTM the communication channel to its device.</summary>
        void SetCommunication(IFdtCommunication communication);
    }

    /// <summary>
    /// A DTM user interface control registered with its business object.
    /// </summary>
    public interface IDeviceDTMActiveXControl
    {
        void NotifyDTMBOEvent(string eventName, string eventParameter);
    }
}
