/*
 * Restores the totalizer and inventory transducer block to automatic mode; it is the abort method
 * registered by ConfigureTotalizersAndInventoriesDeviceOutOfService. Enter parses the "DeviceMode"
 * value stored by ConfigureTotalizersAndInventoriesGetFlow. For Service, it disables Next and
 * Cancel and calls ChangeBlockModeStatus.ChangeToAutoServiceMode with the totalizer/inventory TB
 * parameter names. The callback then toggles three labels and re-enables Cancel. Any other parsed
 * mode queues MethodCancelledPage.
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
    public class ConfigureTotalizersAndInventoriesReturnToAutoModePage : MethodPage
    {
        /// <summary>
        /// Defines the _Logger
        /// </summary>
        ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesReturnToAutoModePage"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesReturnToAutoModePage(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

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
                _Log.Error("ConfigureTotalizersAndInventoriesReturnToAutoModePage: Controller is Null.");
                return;
            }
            // A missing DeviceMode returns quietly, without a log and without changing any button,
            // unlike the null Controller case above.
            deviceModeObj = Controller.GetObject("DeviceMode");
            if (deviceModeObj == null)
            {
                return;
            }
            // A value whose text is not an integer skips both branches, so no page is added and
            // the buttons keep their previous states.
            result = int.TryParse(deviceModeObj.ToString(), out deviceModeValue);
            if (result)
            {
                if (deviceModeValue == (int)DeviceMode.Service)
                {
                    // Both buttons are disabled until the mode change reports back. Only the
                    // callback re-enables Cancel, and Next stays disabled.
                    Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
                    Wizard.SetActionButtonState(MethodPageButtonState.CancelDisabled);
                    ChangeBlockModeStatus discreteOutBlock = new ChangeBlockModeStatus(Controller, _Logger);
                    if (discreteOutBlock != null)
                    {
                        discreteOutBlock.ChangeToAutoServiceMode(resultCallback =>
                        {
                            // The result arrives later. If the page has lost its controller or
                            // wizard by then, the result is dropped without a log and Cancel stays
                            // disabled.
                            if ((Controller == null) || (Wizard == null))
                            {
                                return;
                            }
                            if (!resultCallback)
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value");
                                // Failure leaves only the failure label visible. Success hides it
                                // and the return-to-auto label and shows the cancelled label, and
                                // both paths enable Cancel.
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("TotalizerTB_blk_not_Auto_label_failed", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            }
                            else
                            {
                                HideOrShowControl("TotalizerTB_blk_not_Auto_label_failed", false);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBActualParam).ToString());
                    }
                }
                else
                {
                    // No block write is made in this branch; the cancelled page is queued and
                    // Cancel enabled straight away.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                }
            }
        }

        /// <summary>
        /// Changes visibility only for a StaticTextBlock found under the given name. Other control
        /// types and unknown names are ignored.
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
