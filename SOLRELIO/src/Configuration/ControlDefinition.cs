using System;
using System.Linq;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A widget, layout or control of the UI configuration.
    /// </summary>
    [Serializable]
    public class ControlDefinition : ConfigurationElement
    {
        public ControlDefinition()
        {
            Width = -1;
            Height = -1;
            Enabled = true;
            Visible = true;
            ElementIndex = -1;
        }

        /// <summary>The control class the control factory creates for this definition.</summary>
        [ConfigXMLField("type")]
        public string Type { get; set; }

        /// <summary>The device variable the control shows.</summary>
        [ConfigXMLField("dataItem")]
        public string DataItem { get; set; }

        [ConfigXMLField("label")]
        public string Label { get; set; }

        [ConfigXMLField("width")]
        public double Width { get; set; }

        [ConfigXMLField("height")]
        public double Height { get; set; }

        [ConfigXMLField("maxWidth")]
        public double MaxWidth { get; set; }

        /// <summary>left,top,right,bottom</summary>
        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        [ConfigXMLField("enabled")]
        public bool Enabled { get; set; }

        [ConfigXMLField("visible")]
        public bool Visible { get; set; }

        [ConfigXMLField("showUnit")]
        public bool ShowUnit { get; set; }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }

        /// <summary>The feature the control is shown for.</summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        /// <summary>A control its layout does not create when it is built.</summary>
        [ConfigXMLField("lazyLoad")]
        public bool LazyLoad { get; set; }

        /// <summary>The place among its layout's controls; -1 for after the others.</summary>
        [ConfigXMLField("elementIndex")]
        public int ElementIndex { get; set; }

        /// <summary>The simple name of the control class.</summary>
        public string TypeOf
        {
            get { return string.IsNullOrEmpty(Type) ? null : Type.Split(',')[0].Split('.').Last(); }
        }
    }

    /// <summary>
    /// A group of menu entries of the UI configuration's navigation section.
    /// </summary>
    [Serializable]
    public class MenuGroupDefinition : ConfigurationElement
    {
    }
}
