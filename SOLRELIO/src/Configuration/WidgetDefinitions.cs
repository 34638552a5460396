using System;
using System.Linq;

namespace SOLRELIO.Configuration
{
    /// <summary>A control that holds others: its children are their definitions, in order.</summary>
    [Serializable]
    public class LayoutDefinition : ControlDefinition
    {
        /// <summary>Vertical or Horizontal, for a layout that stacks its controls.</summary>
        [ConfigXMLField("orientation")]
        public string Orientation { get; set; }
    }

    [Serializable]
    public class TabItemDefinition : LayoutDefinition
    {
    }

    /// <summary>A widget: a control with its own controller, data items and subscription.</summary>
    [Serializable]
    public class WidgetDefinition : LayoutDefinition
    {
    }

    /// <summary>What a widget shows.</summary>
    [Serializable]
    public class ViewDefinition : LayoutDefinition
    {
    }

    /// <summary>The alert widget: its View holds the alert groups.</summary>
    [Serializable]
    public class AlertWidgetDefinition : WidgetDefinition
    {
        public ViewDefinition View
        {
            get { return Children.OfType<ViewDefinition>().FirstOrDefault(); }
        }
    }

    /// <summary>A group of alerts; its children are AlertDefinitions.</summary>
    [Serializable]
    public class AlertGroupDefinition : ConfigurationElement
    {
    }

    /// <summary>An alert: the device item that reads true while it holds, its label and content widget.</summary>
    [Serializable]
    public class AlertDefinition : ConfigurationElement
    {
        [ConfigXMLField("label")]
        public string Label { get; set; }

        [ConfigXMLField("widget")]
        public string Widget { get; set; }
    }
}

namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;

    /// <summary>A link from an alert to the widget that deals with it.</summary>
    [Serializable]
    public class AlertLinkDefinition : ConfigurationElement
    {
        [ConfigXMLField("widgetLink")]
        public string WidgetLink { get; set; }

        [ConfigXMLField("label")]
        public string Label { get; set; }
    }
}
