namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Page names of the methods, passed as they are to the wizard (the method widget maps each
    /// onto its page class).
    /// </summary>
    public static partial class NavigationPage
    {
        public const string BadStatusAbortPage = "BadStatusAbortPage";
        public const string DayLightPage = "DayLightPage";
        public const string InValidTimePage = "InValidTimePage";
        public const string MethodCancelPage = "MethodCancelPage";
        public const string MethodCompletePage = "MethodCompletePage";
        public const string NotAbleToSetAutoPage = "NotAbleToSetAutoPage";
        public const string NotAbleToSetOOSPage = "NotAbleToSetOOSPage";
        public const string OffsetPage = "OffsetPage";
        public const string OffsetValidationPage = "OffsetValidationPage";
        public const string RealTimeCancelReturnToAutoMode = "RealTimeCancelReturnToAutoMode";
        public const string RealTimeClockPage = "RealTimeClockPage";
        public const string RealTimeReturnToAutoMode = "RealTimeReturnToAutoMode";
        public const string TimeZonePage = "TimeZonePage";
    }

    /// <summary>FF items the methods read and write by name, passed as they are.</summary>
    public static partial class DeviceVariables
    {
        public const string PM_EN = "PM_EN";
    }

    /// <summary>Page names of the methods, by their member names (ToString()).</summary>
    public enum DTM5700FFBLPages
    {
        BadStatusAbortPage
    }

    /// <summary>Feature names the methods ask the device (ToString()).</summary>
    public enum FeaturesEnum
    {
        IsWriteLockEnabled,
        IsPhysicalWriteLockEnabled,
        IsDeviceTBAUTO,
        IsDeviceTBOOS
    }

    /// <summary>FF items the methods write (ToString()).</summary>
    public enum DeviceHotItems
    {
        RTC_TIME_ZONE,
        RTC_TIME_ZONE_OFFSET,
        RTC_DATE_TIME
    }

    /// <summary>Keys of the method's context (Get/SetObject, ToString()).</summary>
    public enum ContextFlags
    {
        blockmodeVal
    }

    /// <summary>
    /// What a method that changes settings of a block records under "DeviceMode" about the block's
    /// mode when it started, stored as int.
    /// </summary>
    public enum DeviceMode
    {
        /// <summary>The block was in Auto: the method takes it out of service and returns it to Auto (the Auto mode value, 0x08).</summary>
        Service = 0x08,
        /// <summary>The block was not in Auto: the method leaves its mode as it is (the OOS mode value, 0x80).</summary>
        Auto = 0x80
    }

    /// <summary>The values of the resource block's RESTART parameter.</summary>
    public enum RestartFlag
    {
        Nothing = 0,
        Run = 1,
        Resource = 2,
        Defaults = 3,
        Processor = 4,
        FactoryDefaults = 5
    }

    /// <summary>How the outputs behave while meter verification runs ("OutputBehaviour", stored as int).</summary>
    public enum OutputBehaviourMethod
    {
        ContinueMeasuring = 0,
        OutputHeldAtLastValue = 1,
        OutputHeldAtFault = 2
    }

    /// <summary>A block mode recorded under "modeVal" (the FF mode value).</summary>
    public enum ModeValue
    {
        Out_of_Service_Mode = 0x80
    }
}
