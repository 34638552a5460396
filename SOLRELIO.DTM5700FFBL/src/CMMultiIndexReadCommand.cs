/*
 * Maps concentration-curve item names to a zero-based concentration index and keeps the
 * configuration it was built with. Names follow the pattern CurveTemperatureXConcentrationY, with
 * X from 1 to 6 and Y from 1 to 5. Only Y decides the result, so the six names that share a
 * concentration number all give the same index.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class CMMultiIndexReadCommand : FFCommand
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
        /// Initializes a new instance of the <see cref="CMMultiIndexReadCommand"/> class.
        /// </summary>
        /// <param name="dataSource">A reference to the data source used to communicate with the device.</param>
        /// <param name="tag">A reference to the configuration control's command definition.</param>
        /// <param name="config">A reference to the configuration control's configuration.</param>
        /// <param name="logger">A reference to the logger to use for logging exceptions.</param>
        public CMMultiIndexReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // Kept in a public field; GetIndexValue does not read it.
            _Config = config;
        }
        #endregion

        #region Custom Properties
        /// <summary>
        /// Returns Y minus one for a name ending in ConcentrationY, in the range 0 to 4, or -1 for
        /// any other name. For example, CurveTemperature3Concentration4 gives 3, and
        /// CurveTemperature6Concentration1 gives 0.
        /// </summary>
        public int GetIndexValue(string name)
        {
            // -1 is the result for every unmatched name, including null, because a null string
            // matches no case and the switch falls through.
            int intValue = -1;

            // Matching is exact and case-sensitive, so a name with different casing or extra
            // spaces returns -1.
            switch (name)
            {

                case "CurveTemperature1Concentration1":
                case "CurveTemperature2Concentration1":
                case "CurveTemperature3Concentration1":
                case "CurveTemperature4Concentration1":
                case "CurveTemperature5Concentration1":
                case "CurveTemperature6Concentration1":
                    {
                        intValue = 0;
                        break;
                    }
                case "CurveTemperature1Concentration2":
                case "CurveTemperature2Concentration2":
                case "CurveTemperature3Concentration2":
                case "CurveTemperature4Concentration2":
                case "CurveTemperature5Concentration2":
                case "CurveTemperature6Concentration2":
                    {
                        intValue = 1;
                        break;
                    }
                case "CurveTemperature1Concentration3":
                case "CurveTemperature2Concentration3":
                case "CurveTemperature3Concentration3":
                case "CurveTemperature4Concentration3":
                case "CurveTemperature5Concentration3":
                case "CurveTemperature6Concentration3":
                    {
                        intValue = 2;
                        break;
                    }
                case "CurveTemperature1Concentration4":
                case "CurveTemperature2Concentration4":
                case "CurveTemperature3Concentration4":
                case "CurveTemperature4Concentration4":
                case "CurveTemperature5Concentration4":
                case "CurveTemperature6Concentration4":
                    {
                        intValue = 3;
                        break;
                    }
                case "CurveTemperature1Concentration5":
                case "CurveTemperature2Concentration5":
                case "CurveTemperature3Concentration5":
                case "CurveTemperature4Concentration5":
                case "CurveTemperature5Concentration5":
                case "CurveTemperature6Concentration5":
                    {
                        // Concentration5 is the last group; no case handles a higher concentration
                        // number, so such a name returns -1.
                        intValue = 4;
                        break;
                    }



            }
            return intValue;
        }


        #endregion
    }
}
