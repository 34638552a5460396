/*
 * Defines the command for discrete events; its constructor only keeps the configuration in
 * _Config. It declares no other members, so all reading behaviour comes from FFCommand.
 */
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;


namespace SOLRELIO.DTM5700FFBL
{
    public class ProcessDiscreteEventsReadCommand : FFCommand
    {
        
        public FFConfiguration _Config;

        #region CommandBase Implementations.
 
        public ProcessDiscreteEventsReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger) : base(dataSource, tag, config, logger)        { 
            _Config = config;
        }

        #endregion CommandBase Implementations.
    
    }
}
