using System.ComponentModel;

namespace SOLRELIO.DTM
{
    public enum DeviceValidity
    {
        Valid,
        Invalid
    }

    /// <summary>The DTM's state as GetDTMData("DtmState") gives it, an integer.</summary>
    public enum DTMState
    {
        UNKNOWN,
        ONLINE
    }

    public enum CommunicationStatus
    {
        Offline,
        Online
    }

    /// <summary>
    /// Fieldbus protocols; the description is the protocol's FDT category id.
    /// </summary>
    public enum Protocols
    {
        [Description("{036D1497-387B-11D4-86E1-00E0987270B9}")]
        SIGMA
    }

    /// <summary>
    /// Whether the connected device is one this DTM supports, and the resource id of the message
    /// to show (empty when there is none).
    /// </summary>
    public class DeviceValidationResult
    {
        public DeviceValidationResult(DeviceValidity validity, string resourceId)
        {
            Validity = validity;
            ResourceId = resourceId;
        }

        public DeviceValidity Validity { get; private set; }
        public string ResourceId { get; private set; }
    }

    public delegate DeviceValidationResult DeviceValidateDelegate();
}
