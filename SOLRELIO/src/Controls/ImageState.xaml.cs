/*
 * Shows an image picked by a data item's current enumeration value and lays an invisible button
 * over it that opens the widget linked to that value. The constructor builds a canvas holding the
 * image and a transparent button. Initialize sizes and aligns it from an ImageStateDefinition,
 * subscribes to the data item's PropertyChanged and loads the image for the definition's default
 * state. Each property change scans the enumeration for the item whose Value matches the device
 * value and loads its image through SetImageSource, which reads the file from the device package
 * on the dispatcher thread. A click finds the matching item and launches a method widget or a
 * popup, and Dispose unhooks the click handler and drops the image.
 */
namespace SOLRELIO.Controls
{
    #region using..

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using SOLRELIO.Data;
    using SOLRELIO.Configuration;
    using SOLRELIO.Util;
    #endregion

    /// <summary>
    /// Interaction logic for ImageState.xaml
    /// </summary>
    public partial class ImageState : DataControl
    {
        #region Fields

        /// <summary>
        /// Image whose Source is replaced by SetImageSource; Uniform stretch keeps the picture's
        /// aspect ratio inside the canvas.
        /// </summary>
        private Image _Icon = new Image();

        private Canvas _Canvas = new Canvas();

        /// <summary>
        /// Click target over the image; it is fully transparent but still takes clicks, and its
        /// z-index of 1 keeps it above the icon.
        /// </summary>
        private Button _ImageButton = new Button();
        #endregion

        #region Constructor

        public ImageState()
        {
            InitializeComponent();
            _Icon.Stretch = Stretch.Uniform;
            _ImageButton.Width = 90;
            _ImageButton.Height = 20;
            _ImageButton.Opacity = 0;
            _ImageButton.Click += OnClick;
            // Default position of the button on the canvas; Initialize moves it up to a top of 30
            // for the mode-status data items.
            Canvas.SetLeft(_ImageButton, 88);
            Canvas.SetTop(_ImageButton, 45);
            Panel.SetZIndex(_ImageButton, 1);
            _Canvas.Children.Add(_Icon);
            _Canvas.Children.Add(_ImageButton);
            // Assigning Content after InitializeComponent makes this canvas the control's whole
            // visual content.
            Content = _Canvas;
        }

        #endregion

        #region DataControl Implementation

        /// <summary>
        /// Left empty; the image changes only in Initialize and DataItemPropertyChanged.
        /// </summary>
        protected override void ApplyControlState()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Definition == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to initialize. Definition is null", LogType.Application);
                return;
            }

            // DataItem is tested right after this call, so a null result stops initialization
            // before any event subscription.
            SetDataItem(Definition.DataItem);

            if (DataItem == null)
            {
                _Log.Error(string.Format("ImageState:: Initialize : Failed to initialize for Definition. DataItem is null", Definition), LogType.Application);
                return;
            }

            // The subscription comes before the definition cast check, so image updates on value
            // changes still run when the cast below fails.
            DataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataItemPropertyChanged);
            var imageStateDefinition = Definition as ImageStateDefinition;

            if (imageStateDefinition == null || imageStateDefinition.Type == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to typecast Control Definition as Image State Definition. Image State Definition is null", LogType.Application);
                return;
            }

            // For these eight mode-status items the button is raised from a top of 45 to 30.
            if (DataItem.Name == "MeasurementBlkModeStatus" || DataItem.Name == "DeviceTBModeStatus"
                || DataItem.Name == "TotalInventoryModeStatus" || DataItem.Name == "MeterVerificationModeStatus" || DataItem.Name == "PetroleumMeasurementModeStatus"
                || DataItem.Name == "ConcentrationMeasurementModeStatus" || DataItem.Name == "APMModeStatus" || DataItem.Name == "ResourceBlkModeStatus")
            {
                if (_ImageButton != null)
                {
                    Canvas.SetTop(_ImageButton, 30);
                }
            }

            // A size of -1 keeps the canvas's current value; for example, Height 60 sets the
            // canvas to 60 and Height -1 leaves it unchanged.
            _Canvas.Height = (imageStateDefinition.Height != -1) ? imageStateDefinition.Height : _Canvas.Height;
            _Canvas.Width = (imageStateDefinition.Width != -1) ? imageStateDefinition.Width : _Canvas.Width;
            SetMargin(imageStateDefinition);

            // Centre is the default, and SetHorizontalAlignment may then replace it with the
            // definition's value; the vertical pair below works the same way.
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            SetHorizontalAlignment(imageStateDefinition.HorizontalAlignment);

            VerticalAlignment = System.Windows.VerticalAlignment.Center;
            SetVerticalAlignment(imageStateDefinition.VerticalAlignment);

            // Lets bindings in the XAML resolve against this control.
            DataContext = this;
            //set default image
            if (imageStateDefinition != null && !string.IsNullOrEmpty(imageStateDefinition.DefaultState) &&
                Device != null && DataItem != null && DataItem.Definition != null && !string.IsNullOrEmpty(DataItem.Definition.Enum))
            {
                // The default image is found by matching the enumeration item's Name to
                // DefaultState, whereas value changes match on the item's Value.
                EnumerationDefinition enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

                if (enumDefinition == null)
                {
                    _Log.Error(string.Format("ImageState:: Initialize : Unable to initialize default image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name), LogType.Application);
                    return;
                }
                // The Name comparison is case-sensitive, and with duplicate names the first item
                // wins.
                var EnumItem = (from EI in enumDefinition.Children
                                where EI.Name.Equals(imageStateDefinition.DefaultState)
                                select EI).FirstOrDefault();
                if (EnumItem == null)
                {
                    _Log.Error(string.Format("ImageState:: Initialize : Failed to initialize default image state, Unable to get the defaultState from the Enumeration of DataItem {0}", DataItem.Definition.Name), LogType.Application);
                    return;
                }

                var EnumItemDef = EnumItem as EnumItemDefinition;

                // A failed cast and an item without an ImageSource are both logged with the same
                // message and leave the icon empty.
                if (EnumItemDef == null || string.IsNullOrEmpty(EnumItemDef.ImageSource))
                {
                    _Log.Error(string.Format("ImageState:: Initialize : Failed to initialize default image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name), LogType.Application);
                    return;
                }

                SetImageSource(EnumItemDef.ImageSource);
            }
        }

        /// <summary>
        /// Find and load the image source
        /// </summary>
        /// <param name="fileName"></param>
        protected void SetImageSource(string fileName)
        {
            // The image file is read through the device package, so without it nothing can load.
            if (Device == null || Device.Package == null)
            {
                _Log.Error(string.Format("ImageState::GetImageSource:Failed to load Image Source {0}. Device is Null", fileName), LogType.Application);
                return;
            }

            // When called from a non-UI thread, such as a PropertyChanged raised in the
            // background, the method reposts itself to the dispatcher and returns at once; the
            // queued call then takes this branch.
            if (Dispatcher.CheckAccess())
            {
                using (System.IO.Stream imageStream = Device.Package.GetFileStream(fileName))
                {
                    if (imageStream == null)
                    {
                        _Log.Error(string.Format("ImageState::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.Application);
                        return;
                    }
                    // Decodes the package stream into a bitmap frame and shows it in the icon.
                    _Icon.Source = BitmapFrame.Create(imageStream);
                    imageStream.Close();
                }
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => SetImageSource(fileName)));
            }
        }


        public override void Close()
        {
            base.Close();
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        /// <summary>
        /// Runs for every property change on the data item, whatever e.PropertyName is, and
        /// re-resolves the image from the current DeviceValue.
        /// </summary>
        protected override void DataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (DataItem == null || DataItem.DeviceValue == null || DataItem.Definition == null || DataItem.Definition.Enum == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to initialize image state, DataItem or DataItem.Definition is null", LogType.Application);
                return;
            }

            var enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

            if (enumDefinition == null)
            {
                _Log.Error(string.Format("ImageState:: Initialize : Failed to initialize image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name), LogType.Application);
                return;
            }
            // Each child is checked; a matching item loads its image, so if several items match,
            // the last one queued ends up shown.
            enumDefinition.Children.ToList().ForEach(EI =>
            {
                if (EI != null && EI is EnumItemDefinition)
                {
                    var enumItemDefinition = EI as EnumItemDefinition;

                    if (enumItemDefinition == null || string.IsNullOrEmpty(enumItemDefinition.ImageSource))
                    {
                        _Log.Error(string.Format("ImageState:: Initialize : Failed to initialize image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name), LogType.Application);
                        // This return only leaves the lambda, so the loop skips this item and goes
                        // on to the next.
                        return;
                    }
                    // Case-insensitive match, so a Value of "On" matches a device value of "on".
                    if (enumItemDefinition.Value.ToLower().Equals(DataItem.DeviceValue.ToString().ToLower()))
                    {
                        SetImageSource(enumItemDefinition.ImageSource);
                    }
                }
            }
            );
        }

        /// <summary>
        /// On click event to navigate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClick(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the click is handled so repeated clicks cannot start a
            // second navigation.
            _ImageButton.IsEnabled = false;

            if (Device == null || Controller == null || Controller.Device == null || Definition == null )
            {
                Logger.Error("ImageState::OnClick:Image Button Click event failed. Device or Controller is null", SOLRELIO.Util.LogType.Application);
                return;
            }

            var enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

            if (enumDefinition == null)
            {
                _Log.Error(string.Format("ImageState::OnClick:Unable to initialize default image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name), LogType.Application);
                return;
            }
            foreach (var EI in enumDefinition.Children)
            {
                if (EI != null && EI is EnumItemDefinition)
                {
                    var enumItemDefinition = EI as EnumItemDefinition;
                    // Items without a navigation widget or a value cannot be navigated to and are
                    // skipped.
                    if (enumItemDefinition == null || String.IsNullOrEmpty(enumItemDefinition.NavigationWidget) || string.IsNullOrEmpty(enumItemDefinition.Value))
                    {
                        _Log.Debug(string.Format("ImageState::OnClick:Failed to initialize default image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name), LogType.Application);
                        continue; 
                    }
                    if (DataItem != null && DataItem.DeviceValue != null)
                    {
                        // Unlike the image lookup, this comparison is case-sensitive.
                        if (DataItem.DeviceValue.ToString() == enumItemDefinition.Value)
                        {
                            //to check wheater the navigationWidget is poupup or method
                            var navigatiioWidgetObject = Device.UIConfiguration.GetWidgetDefinition(enumItemDefinition.NavigationWidget) as MethodWidgetDefinition;                           
                            // Any widget that is not a MethodWidgetDefinition, including one the
                            // lookup did not find, is opened as a popup.
                            if (navigatiioWidgetObject == null)                            
                            {                                
                                LaunchPopup(enumItemDefinition.NavigationWidget);                                
                            }                           
                            else                            
                            {                               
                                LaunchMethod(enumItemDefinition.NavigationWidget);                                
                            }                            
                            // Only the first matching item navigates.
                            break;
                        }
                    }                    
                }
            }
            // Navigation was started, so the button takes clicks again.
            _ImageButton.IsEnabled = true;
        }

        private void LaunchPopup(string navigationWidget)
        {
            if (Controller == null || Device == null)
            {
                _Log.Debug(string.Format("ImageState::LaunchPopup:Unable to launch popup {0}, Controller or Device is null", navigationWidget), LogType.Application);
                return;
            }
            // The controller is deactivated before the device opens the popup.
            Controller.Deactivate();
            Device.LaunchPopup(navigationWidget);
        }

        private void LaunchMethod(string navigationWidget)
        {
            if (Controller == null || Device == null)
            {
                _Log.Debug(string.Format("ImageState::LaunchMethod:Unable to launch method widget {0}, Controller or Device is null", navigationWidget), LogType.Application);
                return;
            }
            // Same order as LaunchPopup: deactivate first, then hand the method widget to the
            // device.
            Controller.Deactivate();
            Device.LaunchMethod(navigationWidget);
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_ImageButton != null)
                {
                    // Unhooking the handler drops the button's event reference to this control.
                    _ImageButton.Click -= OnClick;
                }

                //releasing image source
                if (_Icon != null)
                {
                    // Clearing Source releases the loaded bitmap.
                    _Icon.Source = null;
                }
            }
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
