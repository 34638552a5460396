namespace SOLRELIO.DTM5700FFBL
{
    // Issue 9's members of the name holders (outputs, loop tests, channels, events, simulation).
    // DTM5700FFBLPages, DeviceFeatures and DeviceMode are also in DTM5700FFBLNames.cs: merge the members.

    /// <summary>Page names of the temperature simulation.</summary>
    public enum TemperatureConfigGetPageName
    {
        TemperatureConfigurationPage,
        BadStatusAbortPage
    }

    /// <summary>The discrete output loop test's choice: fix low (state 0), fix high (state 1), or unfix (255).</summary>
    public enum DiscreteOutputSimulationOption
    {
        DisableLow = 1,
        EnableHigh = 2,
        DisableHigh = 3
    }
}
