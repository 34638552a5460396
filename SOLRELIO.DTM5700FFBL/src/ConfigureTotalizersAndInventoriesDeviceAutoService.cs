/*
 * Puts the totalizer and inventory transducer block back into automatic mode as soon as the page
 * is entered. Enter disables Next and asks ChangeBlockModeStatus.ChangeToAutoServiceMode to change
 * the mode using the totalizer/inventory TB target and actual parameter names. The callback then
 * swaps which static labels are visible and enables Cancel, whether the change worked or not.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Defines the <see cref="ConfigureTotalizersAndInventoriesDeviceAutoService" />.
    /// </summary>
    internal class ConfigureTotalizersAndInventoriesDeviceAutoService : MethodPage
    {
        LoadNextCallback _CallBack;
        ILogger _Logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesDeviceAutoService"/> class.
        /// </summary>
        /// <param name="logger">The logger<see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesDeviceAutoService(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        /// <summary>
        ///The Enter.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesDeviceAutoService: Controller or Wizard is Null.");
                return;
            }
            // Next stays disabled for the rest of this page. The callback below only sets the
            // Cancel state, in both branches.
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            ChangeBlockModeStatus discreteOutBlock = new ChangeBlockModeStatus(Controller, _Logger);
            if (discreteOutBlock != null)
            {
                // The two trailing strings are the descriptions of the totalizer/inventory TB
                // target and actual parameter enum values. They select which block parameters the
                // mode change uses.
                discreteOutBlock.ChangeToAutoServiceMode(resultCallback =>
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Totalizer TB target value");
                        // Failure hides the in-service and finished labels and shows the failure
                        // label. Success hides the in-service label and shows the finished label,
                        // leaving the failure label as it was.
                        HideOrShowControl("ConfigureTotalizerAndInventoryDeviceOutOfService_inServiceMode", false);
                        HideOrShowControl("ConfigureTotalizerAndInventoryPageFinished", false);
                        HideOrShowControl("TotalizerTB_blk_not_Auto_label_failed", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    }
                    else
                    {
                        HideOrShowControl("ConfigureTotalizerAndInventoryDeviceOutOfService_inServiceMode", false);
                        HideOrShowControl("ConfigureTotalizerAndInventoryPageFinished", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Only a StaticTextBlock found under the given name has its visibility changed. Missing
        /// names and other control types are skipped silently.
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
