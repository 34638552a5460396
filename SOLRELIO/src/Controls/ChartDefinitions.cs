using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A chart control: MinutesToShow sets the width of its first view; its children are
    /// ChartItemDefinitions naming the series it reads.
    /// </summary>
    [Serializable]
    public class GraphControlDefinition : ControlDefinition
    {
        [ConfigXMLField("minutesToShow")]
        public double MinutesToShow { get; set; }
    }

    /// <summary>A series of a chart, by name; its first child is the DataPointDefinition of its item.</summary>
    [Serializable]
    public class ChartItemDefinition : ConfigurationElement
    {
    }

    /// <summary>The data item of a chart series, by name.</summary>
    [Serializable]
    public class DataPointDefinition : ConfigurationElement
    {
    }
}
