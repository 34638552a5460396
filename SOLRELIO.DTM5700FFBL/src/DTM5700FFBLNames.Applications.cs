namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>FF items the methods read and write by name, passed as they are.</summary>
    public static class DeviceVariables
    {
        public const string PM_EN = "PM_EN";
    }

    /// <summary>Keys of the method's context (Get/SetObject, ToString()).</summary>
    public enum ContextFlags
    {
        blockmodeVal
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
