using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;

namespace SOLRELIO.Controls
{
    /// <summary>Shows a StaticTextBlock (a plain class, which pages set): its text while it is visible.</summary>
    public class StaticTextBlockView : TextBlock
    {
        public StaticTextBlockView(StaticTextBlock block)
        {
            TextWrapping = TextWrapping.Wrap;
            DataContext = block;
            SetBinding(TextProperty, new Binding("Text"));
            SetBinding(VisibilityProperty, new Binding("Visible") { Converter = new BooleanToVisibilityConverter() });
        }
    }

    /// <summary>A label, the item's value in a box the user edits, and its unit.</summary>
    public class TextControl : DataControl
    {
        private readonly TextBox _Value = new TextBox { MinWidth = 80 };

        public TextControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var label = new TextBlock { MinWidth = 150 };
            var unit = new TextBlock();
            label.SetBinding(TextBlock.TextProperty, new Binding("LabelText"));
            unit.SetBinding(TextBlock.TextProperty, new Binding("UnitText"));
            _Value.SetBinding(TextBox.TextProperty, new Binding("DataItem.Value") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            panel.Children.Add(label);
            panel.Children.Add(_Value);
            panel.Children.Add(unit);
            Content = panel;
        }

        public override void Initialize()
        {
            base.Initialize();
            ApplyLabels();
            SetMargin(Definition);
            if (Definition != null && Definition.Width != -1)
            {
                _Value.Width = Definition.Width;
            }
            DataContext = this;
        }

        /// <summary>Shows this label in place of the definition's.</summary>
        public void SetLabel(string label)
        {
            Dispatcher.Invoke(new Action(() => LabelText = label));
        }
    }

    /// <summary>One choice of a group of radio buttons, labelled from the definition.</summary>
    public class RadioButton : DataControl
    {
        private readonly System.Windows.Controls.RadioButton _Button = new System.Windows.Controls.RadioButton();

        public RadioButton()
        {
            Content = _Button;
        }

        public override void Initialize()
        {
            base.Initialize();
            ApplyLabels();
            _Button.Content = LabelText;
            _Button.GroupName = Controller == null ? null : Controller.SessionID;
            SetMargin(Definition);
        }

        /// <summary>Whether the user chose this button.</summary>
        public bool IsChecked()
        {
            bool? isChecked = null;
            Dispatcher.Invoke(new Action(() => isChecked = _Button.IsChecked));
            return isChecked == true;
        }
    }

    /// <summary>A host of WinForms controls in WPF that disposes its child with itself.</summary>
    public class WindowsFormsHostExtended : WindowsFormsHost
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && Child != null)
            {
                Child.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
