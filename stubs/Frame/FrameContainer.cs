// Stand-in for the FDT frame application: the container it gives a DTM, which prints what the
// DTM tells the frame.
using System;
using Jigfdt.Fdt100;

namespace Frame
{
    /// <summary>
    /// Answers the calls a DTM makes on its frame: every method here writes the call and its
    /// arguments to the console and reports success, and the dialog takes its answer from its
    /// arguments instead of from a user.
    /// </summary>
    class FrameContainer : IFdtContainer, IDtmEvents, IFdtDialog, IFdtAuditTrail, IFdtActiveX
    {
        public bool SaveRequest(string systemTag)
        {
            Console.WriteLine("frame: save request from {0}", systemTag);
            return true;
        }

        public bool OnApplicationClosed(string invokeId)
        {
            Console.WriteLine("frame: application {0} closed", invokeId);
            return true;
        }

        public bool OnDownloadFinished(string invokeId, bool success)
        {
            Console.WriteLine("frame: download {0} finished, success={1}", invokeId, success);
            return true;
        }

        public bool OnUploadFinished(string invokeId, bool success)
        {
            Console.WriteLine("frame: upload {0} finished, success={1}", invokeId, success);
            return true;
        }

        public bool OnErrorMessage(string systemTag, string message)
        {
            Console.WriteLine("frame: error from {0}: {1}", systemTag, message);
            return true;
        }

        /// <summary>The frame's user answers with the default button.</summary>
        public string UserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            Console.WriteLine("frame: dialog {0} '{1}': {2} [{3}] -> {4}", msgType, title, msgContent, msgButtons, msgDefaultButton);
            return msgDefaultButton;
        }

        public bool StartAuditTrailSequence(string systemTag)
        {
            Console.WriteLine("frame: audit trail of {0} starts", systemTag);
            return true;
        }

        public bool EndAuditTrailSequence(string systemTag)
        {
            Console.WriteLine("frame: audit trail of {0} ends", systemTag);
            return true;
        }

        public bool AuditTrailEvent(string systemTag, string logEntry)
        {
            Console.WriteLine("frame: audit trail of {0}: {1}", systemTag, logEntry);
            return true;
        }

        public bool CloseActiveXControlRequest(string invokeId)
        {
            Console.WriteLine("frame: close request from control {0}", invokeId);
            return true;
        }
    }
}
