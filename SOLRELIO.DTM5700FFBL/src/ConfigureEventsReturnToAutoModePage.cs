/*
 * Returns the device transducer block to automatic mode when the controller's "DeviceMode" value
 * says Service. Enter parses that value. For Service it disables Next and Cancel and asks
 * ChangeBlockModeStatus to change the mode using the device TB target and actual parameter names.
 * The callback then toggles three static text labels to show success or failure and re-enables
 * Cancel. Any other parsed mode queues MethodCancelledPage instead. HideOrShowControl is the
 * shared helper that flips label visibility by control name.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Delegates;
using SOLRELIO.Core;
using SOLRELIO.Util;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Defines the class for return to auto
    /// </summary>
    public class ConfigureEventsReturnToAutoModePage : MethodPage
    {
        #region Private Members
        /// <summary>
        /// Defines the _Logger
        /// </summary>
        ILogger _Logger;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsReturnToAutoModePage"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public ConfigureEventsReturnToAutoModePage(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        /// <summary>
        /// The Enter.
        /// </summary>
        public override void Enter()
        {
            int deviceModeValue = 0;
            object deviceModeObj;
            bool result;
            if (Controller == null || Wizard == null)
            {
                _Log.Error("ConfigureEventsReturnToAutoModePage::Controller is Null");
                return;
            }
            // The mode is fetched as an untyped object and converted through its string form, so a
            // stored int and a numeric string both parse. A null object logs and stops without
            // touching the buttons.
            deviceModeObj = Controller.GetObject("DeviceMode");
            if (deviceModeObj == null)
            {
                _Log.Error("ConfigureEventsReturnToAutoModePage :: deviceModeObj is Null");
                return;
            }
            // If the text is not an integer, neither branch runs: no page is added and the button
            // states stay as they were.
            result = int.TryParse(deviceModeObj.ToString(), out deviceModeValue);
            if (result)
            {
                if (deviceModeValue == (int)DeviceMode.Service)
                {
                    Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
                    Wizard.SetActionButtonState(MethodPageButtonState.CancelDisabled);
                    ChangeBlockModeStatus discreteOutBlock = new ChangeBlockModeStatus(Controller, _Logger);
                    if (discreteOutBlock != null)
                    {
                        // The mode change reports back later, so each branch checks Controller and
                        // Wizard again before touching the UI. The last two arguments are the
                        // descriptions of the device TB target and actual parameter enum values,
                        // which pick the parameters the mode change works on.
                        discreteOutBlock.ChangeToAutoServiceMode(resultCallback =>
                        {
                            if (!resultCallback)
                            {
                                if (Controller == null || Wizard == null)
                                {
                                    _Log.Error("ConfigureEventsReturnToAutoModePage::Controller is Null");
                                    return;
                                }
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value");
                                // On failure, both the return-to-auto label and the cancelled
                                // label are hidden and only the failure label is shown. Cancel is
                                // enabled in both branches, so the user can leave either way.
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            }
                            else
                            {
                                if (Controller == null || Wizard == null)
                                {
                                    _Log.Error("ConfigureEventsReturnToAutoModePage::Controller is Null");
                                    return;
                                }
                                HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", false);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
                else
                {
                    // In any mode other than Service no block write is made. The cancelled page is
                    // queued and Cancel is enabled at once.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                }
            }
        }

        /// <summary>
        /// Only a control that is a StaticTextBlock has its visibility changed. An unknown name, or
        /// a control of another type, is ignored without a log.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            var control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock stackLayout = control as StaticTextBlock;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }
    }
}
