// Stand-in for the FDT 1.x frame interfaces (Jigfdt.Fdt100) that the frame application supplies
// as a COM interop assembly. Only the members this DTM and the frame stand-in call are declared.
namespace Jigfdt.Fdt100
{
    /// <summary>The DTM business object as the frame sees it.</summary>
    public interface IDtm
    {
        /// <summary>Hands the DTM its system tag and the frame container; the DTM starts.</summary>
        bool SetEnvironment(string systemTag, IFdtContainer container);

        /// <summary>Writes the DTM's data set to the device; the end is told through IDtmEvents.</summary>
        bool DownloadRequest(string invokeId);

        /// <summary>The documentation of the DTM's data, which the frame prints.</summary>
        string GetDocumentation(string functionCall);
    }

    /// <summary>The DTM's user interface control as the frame sees it.</summary>
    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);
        bool PrepareToRelease();
    }

    /// <summary>The frame's container of the DTM.</summary>
    public interface IFdtContainer
    {
        bool SaveRequest(string systemTag);
    }

    /// <summary>Events the DTM raises in the frame.</summary>
    public interface IDtmEvents
    {
        bool OnApplicationClosed(string invokeId);
        bool OnDownloadFinished(string invokeId, bool success);
        bool OnUploadFinished(string invokeId, bool success);
        bool OnErrorMessage(string systemTag, string message);
    }

    /// <summary>The frame's host of DTM user interface controls.</summary>
    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
    }
}

namespace Jigfdt.Fdt100
{
    /// <summary>The frame's dialogs with the user; the answer is the name of the button pressed.</summary>
    public interface IFdtDialog
    {
        string UserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);
    }

    /// <summary>The frame's audit trail.</summary>
    public interface IFdtAuditTrail
    {
        bool StartAuditTrailSequence(string systemTag);
        bool EndAuditTrailSequence(string systemTag);
        bool AuditTrailEvent(string systemTag, string logEntry);
    }
}

namespace Jigfdt.Fdt100
{
    /// <summary>The user level the frame opens a DTM user interface with.</summary>
    public enum FDTUserLevel
    {
        Observer
    }
}
