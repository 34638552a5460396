/*
 * Defines a Foundation Fieldbus command that keeps its configuration and maps curve point names to
 * a zero-based index. The index depends only on the concentration number at the end of the name,
 * so temperatures 1 to 6 share one index for each concentration. Reading and writing are not
 * overridden and come unchanged from the FFCommand base class.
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
    public class CMMultiIndexWriteCommand : FFCommand
    {
        /// <summary>
        /// Holds the same configuration that is passed to the base constructor, so the subclass can
        /// reach it directly.
        /// </summary>
        public FFConfiguration _Config;

        public CMMultiIndexWriteCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            this._Config = config;
        }

        /// <summary>
        /// Returns the concentration index for an exact, case-sensitive name. For example,
        /// CurveTemperature4Concentration3 gives 2. Any other string gives -1, including null,
        /// concentration 6 or temperature 7.
        /// </summary>
        public int GetIndexValue(string name)
        {
            var index = -1;
            switch (name)
            {
                // Each group lists the six temperature rows of one concentration column, and only
                // the column number picks the index.
                case "CurveTemperature1Concentration1":
                case "CurveTemperature2Concentration1":
                case "CurveTemperature3Concentration1":
                case "CurveTemperature4Concentration1":
                case "CurveTemperature5Concentration1":
                case "CurveTemperature6Concentration1":
                    index = 0;
                    break;

                case "CurveTemperature1Concentration2":
                case "CurveTemperature2Concentration2":
                case "CurveTemperature3Concentration2":
                case "CurveTemperature4Concentration2":
                case "CurveTemperature5Concentration2":
                case "CurveTemperature6Concentration2":
                    index = 1;
                    break;

                case "CurveTemperature1Concentration3":
                case "CurveTemperature2Concentration3":
                case "CurveTemperature3Concentration3":
                case "CurveTemperature4Concentration3":
                case "CurveTemperature5Concentration3":
                case "CurveTemperature6Concentration3":
                    index = 2;
                    break;

                case "CurveTemperature1Concentration4":
                case "CurveTemperature2Concentration4":
                case "CurveTemperature3Concentration4":
                case "CurveTemperature4Concentration4":
                case "CurveTemperature5Concentration4":
                case "CurveTemperature6Concentration4":
                    index = 3;
                    break;

                case "CurveTemperature1Concentration5":
                case "CurveTemperature2Concentration5":
                case "CurveTemperature3Concentration5":
                case "CurveTemperature4Concentration5":
                case "CurveTemperature5Concentration5":
                case "CurveTemperature6Concentration5":
                    index = 4;
                    break;
            }
            return index;
        }
    }
}
