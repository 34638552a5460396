namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Page names of the methods, passed as they are to the wizard (the method widget maps each
    /// onto its page class).
    /// </summary>
    public static class NavigationPage
    {
        public const string BadStatusAbortPage = "BadStatusAbortPage";
        public const string BadStatusFeaturePage = "BadStatusFeaturePage";
        public const string ResetInvent_AllTotalizersFlowPage = "ResetInvent_AllTotalizersFlowPage";
        public const string ResetInvent_EnableFlowPage = "ResetInvent_EnableFlowPage";
        public const string ResetInvent_WriteLockFlowPage = "ResetInvent_WriteLockFlowPage";
        public const string ResetTotal_EnableFlowPage = "ResetTotal_EnableFlowPage";
        public const string ResetTotal_WriteLockFlowPage = "ResetTotal_WriteLockFlowPage";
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

    /// <summary>Page names of the methods, by their member names (ToString()).</summary>
    public enum DTM5700FFBLPages
    {
        BadStatusAbortPage,
        BadStatusFeaturePage,
        ConfigureTotalizerAndInventoryDeviceOutOfServicePage,
        ConfigureTotalizerAndInventoryPageOutOfService,
        ConfigureTotalizerAndInventorySelectionPage,
        ConfigureTotalizersAndInventoriesReturnToAutoModePage,
        MethodCancelledPage,
        MethodCompletePage,
        WriteLockEnabledFlowPage,
        AbortDiscreteOutputloopTest,
        DiscreteOutputEntryPage,
        DiscreteOutputExitPage,
        DiscreteOutputResultPage
    }

    /// <summary>Page names of the start all totalizers method.</summary>
    public enum StartTotalizerPageName
    {
        StartTotal_WriteLockFlowPage,
        StartTotal_EnableFlowPage,
        BadStatusFeaturePage
    }

    /// <summary>Page names of the stop all totalizers method.</summary>
    public enum StopTotalizerPageName
    {
        StopTotal_WriteLockFlowPage,
        StopTotal_EnableFlowPage,
        MethodCancelPage
    }

    /// <summary>Feature names the methods ask the device (ToString()).</summary>
    public enum FeaturesEnum
    {
        IsWriteLockEnabled,
        IsPhysicalWriteLockEnabled,
        IsDeviceTBAUTO,
        IsDeviceTBOOS
    }

    /// <summary>Feature names the methods ask the device (ToString()).</summary>
    public enum DeviceFeatures
    {
        IsWriteLockEnabled,
        IsTotalizerInventoryTBAUTO,
        IsPhysicalWriteLockEnabled
    }

    /// <summary>FF items the methods write (ToString()).</summary>
    public enum DeviceHotItems
    {
        TOT_INV_CON,
        RTC_TIME_ZONE,
        RTC_TIME_ZONE_OFFSET,
        RTC_DATE_TIME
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
}
