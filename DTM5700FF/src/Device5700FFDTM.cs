/*
 * Provides the COM-registered business object of the 5700FF device DTM. The constructor resolves
 * the assembly directory. Initialize builds a DTM5700FFDTMBase from the package information, hooks
 * ValidateDevice to its DeviceValidate event and sets the connection timeouts, throwing if any of
 * this fails. ValidateDevice compares the identity read by DTM5700FFDeviceFinder with the device
 * definition. NotifyDTMEventToUI forwards events to each open control that implements
 * IDTM5700FFActiveXControl, and the static registration methods add or remove the category keys
 * under the class's registry key.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700FFBL;
using SOLRELIO.Util;
using Microsoft.Win32;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTM5700FF
{
    [ComVisible(true)]
    [ProgId("DTM5700FF.BO")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E0081349-CC23-4F24-9CA6-66FF0EB32CBA")]
    public class Device5700FFDTM : GenericDeviceDTM2, I5700FFDeviceDtm
    {
        public Device5700FFDTM():base()
        {
            // CodeBase is a URI; the Windows form of the prefix is stripped here and the Unix form
            // below, leaving a plain directory for the package information.
            _DTMPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }
            // Under Mono the code base gives the Unix form file:/path.
            if (_DTMPath.StartsWith("file:/"))
            {
                // Removing only the scheme keeps the leading slash, so file:/opt/dtm becomes
                // /opt/dtm.
                _DTMPath = _DTMPath.Substring("file:".Length);
            }
        }

        /// <summary>
        /// Registers this DTM component with FDT.
        /// </summary>
        /// <param name="key">The registry key where this DTM is to be registered.</param>
        [ComRegisterFunction]
        public static void ComRegister(string key)
        {
            // The key arrives with the HKEY_CLASSES_ROOT\ prefix, which is removed so the rest can
            // be opened under ClassesRoot.
            StringBuilder skey = new StringBuilder(key);
            skey.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey fdtcats = Registry.ClassesRoot.OpenSubKey(skey.ToString() + @"\Implemented Categories", true);

            // Two fixed category GUID subkeys get the default values FDT DTM and FDT DTM Device,
            // and a third subkey named by the SIGMA protocol's description holds the enum name.
            RegistryKey newKey = fdtcats.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}",
                RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", "FDT DTM");

            newKey.Close();

            newKey = fdtcats.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", "FDT DTM Device");

            newKey.Close();

            string protocolDescription = Util.EnumUtility.GetEnumDescription(Protocols.SIGMA);
            newKey = fdtcats.CreateSubKey(protocolDescription, RegistryKeyPermissionCheck.ReadWriteSubTree);
            newKey.SetValue("", Protocols.SIGMA.ToString());

            newKey.Close();
        }

        /// <summary>
        /// Unregisters this DTM component with FDT.
        /// </summary>
        /// <param name="key">The registry key where this DTM is to be unregistered.</param>
        [ComUnregisterFunction]
        public static void ComUnregister(string key)
        {
            StringBuilder skey = new StringBuilder(key);
            skey.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey regkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(skey.ToString(), true);
            // The whole key tree for the class is deleted, including the categories that
            // ComRegister added.
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(skey.ToString());
        }

        /// <summary>
        /// When the base returns false or anything throws, the finally block disposes and clears
        /// the partly built base and throws its own exception, which replaces any exception raised
        /// inside.
        /// </summary>
        protected override void Initialize()
        {
            bool ret = false;
            try
            {
                AssemblyPackageInformation packageInfo = GetPackageAssemblyInfo();
                string instanceId = typeof(Device5700FFDTM).GUID.ToString();
                string activeXName = "DTM5700FF.UI";
                IDPIPackage package = new SOLRELIOPackage(packageInfo, _Log);
                _DtmBase = new DTM5700FFDTMBase(_Log, package, instanceId, activeXName);
                ret = _DtmBase.Initialize(this);
                if (ret)
                {
                    //Initialize Delegates
                    _DtmBase.DeviceValidate += ValidateDevice;

                    _DtmBase.ConnectionTimeOut = 30000;
                    _DtmBase.DisConnectionTimeOut = 10000;
                }
            }
            finally
            {
                if (!ret)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }
                    throw new Exception("Device5700FFDTM initialization Failed.");
                }
            }
        }

        #region IDeviceDtm Interface
        /// <summary>
        /// Returns null when the base, its device definition or the read identity is missing. Codes
        /// are compared as strings, so an unread code of -1 compares as "-1". A matching device is
        /// Valid at any software revision, and only a revision within MinVersion..MaxVersion clears
        /// the resource ID. For example, with versions 1 to 3, revision 2 gives Valid with an empty
        /// ID and revision 5 gives Valid with res_InvalidDevice.
        /// </summary>
        public DeviceValidationResult ValidateDevice()
        {
            DeviceValidationResult result = null;
            string resourceid = "res_InvalidDevice";
            DeviceValidity validity = DeviceValidity.Invalid;
            DTM5700FFDeviceFinder deviceFinder = new DTM5700FFDeviceFinder(_DtmBase.OnlineDevice, _Log);
            DeviceIdentity identity = deviceFinder.Find();
            int maxVersion = -1;
            int minVersion = -1;
            if (_DtmBase == null || _DtmBase.DeviceDefinition == null || identity == null)
            {
                return result;
            }
            if (_DtmBase.DeviceDefinition.VendorCode == identity.VendorCode.ToString()
                && _DtmBase.DeviceDefinition.DeviceTypeCode == identity.DeviceTypeCode.ToString())
            {
                validity = DeviceValidity.Valid;
                minVersion = _DtmBase.DeviceDefinition.MinVersion;
                maxVersion = _DtmBase.DeviceDefinition.MaxVersion;
            }

            if (validity == DeviceValidity.Valid)
            {
                if (minVersion <= identity.SoftwareRevision && maxVersion >= identity.SoftwareRevision)
                {
                    validity = DeviceValidity.Valid;
                    resourceid = string.Empty;
                    _Log.Debug("DTM5700FFApplication :: deviceValidationResult : Valid Device", LogType.FileOnly);
                }
                else if (minVersion > identity.SoftwareRevision)
                {
                    validity = DeviceValidity.Valid;
                    _Log.Debug("DTM5700FFApplication :: deviceValidationResult : Valid Device With Older TransmitterRevision", LogType.FileOnly);
                }
                else if (maxVersion < identity.SoftwareRevision)
                {
                    validity = DeviceValidity.Valid;
                    _Log.Error("DTM5700FFApplication :: deviceValidationResult : InvalidTransmitterRevision", LogType.FileOnly);
                }
            }
            else
            {
                validity = DeviceValidity.Invalid;
                _Log.Debug("DTM5700FFApplication :: Result : Invalid Device", LogType.FileOnly);
            }

            result = new DeviceValidationResult(validity, resourceid);

            return result;
        }

        #endregion

        /// <summary>
        /// The frame's print request: each variable the device configuration lists in its
        /// printSection, read through a PVVariablesPrint, as a line of its label, value and unit.
        /// </summary>
        public override string GetDocumentation(string functionCall)
        {
            StringBuilder document = new StringBuilder();
            // Each variable is read and waited for in turn, so the method blocks until every
            // read's callback has signalled; WaitOne has no timeout.
            foreach (var item in _DtmBase.OnlineDevice.DeviceConfiguration.GetSection("printSection").Children)
            {
                PVVariablesPrint print = new PVVariablesPrint(item.Name, _DtmBase, _Log);
                ManualResetEvent read = new ManualResetEvent(false);
                print.Read(status => read.Set());
                read.WaitOne();
                // The label is the variable definition's resource key, resolved through the
                // device's resource provider.
                string label = _DtmBase.OnlineDevice.ResourceProvider.GetString(_DtmBase.GetVariableDefinition(item.Name).Label);
                document.AppendLine(string.Format("{0}: {1} {2}", label, print.Value, print.Unit));
            }
            return document.ToString();
        }

        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new AssemblyPackageInformation("DTM5700FFPackage", "1.0.0.0", "5670a39c585cdc63", _DTMPath);
        }
        /// <summary>
        /// This method initializes the DTM logger
        /// </summary>
        protected override void InitializeLogger()
        {
            // The assembly directory is resolved the same way as in the constructor; the logger
            // reads logConfig.xml from there and writes its data to a 5700FF DTM folder under
            // local application data.
            string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (executablePath.Contains("file:\\"))
            {
                executablePath = executablePath.Replace("file:\\", "");
            }
            if (executablePath.StartsWith("file:/"))
            {
                executablePath = executablePath.Substring("file:".Length);
            }
            string specialPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string logDataPath = System.IO.Path.Combine(specialPath, "5700FF DTM");
            string configPath = Path.Combine(executablePath, "logConfig.xml");

            _Log = new SOLRELIO.Util.Logger(logDataPath, configPath, LogType.FileOnly, LogType.EventLogOnly);
        }

        /// <summary>
        /// Sending Device state notification to ActiveXControl
        /// </summary>
        /// <param name="eventName">EventName</param>
        /// <param name="eventParameter">EventMessage</param>
        public override void NotifyDTMEventToUI(string eventName, string eventParameter)
        {
            // Returns without doing anything when no base or control map exists; controls that are
            // null or do not implement IDTM5700FFActiveXControl are skipped.
            if (_DtmBase == null || _DtmBase.ActiveXControlMap == null)
            {
                return;
            }
            foreach (IDeviceDTMActiveXControl activeXControl in _DtmBase.ActiveXControlMap.Values)
            {
                if (activeXControl != null)
                {
                    IDTM5700FFActiveXControl activeXInstance = activeXControl as IDTM5700FFActiveXControl;
                    if (activeXInstance != null)
                    {
                        activeXInstance.NotifyDTMBOEvent(eventName, eventParameter);
                    }
                }
            }
        }
    }
}
