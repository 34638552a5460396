using System;
using System.Linq;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A method wizard: flowPage names the page class whose GetFlow picks the first page; the
    /// children are the pages by the names the method navigates to.
    /// </summary>
    [Serializable]
    public class MethodWidgetDefinition : WidgetDefinition
    {
        /// <summary>Every method is shown by the method widget.</summary>
        public MethodWidgetDefinition()
        {
            Type = "SOLRELIO.Controls.MethodWidget";
        }

        [ConfigXMLField("flowPage")]
        public string FlowPage { get; set; }

        /// <summary>The page of this name in this method, or null.</summary>
        public MethodPageDefinition GetPageDefinition(string name)
        {
            return Children.OfType<MethodPageDefinition>().FirstOrDefault(page => page.Name == name);
        }
    }

    /// <summary>
    /// A page of a method: its class (type; none for a page that only shows its texts) and the
    /// controls it shows.
    /// </summary>
    [Serializable]
    public class MethodPageDefinition : LayoutDefinition
    {
        /// <summary>The page that follows when this page's OnNext queues none (e.g. a calibration's status page).</summary>
        [ConfigXMLField("nextPage")]
        public string NextPage { get; set; }
    }
}
