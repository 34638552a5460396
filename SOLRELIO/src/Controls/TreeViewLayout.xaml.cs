/*
 * Hosts a set of child controls inside the tree element. Initialize checks that the definition is
 * a LayoutDefinition and applies width and margin. BuildLayout then walks its children, skipping
 * those filtered out by IncludeIf or marked LazyLoad, and hands each remaining one to AddControl.
 * AddControl creates the control through the device's ControlFactory and places it by
 * ElementIndex. A WaveOptionSet child also has its own children added straight to the tree after
 * it. A wheel handler re-raises mouse-wheel input from the tree, and Dispose moves to the UI
 * thread to dispose and clear the tree items.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Windows.Controls;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.UI;
using System.ComponentModel;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
	public partial class TreeViewLayout : UserControl, IControl
	{
		//data
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }
		/// <summary>
		/// These public backing fields start false and change only through the Enabled and Visible
		/// setters; Initialize does not apply any enabled or visible state from the definition.
		/// </summary>
		public bool _Enabled = false;
		public bool _Visible = false;
        
		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				_Enabled = value;

                // Writes to IsEnabled must run on the control's UI thread, so calls from other
                // threads are marshalled with a blocking Invoke; the notification then fires on
                // the caller's thread.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { this.IsEnabled = _Enabled; }));
                }
                else
                {
                    this.IsEnabled = _Enabled;
                }
                OnPropertyChanged("Enabled");
			}
		}

		public bool Visible
		{
			get
			{
				return _Visible;
			}
			set
			{
				_Visible = value;

                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                OnPropertyChanged("Visible");
			}
		}

        protected PropertyChangedEventHandler _PropertyChanged; // declare event for property change notification


        //custom event to allow all the access the property
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }

            remove
            {
                _PropertyChanged -= value;
            }
        }

        // required to raise the property change event
        protected void OnPropertyChanged(String info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


		public TreeViewLayout()
		{
			InitializeComponent();
        }

        public void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error("TreeViewLayout::Initialize: Failed to Initialize TreeView Layout. Definition is null", LogType.FileOnly);
                return;
            }

            var layoutDef = this.Definition as LayoutDefinition;

            if (layoutDef == null)
            {
                Logger.Error("TreeViewLayout::Initialize: Failed to Initialize TreeView Layout. Unable to typecast Definition to LayoutDefinition", LogType.FileOnly);
                return;
            }
            // A Width of -1 keeps the current width.
            if (Definition.Width != -1)
                this.Width = Definition.Width;
            // The margin is applied before the children are built. A margin failure only logs, so
            // the build still runs.
            SetMargin(layoutDef);
            BuildLayout(layoutDef);
        }

        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (String.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("TreeViewLayout::SetMargin: Failed to set Margin. No Margin definitions found", LogType.FileOnly);
                return;
            }

            // Commas split the value and empty entries are dropped, so ",1,2,3,4" gives four
            // values. With fewer than four values the margin is left unchanged, and entries beyond
            // the fourth are ignored.
            string[] margin = ctrlDefinition.Margin.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (margin.Count() < 4)
            {
                Logger.Debug("TreeViewLayout::SetMargin: Failed to set Margin. Margin definition is invalid", LogType.FileOnly);
                return;
            }

            // Parts parse in left, top, right, bottom order with the current culture. The first
            // failure stops the method, so "4,x,4,0" leaves Margin unchanged.
            double leftMargin;
            if (!double.TryParse(margin[0].ToString(), out leftMargin))
            {
                Logger.Debug(string.Format("TreeViewLayout::SetMargin: Failed to set Margin. Left margin data {0} is invalid", margin[0]), LogType.FileOnly);
                return;
            }

            double topMargin;
            if (!double.TryParse(margin[1].ToString(), out topMargin))
            {
                Logger.Debug(string.Format("TreeViewLayout::SetMargin: Failed to set Margin. Top margin data {0} is invalid", margin[1]), LogType.FileOnly);
                return;
            }

            double rightMargin;
            if (!double.TryParse(margin[2].ToString(), out rightMargin))
            {
                Logger.Debug(string.Format("TreeViewLayout::SetMargin: Failed to set Margin. Right margin data {0} is invalid", margin[2]), LogType.FileOnly);
                return;
            }

            double bottomMargin = 0;
            if (!double.TryParse(margin[3].ToString(), out bottomMargin))
            {
                Logger.Debug(string.Format("TreeViewLayout::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", margin[3]), LogType.FileOnly);
                return;
            }

            this.Margin = new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);
        }

        private void BuildLayout(LayoutDefinition layout)
        {
            if (layout == null)
            {
                Logger.Error("TreeViewLayout::BuildLayout: Failed to build TreeView Layout. Layout Definition is null", LogType.FileOnly);
                return;
            }
            //populate controls
            if (layout.Children == null)
            {
                Logger.Error("TreeViewLayout::BuildLayout: Failed to build TreeView Layout. Children control definition is null ", LogType.FileOnly);
                return;
            }

            // Children that are not a ControlDefinition are skipped. An empty IncludeIf always
            // includes the child. A non-empty one calls Device directly, before AddControl's null
            // check.
            foreach (IConfigurationElement childDef in layout.Children)
            {
                var controlDef = childDef as ControlDefinition;
                if (controlDef == null)
                    continue;
                if (!String.IsNullOrEmpty(controlDef.IncludeIf) && !Device.IsFeatureSetMatch(controlDef.IncludeIf))
                    continue;

                // Lazy-loaded children are not added here, and neither are their own children.
                if (controlDef.LazyLoad)
                    continue;

                AddControl(controlDef);
                // The option set is added first, and then each of its children is added to the
                // same tree as a sibling, placed by its own ElementIndex. These inner children are
                // not checked against IncludeIf or LazyLoad, and Children must be non-null here.
                if (controlDef.TypeOf == "WaveOptionSet" && controlDef.Children.Count > 0)
                {
                    foreach (IConfigurationElement child in controlDef.Children)
                    {
                        ControlDefinition controlDefinition = child as ControlDefinition;
                        if (controlDefinition == null)
                        {
                            Logger.Error("TreeViewLayout::BuildLayout: Failed to build TreeView Layout. Children control definition is null", LogType.FileOnly);
                            return;
                        }
                        AddControl(controlDefinition);
                    }

                }
            }
        }

        /// <summary>
        /// Add a control to layout
        /// </summary>
        ///<param name="controlDefinition">Control definition</param>
        private void AddControl(ControlDefinition controlDefinition)
        {
            // Checked on every call, so with a missing device, factory or controller each child is
            // logged and skipped rather than the build stopping.
            if (this.Device == null || this.Device.ControlFactory == null || Controller == null)
            {
                Logger.Error(string.Format("TreeViewLayout::AddControlHandler: Failed to create control for the definition {0}. Device or ControlFactory or Controller object is null", controlDefinition.Name), LogType.FileOnly);
                return;
            }

            var ctrl = this.Device.ControlFactory.CreateControl(Controller, controlDefinition);
            // A null control is logged and nothing is added, so later ElementIndex values count
            // only the controls that were created.
            if (ctrl == null)
            {
                Logger.Error(string.Format("TreeViewLayout::AddControlHandler: Failed to create control for the definition {0} ", controlDefinition.Name), LogType.FileOnly);
                return;
            }

            //insert the control if the index is valid, otherwise add it to the end of list
            if (controlDefinition.ElementIndex >= 0)
            {

                // Valid indexes run from 0 to the current item count. For example, with 3 items,
                // index 1 inserts before the second item, index 3 appends, index 7 falls back to
                // Add, and -1 takes the else branch. Placement depends on call order, because a
                // later insert shifts items already placed.
                if (controlDefinition.ElementIndex <= this.tree.Items.Count)
                    this.tree.Items.Insert(controlDefinition.ElementIndex, ctrl);
                else
                    this.tree.Items.Add(ctrl);
            }
            else
            {
                this.tree.Items.Add(ctrl);
            }
        }

        void OnPreviewMouseWheel (object sender, MouseWheelEventArgs e)
		{
			// Marking the preview handled also marks the paired bubbling wheel event handled, so
			// handlers for it that skip handled events do not run.
			e.Handled = true;
			MouseWheelEventArgs eargs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
			eargs.RoutedEvent = MouseWheelEvent;
			// The copy is raised with the tree as its source and bubbles upward from there, so the
			// tree and its ancestors receive it while elements inside the tree do not.
			tree.RaiseEvent(eargs);
		}

        public void Close()
        {
            // Only logs when Device is null; otherwise Close does nothing, and the items are
            // released in Dispose.
            if (this.Device == null)
            {
                Logger.Error("TreeViewLayout::Close: Failed to Remove Control. Device object is null", LogType.FileOnly);
                return;
            }
        }

        public void OnCultureChanged(String culture)
        {

        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            // Dispose is re-entered on the UI thread through a blocking Invoke, and the outer call
            // then returns without doing the work a second time.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => Dispose(disposable)));
                return;
            }
            if (disposable)
            {
                if (this.tree.Items != null)
                {
                    // Every item must be an IControl, or the foreach cast throws. Children are
                    // disposed on the UI thread, before the items are cleared.
                    foreach (IControl childControl in this.tree.Items)
                    {
                        if (childControl != null)
                            childControl.Dispose();
                    }

                    this.tree.Items.Clear();
                }

                // Removing a handler that is not attached has no effect, so a repeated dispose
                // passes through this line without error.
                this.PreviewMouseWheel -= OnPreviewMouseWheel;

                // Only Device is cleared; Controller and Definition keep their references after
                // disposal.
                if (this.Device != null)
                {
                    this.Device = null;
                }
            }
        }

        #endregion
    }
}
