using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Controls
{
    /// <summary>Empty room between controls, of the definition's width and height.</summary>
    [Serializable]
    public class SpaceControlDefinition : ControlDefinition
    {
    }

    /// <summary>A label control with its value and unit in the label's row, as laid out.</summary>
    [Serializable]
    public class LabelDefinition : ControlDefinition
    {
    }

    /// <summary>A label control with its value and unit beside the label.</summary>
    [Serializable]
    public class LineLabelDefinition : ControlDefinition
    {
    }

    /// <summary>A label control with its value and unit under the label.</summary>
    [Serializable]
    public class WaveLabelDefinition : ControlDefinition
    {
    }

    /// <summary>The process variable that the data item (an enumeration of variables) selects, with its value and unit.</summary>
    [Serializable]
    public class PVWaveTextDefinition : ControlDefinition
    {
    }

    /// <summary>A dial: Static limits of the definition, or Dynamic ones of the variable's limit items; an optional optimal range.</summary>
    [Serializable]
    public class GaugeControlDefinition : ControlDefinition
    {
        [ConfigXMLField("gaugeType")]
        public string GuageType { get; set; }

        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }

        [ConfigXMLField("optimalRangeLow")]
        public string OptimalRangeLow { get; set; }

        [ConfigXMLField("optimalRangeHigh")]
        public string OptimalRangeHigh { get; set; }
    }

    /// <summary>An image per value of the item's enumeration; DefaultState names the item shown before a read.</summary>
    [Serializable]
    public class ImageStateDefinition : ControlDefinition
    {
        [ConfigXMLField("defaultState")]
        public string DefaultState { get; set; }
    }

    /// <summary>The Header of a tab item: its first child is the header control.</summary>
    [Serializable]
    public class TabHeaderDefinition : ConfigurationElement
    {
    }

    /// <summary>The Body of a tab item: its first child is the tab's content.</summary>
    [Serializable]
    public class TabBodyDefinition : ConfigurationElement
    {
    }
}
