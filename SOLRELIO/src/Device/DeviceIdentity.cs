namespace SOLRELIO.Device
{
    /// <summary>
    /// The identity codes a device reports.
    /// </summary>
    public class DeviceIdentity
    {
        public int VendorCode { get; set; }
        public int DeviceTypeCode { get; set; }
        public int SoftwareRevision { get; set; }
        public int BoardType { get; set; }
    }
}
