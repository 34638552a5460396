using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Adds nothing beyond FFCommand, and unlike the read commands it keeps no _Config field of its
    /// own.
    /// </summary>
    internal class CMMatrixWriteCommand : FFCommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CMMatrixWriteCommand"/> class.
        /// </summary>
        /// <param name="dataSource">A reference to the data source used to communicate with the device.</param>
        /// <param name="tag">A reference to the configuration control's command definition.</param>
        /// <param name="config">A reference to the configuration control's configuration.</param>
        /// <param name="logger">A reference to the logger to use for logging exceptions.</param>
        public CMMatrixWriteCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
        }

        #endregion
    }
}
