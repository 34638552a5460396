using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class ChannelCEnableOOS.
    /// This class is implemented to set the device to OOS.
    /// </summary> 
    public class ChannelCEnableOOS : MethodPage
    {
        #region constants

        private ILogger _Logger;

        #endregion
        /// <summary>
        /// Initializes a new instance of the ChannelCEnableOOS class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ChannelCEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to next page.
        /// </summary>
        /// <param name="callback">Callback which contains next page id.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Cancel is blocked while the block is being put out of service.
            Wizard.SetActionButtonState(MethodPageButtonState.BlockCancel);
            var blocksetValResult = new ChangeBlockModeStatus(Controller, _Logger);
            if (blocksetValResult != null)
            {
                blocksetValResult.ChangeToOOSMode(
                   delegate(bool resultCallback)
                   {
                       if (resultCallback == false)
                       {
                           _Log.Error("ChannelCEnableOOS :: OnNext :  Failed to write Device TB target value");
                           Wizard.AddMethodPage("NotAbleToSetOOSPage");
                           callback();
                       }
                       else
                       {
                           // Only after the block is out of service is ReturnDTBToAutoMode
                           // registered as the abort handler, so an abort restores automatic mode.
                           Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);
                           Wizard.AddMethodPage("ChannelCOptionsPage");
                           callback();
                       }

                   }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }

        }
    }
}
