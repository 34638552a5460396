/*
 * Declares enums whose members stand for the values of two device parameters: auto-scroll on or
 * off, and the concentration measurement mode.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>LDO_AUTO_SCROLL's values.</summary>
    public enum AutoScrollEnableDisableEnum
    {
        Disable = 0,
        Enable = 1
    }

    namespace FF
    {
        /// <summary>CM_MODE's values: how the concentration is measured.</summary>
        public enum ConcentrationMeasurementMode
        {
            /// <summary>
            /// These members have no explicit values, so they count up from 0: Auto is 0 and
            /// BrixBasedWOD is 7.
            /// </summary>
            Auto,
            DensityBasda,
            MassBasedG,
            MassBasedGDensityFixed,
            VolumeBasedL,
            VolumeBasedDensityFixed,
            UserDefined,
            BrixBasedWOD
        }
    }
}
