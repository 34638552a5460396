namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>Page names of the temperature calibration method.</summary>
    public enum TemperatureCalibrationPageName
    {
        WriteLockEnabledFlowPage,
        EnableOOSPage,
        CancelPage,
        NotAbleToSetOOSPage,
        TemperatureOffsetPage,
        OffsetBadStatusPage,
        TemperatureSlopePage
    }
}
