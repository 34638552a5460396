namespace SOLRELIO.DTM5700FFBL
{
    // Names of the outputs, loop tests, channels, events and simulation methods.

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
