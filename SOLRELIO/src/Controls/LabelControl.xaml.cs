/*
 * Shows a label, a value text and an optional unit, arranged by the definition's concrete type.
 * Initialize applies the labels, SetDefinitionType picks a ControlStyle, and ApplyControlState
 * then moves the three elements in the grid to match that style. The style must be chosen before
 * ApplyControlState runs, because its switch reads ControlType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public partial class LabelControl : DataControl
    {
        public LabelControl() : base()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Without a definition the method stops after base initialization, so labels, layout
            // and DataContext are left untouched.
            if (Definition == null)
            {
                _Log.Error("LabelControl:: Initialize : Failed to initialize. Definition is Null", LogType.FileOnly);
                return;
            }

            ApplyLabels();

            // A false ShowUnit collapses the unit; otherwise the unit keeps whatever visibility it
            // already has.
            this.Unit.Visibility = this.Definition.ShowUnit ? this.Unit.Visibility : Visibility.Collapsed;

            //check whether line or plain control
            SetDefinitionType();
            SetMargin(this.Definition);

            ApplyControlState();
            // A Width of -1 keeps the label's current width; any other value replaces it.
            this.Label.Width = this.Definition.Width != -1 ? this.Definition.Width : this.Label.Width;
            
            // DataContext is the control itself, so bindings in the view resolve against this
            // control's properties.
            this.DataContext = this;
        }

        private void SetDefinitionType()
        {
            // The checks run in order and the first match wins. A definition matching none of them
            // leaves ControlType as it was, and ApplyControlState then uses that earlier value.
            if (this.Definition is LabelDefinition)
            {
                ControlType = ControlStyle.Plain;
                LabelDefinition ctrlDefinition = this.Definition as LabelDefinition;
                // For a plain definition the margin is applied here, and Initialize applies it
                // again right afterwards with the same object.
                SetMargin(ctrlDefinition);
                return;
            }

            if (this.Definition is LineLabelDefinition)
            {
                ControlType = ControlStyle.Line;
                return;
            }

            if (this.Definition is WaveLabelDefinition)
            {
                ControlType = ControlStyle.Wave;
                return;
            }

        }

        protected override void ApplyControlState()
        {
            switch (ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
                case ControlStyle.TextUnit:
                default:
                    break;

            }
        }

        private void SetWaveStyle()
        {
            // Wave layout puts the label across three columns of row 0, with text and unit side by
            // side in row 1.
            Grid.SetRow(this.Label, 0);
            Grid.SetColumn(this.Label, 0);
            Grid.SetColumnSpan(this.Label, 3);

            Grid.SetColumn(this.Text, 0);
            Grid.SetRow(this.Text, 1);

            Grid.SetColumn(this.Unit, 1);
            Grid.SetRow(this.Unit, 1);
        }

        private void SetLineStyle()
        {
            // Line layout keeps everything on row 0: the label stays where it is, the text moves
            // to column 1 and the unit to column 2.
            Grid.SetColumn(this.Text, 1);
            Grid.SetRow(this.Text, 0);

            Grid.SetColumn(this.Unit, 2);
            Grid.SetRow(this.Unit, 0);
        }

        /// <summary>
        /// Positions are left as declared. Only the visibility of the label and text is forced on;
        /// the unit is shown unless ShowUnit is false.
        /// </summary>
        private void SetPlainStyle()
        {
            this.Label.Visibility = Visibility.Visible;
            this.Text.Visibility = Visibility.Visible;
            this.Unit.Visibility = this.Definition.ShowUnit ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void OnCultureChanged(String culture)
        {
            // Only the label texts are refreshed; layout and visibility stay as Initialize left
            // them.
            ApplyLabels();
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
