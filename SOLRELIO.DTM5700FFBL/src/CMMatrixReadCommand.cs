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
    /// Adds no read behaviour beyond FFCommand; it only keeps the configuration in _Config as well.
    /// </summary>
    public class CMMatrixReadCommand : FFCommand
    {
        #region Members

        /// <summary>
        /// Gets the _ application configuration.
        /// </summary>
        /// <value>The _ application configuration.</value>
        public FFConfiguration _Config;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CMMatrixReadCommand"/> class.
        /// </summary>
        /// <param name="dataSource">A reference to the data source used to communicate with the device.</param>
        /// <param name="tag">A reference to the configuration control's command definition.</param>
        /// <param name="config">A reference to the configuration control's configuration.</param>
        /// <param name="logger">A reference to the logger to use for logging exceptions.</param>
        public CMMatrixReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // This is the same configuration object that is passed to the base constructor.
            _Config = config;
        }
        #endregion
    }
}
