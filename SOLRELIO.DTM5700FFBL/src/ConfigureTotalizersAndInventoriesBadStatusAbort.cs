using SOLRELIO.Controls;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Defines the <see cref="ConfigureTotalizersAndInventoriesBadStatusAbort" />.
    /// </summary>
    internal class ConfigureTotalizersAndInventoriesBadStatusAbort : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesBadStatusAbort"/> class.
        /// </summary>
        /// <param name="logger">The logger<see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesBadStatusAbort(ILogger logger)
            : base(logger)
        {
        }
        /// <summary>
        ///The OnNext.
        /// </summary>
        /// <param name="callback">The callback<see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesBadStatusAbort: Controller is Null.");
                return;
            }
            int deviceModeValue = 0;
            var deviceModeObj = Controller.GetObject("DeviceMode");
            if (deviceModeObj == null)
            {
                return;
            }
            bool result = int.TryParse(deviceModeObj.ToString(), out deviceModeValue);
            if (result)
            {
                // While the block is still out of service, the registered abort methods are run so
                // that the return-to-auto page restores the block.
                if (deviceModeValue == (int)DeviceMode.Service)
                {
                    // if the method is aborted while the device is still in O/S then remove
                    // the Abort Method so the device goes back to normal.
                    Wizard.ProcessAbortMethods(methodCallback =>
                    {
                        return;
                    });
                }
                else
                {
                    // If the method has already completed then remove abort method.
                    Wizard.RemoveAbortMethod(DTM5700FFBLPages.ConfigureTotalizersAndInventoriesReturnToAutoModePage.ToString());
                    Wizard.AddMethodPage(DTM5700FFBLPages.MethodCancelledPage.ToString());
                    callback.Invoke();
                }
            }
        }
    }
}
