namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Controls;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Delegates;
    
    /// <summary>
    /// This Class Handles the operation to set the device back to AUTO mode.
    /// </summary>
    public class DeviceReturnToAuto: MethodPage
    {
        /// <summary>
        /// Initializes the Device Return To Auto
        /// </summary>
        public DeviceReturnToAuto(ILogger logger)
            : base(logger)
        {
            // The logger passed in is assigned to the base field _Log again.
            _Log = logger;
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// Checks the return to block Mode function and 
        /// based on that Update the visibility and contents of controls and buttons on the page.
        /// </summary>
        public override void Enter()
        {
            ////Performs the return to AUTO Service function
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            // "blockmodeVal" being null is taken to mean the block mode was never changed, so
            // there is nothing to restore and the method finishes at once.
            object bModeVal = Controller.GetObject("blockmodeVal");
            if (null == bModeVal)
            {
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("Returntoautomode", false);   
                HideOrShowControl("MethodComplete", true);                
                return;
            }
            else
            {
                // Repeat and then Disabled are set, so the buttons stay off while the mode change
                // is in progress.
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                HideOrShowControl("Returntoautomode", true);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("MethodComplete", false);              
            }

            if (changeBlockModeStatus != null)
            {
                // The target and actual parameter names come from the enum descriptions; the
                // callback reports whether the block reached the new mode.
                changeBlockModeStatus.ChangeToAutoServiceMode(resultCallback =>
                {
                    if ((null == Controller) || (null == Controller.Device) || (null == Wizard))
                    {
                        _Log.Error("DeviceReturnToAuto :: Enter : Controller or Wizard or Device is Null.", LogType.FileOnly | LogType.Application);
                        return;
                    }

                    if (resultCallback == true)
                    {
                        Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                        Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                        HideOrShowControl("Returntoautomode", false);                        
                        HideOrShowControl("NotAbleToSetAuto", false);
                        HideOrShowControl("MethodComplete", true);
                    }
                    else
                    {
                        // On failure a message is shown and the buttons are enabled again, so the
                        // user can go on.
                        HideOrShowControl("Returntoautomode", false);                       
                        HideOrShowControl("MethodComplete", false);
                        HideOrShowControl("NotAbleToSetAuto", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Overrides the Next function of Method Page Controller.
        /// Remove the bad status abort page and  Complete the Method
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Controller.Device))
            {
                _Log.Error("DeviceReturnToAuto :: OnNext : Controller or  Controller.Device is Null.", LogType.FileOnly | LogType.Application);
                return;
            }

            if (null == Wizard)
            {
                _Log.Error("DeviceReturnToAuto :: OnNext : Wizard is Null.", LogType.FileOnly | LogType.Application);
                return;
            }

            // The abort page is removed before completion, so cancelling after this point does not
            // lead to the abort path.
            Wizard.RemoveAbortMethod("BadStatusAbortPage");
            Wizard.AddMethodPage("MethodCompletePage");
            callback.Invoke();
        }
        /// <summary>
        /// Only StaticTextBlock controls are toggled; a missing control or one of another type is
        /// ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock tBlock = control as StaticTextBlock;
                if (tBlock != null)
                {
                    tBlock.Visible = status;
                }
            }           
        }
    }
}
