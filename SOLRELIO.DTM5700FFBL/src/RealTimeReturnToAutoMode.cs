/*
 * Restores Auto mode at the end of the real-time clock method when a block mode was recorded.
 * Enter checks the shared blockmodeVal flag. When it is null, the page just shows the completion
 * label. Otherwise it shows a progress label, calls ChangeToAutoServiceMode, and swaps in the
 * completion or failure label depending on the result. OnNext removes the bad-status abort method
 * and queues the method-complete page, whatever the mode change returned.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeReturnToAutoMode
    /// </summary>
    public class RealTimeReturnToAutoMode : Controls.MethodPage
    {
        /// <summary>
        /// The Constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeReturnToAutoMode(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The Overrides default enter operation 
        /// </summary>
        public override void Enter()
        {
            ChangeBlockModeStatus chngeModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            // The clock flow selector stores ModeAuto under this key when the TB reports Auto.
            // Null means no mode was recorded, so nothing is restored.
            object resultFlag = Controller.GetObject(ContextFlags.blockmodeVal.ToString());
            if (resultFlag == null)
            {
                // With no mode to restore, action buttons are disabled and only the completion
                // label stays visible.
                Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("MethodComplete", true);
                return;
            }
            Wizard.SetActionButtonState(UI.MethodPageButtonState.NextDisabled);
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
            // The progress label is visible while the asynchronous mode change runs; the other two
            // labels are hidden until the result arrives.
            HideOrShowControl("Returntoautomode", true);
            HideOrShowControl("NotAbleToSetAuto", false);
            HideOrShowControl("MethodComplete", false);
            // Receives the TB target and actual parameter descriptions. The callback's bool is
            // true when the change to Auto succeeded.
            chngeModeStatus.ChangeToAutoServiceMode((resultCallback) =>
               {
                   if (Controller == null || Controller.Device == null || Wizard == null)
                   {
                       _Log.Error("RealTimeReturnToAutoMode :: Enter : Controller or Wizard is Null.", Util.LogType.Application);
                       return;
                   }
                   // On success the completion label replaces the progress label. On failure the
                   // 'NotAbleToSetAuto' label is shown, and Next remains set so the user can still
                   // leave the page.
                   if (resultCallback == true)
                   {
                       Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
                       Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                       HideOrShowControl("Returntoautomode", false);
                       HideOrShowControl("NotAbleToSetAuto", false);
                       HideOrShowControl("MethodComplete", true);
                   }
                   else
                   {
                       HideOrShowControl("Returntoautomode", false);
                       HideOrShowControl("MethodComplete", false);
                       HideOrShowControl("NotAbleToSetAuto", true);
                       Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                   }
               }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                  Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
        }

        /// <summary>
        /// Override default onNext method.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("DeviceReturnToAuto :: OnNext : Controller or  Controller.Device is Null.", Util.LogType.Application);
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("DeviceReturnToAuto :: OnNext : Wizard is Null.", Util.LogType.Application);
                return;
            }
            /// Clears the Bad Status Read failure Abort on Required Method. 
            Wizard.RemoveAbortMethod(NavigationPage.BadStatusAbortPage);
            // The method ends at the completion page from here in every case, including after a
            // failed mode change.
            Wizard.AddMethodPage(NavigationPage.MethodCompletePage);
            callback();
        }

        /// <summary>
        /// Helper function used to show or hide the Method pages.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled; a missing control, or one of another
            // type, is ignored.
            SOLRELIO.UI.IControl label = Controller.GetControl(name);
            if (label != null)
            {
                Controls.StaticTextBlock static_TextBlock = label as Controls.StaticTextBlock;
                if (static_TextBlock != null)
                {
                    static_TextBlock.Visible = status;
                }
            }
        }
    }
}
