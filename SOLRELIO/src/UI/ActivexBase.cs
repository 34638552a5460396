using System;
using System.Linq;
using System.Windows.Forms;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.DeviceRegister;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The WinForms base of a DTM's user interface control: the frame creates it, calls Init, and
    /// later PrepareToRelease. A derived control opens the About or Parameterize view in
    /// panelContainer; this base builds the user interface device, passes DTM events and the
    /// device's overlay requests to the view, and releases both. Members that name WPF types are
    /// only reached once a view is made, so the control itself loads without WPF.
    /// </summary>
    public abstract class ActivexBase : UserControl
    {
        protected delegate void InvokeDelegate();

        protected string _AbsolutePath;
        protected string _InvokeID;
        protected ILogger _Log;
        protected SOLRELIOContainer _SOLRELIOContainer;
        protected string _SystemTag;
        protected string _FunctionCall;
        protected string _DtmName;
        protected OperationMode _OperationMode;
        protected ClientDevice _Device;
        protected ViewPanel panelContainer;
        private IActiveXView _ActiveView;
        private Control _Host;

        protected ActivexBase()
        {
            panelContainer = new ViewPanel { Dock = DockStyle.Fill };
            Controls.Add(panelContainer);
        }

        /// <summary>The view shown; when it asks to close, OnClose asks the frame.</summary>
        protected IActiveXView _View
        {
            get { return _ActiveView; }
            set
            {
                if (_ActiveView != null)
                {
                    _ActiveView.Close -= OnViewClose;
                }
                _ActiveView = value;
                if (_ActiveView != null)
                {
                    _ActiveView.Close += OnViewClose;
                }
            }
        }

        /// <summary>The WPF host of the view in panelContainer.</summary>
        protected DPIElementHost _CtrlHost
        {
            get { return (DPIElementHost)_Host; }
            set { _Host = value; }
        }

        /// <summary>
        /// Hosts the view in panelContainer. A method of its own, so that the code around it runs
        /// where the WPF host does not load (Mono compiles a method whole).
        /// </summary>
        protected void HostView()
        {
            _CtrlHost = new DPIElementHost();
            _CtrlHost.Child = _View as System.Windows.FrameworkElement;
            _CtrlHost.Dock = DockStyle.Fill;
            panelContainer.Controls.Add(_CtrlHost);
        }

        protected abstract bool InitializeAboutView();

        protected abstract bool InitializeParameterizeView();

        protected abstract bool IntializeDevice();

        protected abstract bool SaveRequest();

        protected abstract void OnClose();

        /// <summary>The package whose files the device reads.</summary>
        protected abstract AssemblyPackageInformation GetPackageAssemblyInfo();

        private void OnViewClose(object sender)
        {
            OnClose();
        }

        /// <summary>
        /// Creates the user interface device of the package's device registry (its clientDevice
        /// class) with the container, which holds the package and the logger; the device's overlay
        /// requests go to the view. The device is not yet initialized.
        /// </summary>
        protected bool BuildDevice()
        {
            AssemblyPackageInformation information = GetPackageAssemblyInfo();
            string path = information.Path;
            // Under Mono the code base gives the Unix form file:/path.
            if (path != null && path.StartsWith("file:"))
            {
                path = path.Substring("file:".Length);
            }
            IDPIPackage package = new SOLRELIOPackage(new AssemblyPackageInformation(information.Name, information.Version, information.PublicKeyToken, path), _Log);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<IDPIPackage>(package);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<ILogger>(_Log);
            DeviceDefinition definition;
            using (var registry = new DeviceRegistry(package, _Log))
            {
                definition = registry.Load() ? registry.GetDeviceDefinitions().FirstOrDefault() : null;
            }
            Type type = definition == null ? null : _SOLRELIOContainer.TypeLoader.LoadType(definition.ClientDeviceType);
            if (type == null)
            {
                _Log.Error("ActivexBase::BuildDevice: the device registry names no user interface device", LogType.FileOnly);
                return false;
            }
            _Device = (ClientDevice)Activator.CreateInstance(type, definition, _SOLRELIOContainer);
            _Device.ShowOverlay += ShowOverlay;
            _Device.ShowMethodOverlay += ShowMethodOverlay;
            return true;
        }

        private void ShowOverlay(string name)
        {
            Invoke(new Action(() => ShowOverlayInView(name)));
        }

        private void ShowMethodOverlay(string name)
        {
            Invoke(new Action(() => ShowMethodOverlayInView(name)));
        }

        private void ShowOverlayInView(string name)
        {
            var view = _View as ParameterizeView;
            if (view != null)
            {
                view.ShowOverlay(name);
            }
        }

        private void ShowMethodOverlayInView(string name)
        {
            var view = _View as ParameterizeView;
            if (view != null)
            {
                view.ShowMethodOverlay(name);
            }
        }

        /// <summary>An event of the business object: DeviceState tells the view whether the device is online.</summary>
        public virtual void NotifyDTMBOEvent(string eventName, string eventData)
        {
            _Log.Debug(string.Format("ActivexBase::NotifyDTMBOEvent: {0} {1}", eventName, eventData), LogType.FileOnly);
            if (_View != null && eventName == "DeviceState")
            {
                BeginInvoke(new Action(() => _View.OnOnlineStateChanged(eventData == "Online")));
            }
        }

        /// <summary>True when the view lets itself go (or there is none); the view and device are then released.</summary>
        public virtual bool PrepareToRelease()
        {
            if (_View != null && !_View.PrepareToRelease())
            {
                return false;
            }
            ReleaseView();
            return true;
        }

        private void ReleaseView()
        {
            if (_View != null)
            {
                _View.Dispose();
                _View = null;
            }
            if (_Host != null)
            {
                panelContainer.Controls.Remove(_Host);
                _Host.Dispose();
                _Host = null;
            }
            if (_Device != null)
            {
                _Device.ShowOverlay -= ShowOverlay;
                _Device.ShowMethodOverlay -= ShowMethodOverlay;
                _Device.Dispose();
                _Device = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseView();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The panel that hosts the view. A call it runs later (BeginInvoke) that throws is reported
    /// through Application.ThreadException, as .NET does; Mono would keep the exception in the
    /// call's result, which nobody reads.
    /// </summary>
    public class ViewPanel : Panel
    {
        public new IAsyncResult BeginInvoke(Delegate method)
        {
            return base.BeginInvoke(new Action(() =>
            {
                try
                {
                    method.DynamicInvoke();
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Application.OnThreadException(e.InnerException);
                }
            }));
        }
    }
}
