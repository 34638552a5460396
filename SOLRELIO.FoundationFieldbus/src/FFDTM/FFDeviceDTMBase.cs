using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.FFDTM
{
    /// <summary>
    /// A device DTM for a Foundation Fieldbus device: its online device talks through an
    /// FFDataSource.
    /// </summary>
    public abstract class FFDeviceDTMBase : DeviceDTMBase
    {
        protected FFDeviceDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID)
            : base(logger, package, dtmDevTypeID, activeXProgID)
        {
        }

        protected override DataSource CreateDataSource(IDPIContainer container)
        {
            return new FFDataSource(container, _Log);
        }
    }
}
