using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A widget, layout or control of the UI configuration.
    /// </summary>
    [Serializable]
    public class ControlDefinition : ConfigurationElement
    {
    }

    /// <summary>
    /// A group of menu entries of the UI configuration's navigation section.
    /// </summary>
    [Serializable]
    public class MenuGroupDefinition : ConfigurationElement
    {
    }
}
