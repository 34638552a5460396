/*
 * Hosts the user interface that the frame opens for a 5700FF device DTM, as a COM-visible control.
 * Init stores the invoke ID, the function call and the business object. It then builds a logger
 * and a SOLRELIOContainer and posts InvokeActiveX to the UI thread. InvokeActiveX deserializes the
 * view definition, builds either the About view or the parameter view with its device, hosts the
 * view and registers the control with the business object. PrepareToRelease undoes this: it ends
 * the audit sequence, unregisters, saves unless the level is Observer and tells the frame the
 * application closed.
 */
using SOLRELIO.UI;
using System;
using System.Linq;
using SOLRELIO.DTM;
using System.ComponentModel;
using Jigfdt.Fdt100;
using SOLRELIO.Controls;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using SOLRELIO.Core;
using SOLRELIO.Util;
using System.Windows.Forms;
using SOLRELIO.Data;
using SOLRELIO.Device;


namespace SOLRELIO.DTM5700FF
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D3240B43-C476-46F5-BF51-2A8AD13C4CFE")]
    [ProgId("DTM5700FF.UI")]
    public class DTM5700FFActiveXControl : ActivexBase, IDTM5700FFActiveXControl
    {
        /// <summary>
        /// Frame container taken from the business object in Init; PrepareToRelease, OnClose and
        /// SaveRequest each log an error and stop while it is null.
        /// </summary>
        private IFdtContainer _FdtContainer;
        /// <summary>
        /// Set only by InitializeParameterizeView; when the About view is opened it keeps the
        /// enum's default value, which PrepareToRelease still compares against Observer.
        /// </summary>
        private FDTUserLevel _UserLevel;
        private I5700FFDeviceDtm _DtmBO;
        //To hold the activex control information
        private ActiveXViewDefinition _ActiveXInformation;
        private System.ComponentModel.IContainer components;

        #region Constructor
        public DTM5700FFActiveXControl()
        {
            InitializeComponent();
            // CodeBase is a URI, so GetDirectoryName of it still starts with file:\ on Windows,
            // which is stripped to leave a plain directory.
            _AbsolutePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (_AbsolutePath.Contains(@"file:\"))
            {
                _AbsolutePath = _AbsolutePath.Replace(@"file:\", string.Empty);
            }
        }
        #endregion

        #region External Members
        /// <summary>
        /// Returns false without touching any field when dtm is null or not an I5700FFDeviceDtm;
        /// otherwise it returns true at once, and later failures while building the view are only
        /// logged.
        /// </summary>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            bool result = false;
            if ((dtm == null) || (!(dtm is I5700FFDeviceDtm)))
            {
                return result;
            }
            _InvokeID = invokeId;

            _DtmBO = dtm as I5700FFDeviceDtm;
            _Log = new DTM5700FFLogger(_DtmBO);

            _SOLRELIOContainer = new SOLRELIO.Core.SOLRELIOContainer(_Log);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<IDPIContainer>(_SOLRELIOContainer);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<I5700FFDeviceDtm>(_DtmBO);

            _FdtContainer = _DtmBO.GetFrameContainer();
            _SystemTag = _DtmBO.GetDTMData("SystemTag", "");
            _FunctionCall = functionCall;
            _DtmName = _DtmBO.GetDTMData("DtmName", "");

            // BeginInvoke queues InvokeActiveX on the panel's UI thread, so the view is built
            // after Init has returned to the frame.
            panelContainer.BeginInvoke(new InvokeDelegate(InvokeActiveX));
            return true;
        }
        #endregion

        #region Internal Members

        private void InvokeActiveX()
        {
            if (_DtmBO == null)
            {
                return;
            }

            // _FunctionCall is the function XML given to Init; the deserialized definition
            // supplies the mode, the application ID and the menu used below.
            _ActiveXInformation = GetActiveXViewInformation(_FunctionCall);
            if (_ActiveXInformation == null)
            {
                _Log.Error("DTM5700FFActiveXControl::InvokeActiveX: Failed to launch UserInterface. ActiveX Information object is null.", LogType.FileOnly);
                return;
            }

            _OperationMode = _ActiveXInformation.Mode;

            bool initialized = false;
            if (_ActiveXInformation.ApplicationID == "About")
            {
                initialized = InitializeAboutView();
            }
            else
            {
                initialized = InitializeParameterizeView();
            }
            if (!initialized)
            {
                _Log.Error("DTM5700FFActiveXControl::InvokeActiveX:Failed to launch UserInterface. Failed to initialize the IView object. ", LogType.FileOnly);
                return;
            }

            //IView Initialization was success. Add the Control to panel.
            if (_DtmBO.StartAuditSequence())
            {
                _Log.Debug("DTM5700FFActiveXControl::Init: StartAuditSequence is failed", LogType.FileOnly);
            }

            // Hosting comes before RegisterActiveX, so the business object receives this control
            // only once its view is in place; a failed initialization returns before both.
            HostView();

            _DtmBO.RegisterActiveX(_InvokeID, this);
        }

        /// <summary>
        /// Returns false without cleanup when the frame container is missing or not an IDtmEvents,
        /// or when the base release fails; the business-object cleanup and OnApplicationClosed run
        /// only after the base release succeeds.
        /// </summary>
        public override bool PrepareToRelease()
        {
            bool result = false;
            if (_FdtContainer == null)
            {
                _Log.Error(string.Format("DTM5700FFActiveXControl::PrepareToRelease:Frame Container pointer is Null.Unable to release the ActivexControl {0}", _InvokeID), LogType.FileOnly);
                return result;
            }

            IDtmEvents dtmEvents = _FdtContainer as IDtmEvents;
            if (dtmEvents == null)
            {
                _Log.Error(string.Format("DTM5700FFActiveXControl::PrepareToRelease:DtmEvents pointer is Null.Unable to release the ActivexControl {0}", _InvokeID), LogType.FileOnly);
                return result;
            }

            result = base.PrepareToRelease();
            if (!result)
            {
                return result;
            }

            if (_DtmBO != null)
            {
                _DtmBO.EndAuditSequence();
                _DtmBO.UnRegisterActiveX(_InvokeID);
                // Observer users get no save request on release; any other level triggers one
                // through the frame.
                if (_UserLevel != FDTUserLevel.Observer)
                {
                    SaveRequest();
                }
            }
            dtmEvents.OnApplicationClosed(_InvokeID);

            return result;
        }

        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new AssemblyPackageInformation("DTM5700FFPackage", "1.0.0.0", "5670a39c585cdc63", _AbsolutePath);

        }

        /// <summary>
        /// Fetches the view definition keyed by the function XML and deserializes it; returns null
        /// when the business object is missing, the data is null or empty, or the result is not an
        /// ActiveXViewDefinition.
        /// </summary>
        private ActiveXViewDefinition GetActiveXViewInformation(string functionXml)
        {
            ActiveXViewDefinition defination = null;
            if (_DtmBO == null)
            {
                return defination;
            }

            string viewInformation = _DtmBO.GetDTMData("ActiveXViewDefinition", functionXml);
            if (string.IsNullOrEmpty(viewInformation))
            {
                _Log.Error("DTM5700FFActiveXControl::GetActiveXViewInformation: Failed to get ActiveXViewDefinition", LogType.FileOnly);
                return defination;
            }

            //Deserialize the ViewInformation Data
            object resultObject = Serializer<ActiveXViewDefinition>.Deserialize(viewInformation);
            if (resultObject is ActiveXViewDefinition)
            {
                defination = resultObject as ActiveXViewDefinition;
            }
            else
            {
                _Log.Error("DTM5700FFActiveXControl::GetActiveXViewInformation: Failed to Deserialize ActiveXViewDefinition Data", LogType.FileOnly);
            }

            return defination;
        }

        protected override bool InitializeAboutView()
        {
            bool result = true;
            _View = new AboutView(_DtmBO, _InvokeID, _Log);
            result = _View.Initialize(string.Empty);
            if (!result)
            {
                return result;
            }
            return result;
        }

        protected override void OnClose()
        {
            if (_FdtContainer == null)
            {
                _Log.Error("DTM5700FFActiveXControl::OnClose : IFdtContainer object is NULL. Not able to close the ActiveX control.", LogType.FileOnly);
                return;
            }

            IFdtActiveX fdtActiveX = _FdtContainer as IFdtActiveX;
            if (fdtActiveX == null)
            {
                _Log.Error("DTM5700FFActiveXControl::OnClose : IFdtActiveX is NULL. Not able to close the ActiveX control.", LogType.FileOnly);
                return;
            }
            bool isClosed = fdtActiveX.CloseActiveXControlRequest(_InvokeID);
            if (!isClosed)
            {
                _Log.Error(string.Format("DTM5700FFActiveXControl::OnClose: Frame container rejecting CloseActiveXControlRequest for the invoke ID: {0}", _InvokeID), LogType.FileOnly);
            }
            return;
        }

        /// <summary>
        /// The level is parsed as an integer, so a stored "2" becomes (FDTUserLevel)2, while an
        /// empty or non-numeric value falls back to Observer; the device is built first because
        /// ParameterizeView takes it.
        /// </summary>
        protected override bool InitializeParameterizeView()
        {
            bool result = false;
            string userLevel = _DtmBO.GetDTMData("UserLevel", "");
            int inputLevel = 0;
            if (int.TryParse(userLevel, out inputLevel))
            {
                _UserLevel = (FDTUserLevel)inputLevel;
            }
            else
            {
                _UserLevel = FDTUserLevel.Observer;
                _Log.Error("DTM5700FFActiveXControl::InitializeParameterizeView: Failed to get user level. Actvex user level is set to observer", LogType.FileOnly);
            }

            result = IntializeDevice();
            if (!result)
            {
                return result;
            }

            _Device.UserLevel = (UserLevel)_UserLevel;

            _View = new ParameterizeView(_Device, _Log);
            result = _View.Initialize(_ActiveXInformation.Menu);
            return result;
        }

        /// <summary>
        /// Builds the device through the base class, then sets the business object and the
        /// operation mode from the view definition before calling Initialize, so both are in place
        /// when it runs.
        /// </summary>
        protected override bool IntializeDevice()
        {
            bool result = BuildDevice();
            if (!result)
            {
                return result;
            }

            DTM5700FFUIDevice device = _Device as DTM5700FFUIDevice;
            device.DtmBO = _DtmBO;
            _Device.OperationMode = _OperationMode;
            result = _Device.Initialize();
            return result;
        }

        /// <summary>
        /// The save is requested for the system tag read in Init; a false result from the frame is
        /// logged and returned.
        /// </summary>
        protected override bool SaveRequest()
        {
            bool result = false;
            if (_FdtContainer == null)
            {
                _Log.Error("DTM5700FFActiveXControl::SaveRequest: FDTContainer is NULL.", LogType.FileOnly);
                return result;
            }

            result = _FdtContainer.SaveRequest(_SystemTag);
            if (!result)
            {
                _Log.Error("DTM5700FFActiveXControl::SaveRequest: Frame Container rejected the save request", LogType.FileOnly);
            }
            return result;
        }

        /// <summary>
        /// Base disposal runs first; then the container is disposed and the view, business object
        /// and logger references are set to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _SOLRELIOContainer.Dispose();
                _View = null;
                _DtmBO = null;
                _Log = null;
            }
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Both interface entry points forward to the same base handler, so an event is handled the
        /// same whichever interface it arrives through.
        /// </summary>
        void IDTM5700FFActiveXControl.NotifyDTMBOEvent(string eventName, string eventData)
        {
            base.NotifyDTMBOEvent(eventName, eventData);
        }

        void IDeviceDTMActiveXControl.NotifyDTMBOEvent(string eventName, string eventData)
        {
            base.NotifyDTMBOEvent(eventName, eventData);
        }
        #endregion

        #region Designer Implementation

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.Name = "DTM5700FFActiveXControl";
            this.Width = 750;
            this.Height = 600;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
