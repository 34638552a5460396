/*
 * A WPF user control that hosts a single method widget inside a popup, with an icon and a
 * localized title. The constructor loads the icon from the device package and subscribes to
 * language changes. LaunchMethodWidget builds the widget from the device's UI configuration and
 * control factory, places it in popupContent and sets the title. While the widget runs, its
 * next-page event resizes the overlay grid to fit the page, and its finish event is passed on to
 * CloseMethodOverlayClicked subscribers. Dispose undoes this wiring and releases the hosted
 * widget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;

namespace SOLRELIO.Controls
{
    public delegate void CloseMethodOverlayEventHandler(object sender);


    public partial class MethodOverlay : UserControl, IDisposable
    {
        /// <summary>
        /// Backing delegate for CloseMethodOverlayClicked; OnMethodFinish invokes it when the
        /// hosted widget finishes.
        /// </summary>
        private CloseMethodOverlayEventHandler _CloseMethodOverlayClicked;

        private IClientDevice _Device = null;
        private ILogger Logger;

        #region Public Properties

        /// <summary>
        /// Gets or sets the Container control for this Control.
        /// </summary>
        public SOLRELIO.UI.IDPIContainer _Container { get; set; }

        public event CloseMethodOverlayEventHandler CloseMethodOverlayClicked
        {
            add { _CloseMethodOverlayClicked += value; }
            remove { _CloseMethodOverlayClicked -= value; }
        }
        #endregion

        /// <summary>
        /// The device and its ResourceProvider are dereferenced here without checks, so both must
        /// be non-null. Logger is assigned before SetIcon runs because SetIcon reports failures
        /// through it.
        /// </summary>
        public MethodOverlay(IClientDevice device, ILogger log)
        {
            this.InitializeComponent();
            _Device = device;
            Logger = log;
            //Adding Image from resources for Title
            SetIcon("devicesmall.ico");
            _Device.ResourceProvider.LanguageChanged += new SOLRELIO.Localization.LanguageChangedDelegate(OnLanguageChanged);
        }
        private void OnLanguageChanged(string culture) {
        }
        #region ISetResource Members
        protected void SetIcon(string fileName)
        {
            // A missing device or package is logged and leaves the icon unset instead of throwing.
            if (_Device == null || _Device.Package == null)
            {
                Logger.Error(String.Format("OverlayPopup :: GetImageSource : Failed to load Image Source {0}. Device is Null", fileName));
                return;
            }

            using (Stream strm = _Device.Package.GetFileStream(fileName))
            {
                if (strm != null)
                {
                    imgIcon.Source = System.Windows.Media.Imaging.BitmapFrame.Create(strm);
                    strm.Close();
                }
                else
                {
                    Logger.Error(String.Format("OverlayPopup::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName));
                }
            }

        }
        #endregion

        /// <summary>
        /// This methods is used to launch a method Widget 
        /// </summary>
        /// <param name="widgetName">Widget Name</param>
        public void LaunchMethodWidget(string widgetName)
        {
            // All four device services are used below, so the launch stops with a log entry if any
            // of them is missing.
            if (((_Device == null) || (_Device.ResourceProvider == null)) ||
                ((_Device.UIConfiguration == null) || (_Device.ControlFactory == null)))
            {
                Logger.Error(String.Format("MethodOverlayWidget :: LaunchMethodWidget : Failed to launch method widget for {0}. Device or Configuration is Null", widgetName));
                return;
            }

            // The as-cast turns a definition of any other widget type into null, which is then
            // logged as a failure.
            MethodWidgetDefinition methodDef =
                _Device.UIConfiguration.GetWidgetDefinition(widgetName) as MethodWidgetDefinition;

            if (methodDef == null)
            {
                Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create MethodWidgetDefinition.");
                return;
            }

            MethodWidget methodWidget = _Device.ControlFactory.CreateWidget(_Device, methodDef) as MethodWidget;
            if (methodWidget == null)
            {
                Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create method widget.");
                return;
            }

            // The widget is wired and configured before Launch is called, and it is placed in
            // popupContent first so it is hosted when it starts.
            methodWidget.FinishMethodClicked += new OverlayFinishMethodEventHandler(OnMethodFinish);
            methodWidget.NextMethodClicked += methodWidget_NextMethodClicked;
            methodWidget.Logger = Logger;
            methodWidget.WidgetName = widgetName;
            methodWidget.EnableCloseWidget = true;
            popupContent.Content = methodWidget;
            methodWidget.Launch();
            // The definition label is used as a resource key, so SetTitle can localize it.
            this.SetTitle(methodDef.Label);
        }

        /// <summary>
        /// A page dimension of -1 means the default size of 450 high by 650 wide. For example,
        /// Height -1 and Width 800 give MaxHeight and Height 450, and MaxWidth and Width 800. The
        /// maximums are set before the actual sizes.
        /// </summary>
        void methodWidget_NextMethodClicked(object sender, SOLRELIO.UI.IMethodPage currentPage)
        {
            if (currentPage != null && currentPage.PageDefinition!=null)
            {
                    gdOverlay.MaxHeight =(currentPage.PageDefinition.Height == -1)? gdOverlay.Height = 450 : currentPage.PageDefinition.Height;
                    gdOverlay.MaxWidth = (currentPage.PageDefinition.Width == -1) ? gdOverlay.Width = 650 : currentPage.PageDefinition.Width;
                    gdOverlay.Height = (currentPage.PageDefinition.Height == -1) ? gdOverlay.Height = 450 : currentPage.PageDefinition.Height;
                    gdOverlay.Width = (currentPage.PageDefinition.Width == -1) ? gdOverlay.Width = 650 : currentPage.PageDefinition.Width;
            }
        }

        /// <summary>
        /// Without a resource provider, the raw key is shown as the title.
        /// </summary>
        private void SetTitle(string title)
        {
            if (_Device != null && _Device.ResourceProvider != null)
            {
                this.txtTitle.Text = _Device.ResourceProvider.GetString(title);
            }
            else
            {
                txtTitle.Text = title;
            }
        }

        /// <summary>
        /// The sender is the widget that raised finish, and it is forwarded unchanged to the
        /// overlay's subscribers.
        /// </summary>
        private void OnMethodFinish(object sender,SOLRELIO.UI.IMethodPage currentPage)
        {
            if (_CloseMethodOverlayClicked != null)
            {
                _CloseMethodOverlayClicked(sender);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// After the widget and its handlers are released, a full collection is forced and awaited.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
            GC.WaitForFullGCComplete();
        }

        private void Dispose(bool isDisposable)
        {
            if (!isDisposable)
                return;
            if (this.popupContent.Content is MethodWidget)
            {
                MethodWidget widget = this.popupContent.Content as MethodWidget;
                if (widget != null)
                {
                    //Detach the events
                    widget.FinishMethodClicked -= new OverlayFinishMethodEventHandler(OnMethodFinish);
                    // The widget is disposed only when it has a controller.
                    if (widget.Controller != null)
                    {
                        widget.Dispose();
                        widget = null;
                    }

                }
            }

            if (_Device != null && _Device.ResourceProvider != null)
            {
                // This matches the subscription made in the constructor, so the resource provider
                // no longer calls back into this control.
                _Device.ResourceProvider.LanguageChanged -= new SOLRELIO.Localization.LanguageChangedDelegate(OnLanguageChanged);
            }

            if (this.popupContent != null)
            {
                // Clearing the content removes the popup's reference to the widget.
                this.popupContent.Content = null;
            }


        }

        #endregion
    }

}
