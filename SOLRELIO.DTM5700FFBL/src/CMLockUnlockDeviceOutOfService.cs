using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Sets the device block out of service before the lock/unlock option page.
    /// </summary>
    public class CMLockUnlockDeviceOutOfService : MethodPage
    {
        /// <summary>
        /// Kept because ChangeBlockModeStatus takes the logger directly, while logging here goes
        /// through _Log.
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <b>CMLockUnlockDeviceOutOfService</b> class.
        /// </summary>
        public CMLockUnlockDeviceOutOfService(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Invoked when Next button is clicked on UI wizard.
        /// </summary>
        /// <param name="callback">The callback object which contains the reference to next page.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var blockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            if(blockModeStatus != null)
            {
                // The target and actual parameter names are passed so the helper can write the
                // target mode and confirm it through the actual mode.
                blockModeStatus.ChangeToOOSMode(resultCallback =>
               {
                   if (Controller == null || Wizard == null)
                       return;
                   if (!resultCallback)
                   {

                       _Log.Error("CMLockUnlockDeviceOutOfService :: OnNext :  Failed to write Device TB target value");
                       Wizard.AddMethodPage("NotAbleToSetOOSPage");
                       callback.Invoke();
                       return;
                   }
                   // The return-to-auto abort page is registered only after OOS succeeds, so
                   // cancelling later restores the block mode; on failure there is nothing to
                   // undo.
                   Wizard.AddAbortMethod("CMLockReturnToAutoModePage", true);
                   Wizard.AddMethodPage("CMOptionPage");
                   callback.Invoke();

               }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBActualParam).ToString());


            }

        }
    }
}
