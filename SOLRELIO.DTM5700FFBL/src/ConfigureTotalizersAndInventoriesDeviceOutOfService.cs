/*
 * Takes the totalizer and inventory transducer block out of service when the user presses Next,
 * then picks the next page from the result. OnNext disables Cancel while
 * ChangeBlockModeStatus.ChangeToOOSMode runs with the totalizer/inventory TB parameter names. The
 * callback then queues either NotAbleToSetOOS or the selection page before invoking the wizard's
 * load-next callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Defines the <see cref="ConfigureTotalizersAndInventoriesDeviceOutOfService" />.
    /// </summary>
    internal class ConfigureTotalizersAndInventoriesDeviceOutOfService : MethodPage
    {
        ILogger _Logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesDeviceOutOfService"/> class.
        /// </summary>
        /// <param name="logger">The logger<see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesDeviceOutOfService(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        /// <summary>
        ///The OnNext.
        /// </summary>
        /// <param name="callback">The callback<see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // A null Controller, Device or Wizard returns before anything is written, and the
            // load-next callback is not invoked, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesDeviceOutOfService: Controller or Wizard is Null.");
                return;
            }
            // Cancel is disabled for the duration of the mode change. Neither result branch below
            // enables it again here.
            Wizard.SetActionButtonState(MethodPageButtonState.CancelDisabled);
            ChangeBlockModeStatus discreteOutBlock = new ChangeBlockModeStatus(Controller, _Logger);
            if (discreteOutBlock != null)
            {
                discreteOutBlock.ChangeToOOSMode(resultCallback =>
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Totalizer TB target value");
                        Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback.Invoke();
                    }
                    else
                    {
                        // The return-to-auto page is registered as an abort method only after a
                        // successful switch. On failure no abort method is added and the flow
                        // moves to NotAbleToSetOOS.
                        Wizard.AddAbortMethod(DTM5700FFBLPages.ConfigureTotalizersAndInventoriesReturnToAutoModePage.ToString(), true);
                        Wizard.AddMethodPage("ConfigureTotalizerAndInventorySelectionPage");
                        callback.Invoke();
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBActualParam).ToString());
            }
        }
    }
}
