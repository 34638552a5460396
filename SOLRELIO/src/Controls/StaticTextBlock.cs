using System.ComponentModel;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A text of a widget or method page that its logic shows, hides and sets; a plain class, so
    /// that pages run without WPF. The view binds to Text and Visible.
    /// </summary>
    public class StaticTextBlock : IControl, INotifyPropertyChanged
    {
        private bool _Visible;
        private bool _Enabled;
        private string _Text;

        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; OnPropertyChanged("Visible"); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public string Text
        {
            get { return _Text; }
            set { SetLabelText(value); }
        }

        /// <summary>The text part of the block: the block itself.</summary>
        public StaticTextBlock txtStaticText
        {
            get { return this; }
        }

        /// <summary>Visible, as the WPF views name it.</summary>
        public System.Windows.Visibility Visibility
        {
            get { return Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
            set { Visible = value == System.Windows.Visibility.Visible; }
        }

        /// <summary>Shows the definition's label text, visible and enabled as the definition says.</summary>
        public void Initialize()
        {
            _Text = Device == null || Device.ResourceProvider == null ? Definition.Label : Device.ResourceProvider.GetString(Definition.Label);
            Visible = Definition.Visible;
            Enabled = Definition.Enabled;
        }

        public void SetLabelText(string text)
        {
            _Text = text;
            OnPropertyChanged("Text");
        }

        public void Dispose()
        {
            Controller = null;
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
