/*
 * Adds nothing to the FFCommand base except keeping the configuration in a public field, so every
 * write behaviour is inherited unchanged.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class DecimalPlacesWriteCommand : FFCommand
    {
        public FFConfiguration _Config;

        public DecimalPlacesWriteCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            this._Config = config;
        }
    }
}
