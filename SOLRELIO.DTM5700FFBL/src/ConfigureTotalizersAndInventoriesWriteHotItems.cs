/*
 * Writes the user's pending totalizer and inventory edits to the device, then picks the closing
 * page. OnNext parses the "DeviceMode" value stored by ConfigureTotalizersAndInventoriesGetFlow
 * before any write. If the controller holds unsaved changes, it writes the hot items
 * asynchronously and routes on the response; otherwise it routes at once. Service mode leads to
 * the device-out-of-service page and any other parsed mode to MethodCompletePage, while a failed
 * write leads to BadStatusAbortPage.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using System;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class ConfigureTotalizersAndInventoriesWriteHotItems : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesWriteHotItems"/> class.
        /// </summary>         
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesWriteHotItems(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        /// <summary>
        ///The OnNext.
        /// </summary>
        /// <param name="callback">The callback<see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesWriteHotItems: Controller is Null.");
                return;
            }

            object deviceModeObj = Controller.GetObject("DeviceMode");
            if (deviceModeObj == null)
            {
                // A missing DeviceMode returns without a write and without invoking the callback.
                return;
            }

            int deviceModeValue = 0;
            // The parse result and the value are taken before the write and captured by the
            // callback below. The route therefore follows the mode as it was when Next was
            // pressed.
            bool deviceResult = Int32.TryParse(deviceModeObj.ToString(), out deviceModeValue);

            // IsDirty decides whether anything is written. A clean controller skips the write and
            // goes to the same mode-based choice in the else branch.
            if (Controller.IsDirty == true)
            {
                // default(Priorities) is the enum's zero value, passed as the write priority.
                Controller.WriteHotItemsAsync(default(Priorities), (writeResponse) =>
                {
                    if ((Wizard == null) || (Controller == null))
                    {
                        return;
                    }
                    // A null response or a null result collection is handled like an error status:
                    // the abort page is queued and the wizard moves on.
                    if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                    {
                        Wizard.AddMethodPage(DTM5700FFBLPages.BadStatusAbortPage.ToString());
                        callback.Invoke();
                    }
                    else if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Totalizer TB target value");
                        Wizard.AddMethodPage(DTM5700FFBLPages.BadStatusAbortPage.ToString());
                        callback.Invoke();
                    }
                    else
                    {
                        // If DeviceMode did not parse, a successful write adds no page and the
                        // callback is not invoked, leaving the wizard on this page. The no-write
                        // branch behaves the same way.
                        if (deviceResult == true)
                        {
                            // If the Device Mode is Service, then show ConfigureTotalizerAndInventoryDeviceOutOfServicePage
                            // else show MethodCompletePage.
                            if (deviceModeValue == (int)DeviceMode.Service)
                            {
                                // For example, when TBAUTO was enabled, GetFlow stored
                                // (int)DeviceMode.Service, so the user sees the out-of-service
                                // page here instead of the completion page.
                                Wizard.AddMethodPage(DTM5700FFBLPages.ConfigureTotalizerAndInventoryDeviceOutOfServicePage.ToString());
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.AddMethodPage(DTM5700FFBLPages.MethodCompletePage.ToString());
                                callback.Invoke();
                            }
                        }
                    }
                });
            }
            else
            {
                if (deviceResult == true)
                {
                    // If the Device Mode is Service, then show ConfigureTotalizerAndInventoryDeviceOutOfServicePage
                    // else show MethodCompletePage.
                    if (deviceModeValue == (int)DeviceMode.Service)
                    {
                        Wizard.AddMethodPage(DTM5700FFBLPages.ConfigureTotalizerAndInventoryDeviceOutOfServicePage.ToString());
                        callback.Invoke();
                    }
                    else
                    {
                        Wizard.AddMethodPage(DTM5700FFBLPages.MethodCompletePage.ToString());
                        callback.Invoke();
                    }
                }
            }
        }
    }
}
