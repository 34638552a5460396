/*
 * Declares shared types: a callback delegate carrying a boolean outcome, an enum naming block mode
 * parameters through Description attribute strings, and an enum of feature keys given as separate
 * bit values.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Carries only a boolean, so a caller learns success or failure but no details.
    /// </summary>
    public delegate void ResultCallback(bool result);

    /// <summary>
    /// Members take implicit values 0 to 15 in declaration order, so reordering them changes their
    /// numbers; Description strings differ in casing and wording and must be matched exactly.
    /// </summary>
    public enum DeviceBlockConfigParam
    {
        [System.ComponentModel.Description("Device_tb_mode_blk_target")]
        DeviceTBTargetParam, 
        [System.ComponentModel.Description("device_tb_block_actual")]
        DeviceTBActualParam,
        [System.ComponentModel.Description("measurementTB_mode_blk_target")]
        MeasurementTBTargetParam, 
        [System.ComponentModel.Description("measurement_tb_mode_blk_actual")]
        MeasurementTBActualParam,
        [System.ComponentModel.Description("tot_inv_TB_blk_actual")]
        TotalizerInventoryTBActualParam,
        [System.ComponentModel.Description("TOT_INV_CON_mode_blk_target")]
        TotalizerInventoryTBTargetParam,
        [System.ComponentModel.Description("MV_TB_blk_target")]
        MVTBTargetParam,
        [System.ComponentModel.Description("MV_TB_blk_actual")]
        MVTBActualParam,
        [System.ComponentModel.Description("PM_transducer_blk_target")]
        PMTBTargetParam,
        [System.ComponentModel.Description("PM_transducer_blk_actual")]
        PMTBActualParam,
        [System.ComponentModel.Description("CM_transducer_blk_target")]
        CMTBTargetParam,
        [System.ComponentModel.Description("CM_transducer_blk_actual")]
        CMTBActualParam,
        [System.ComponentModel.Description("APM_transducer_blk_target")]
        APMTBTargetParam,
        [System.ComponentModel.Description("APM_transducer_block_actual")]
        APMTBActualParam,
        [System.ComponentModel.Description("rb_mode_blk_target")]
        ResourceBlockTargetParam,
        [System.ComponentModel.Description("rb_mode_blk_actual")]
        ResourceBlockActualParam,
    }

    /// <summary>
    /// Each nonzero value is a distinct power of two, so keys can be combined, e.g. 8 | 16 gives
    /// 24, and tested with bitwise AND.
    /// </summary>
    public enum FeatureKey
    {
        FK_NONE = 0,
        FK_ENHANCED_DENSITY = 8,
        FK_API = 16,
        FK_APMGAS = 2048,
        FK_METER_VERIFY = 4096,
        FK_APMPVRLIQUID = 8192,
        FK_HISTORIAN_DOWNLOAD = 16384,
        FK_APMSINGLELIQUID = 32768
    }
}
