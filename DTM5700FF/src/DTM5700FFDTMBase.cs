/*
 * Makes a download request run through a DTM5700FFDownloadManager. StartDownload builds the
 * manager and gives it this DTM, the caller's invoke ID and the system tag, then calls its Start
 * on the calling thread with the caller's cancellation token. Dtm, InvokeID and SystemTag are all
 * assigned before Start, which uses them to read from the DTM and to report completion.
 */
using System.Threading;
using SOLRELIO.DTM;
using SOLRELIO.FFDTM;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FF
{
    public class DTM5700FFDTMBase : FFDeviceDTMBase
    {
        public DTM5700FFDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID)
            : base(logger, package, dtmDevTypeID, activeXProgID)
        {
        }

        protected override void StartDownload(string invokeId, CancellationToken cancelToken) 
        {
            // Writes all the settings in chronological order to the Offline device
            SOLRELIO.DTM5700FF.DTM5700FFDownloadManager dldMngr = new SOLRELIO.DTM5700FF.DTM5700FFDownloadManager(_Log);
            dldMngr.Dtm = this;
            dldMngr.InvokeID = invokeId;
            dldMngr.SystemTag = _SystemTag;
            if (dldMngr != null)
            {
                dldMngr.Start(cancelToken);
            }
        }


    }
}
