/*
 * Takes the mA output out of its fixed-current and simulation state when the trim is aborted, by
 * writing zero to MAO_FIXED_CURRENT and MAO_SIMULATE. It then shows the outcome by toggling
 * StaticTextBlock labels and setting a single wizard action button. The controller object
 * "blockmodeVal" decides what follows a successful write. When it is null, the method ends as
 * cancelled. When it is set, the transducer block is also returned to auto through
 * ChangeBlockModeStatus. All of this runs inside asynchronous callbacks, and each callback
 * rechecks Controller and Wizard before using them.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class AbortTrimmAOutput : MethodPage
    {
        /// <summary>
        /// This logger is kept so it can be handed to ChangeBlockModeStatus; the page's own log
        /// messages go through _Log.
        /// </summary>
        private ILogger _Logger = null;
        public AbortTrimmAOutput(ILogger logger)
        : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {
            if (Controller == null)
                return;

            // This is read once, before the write. The callbacks use the captured value, so a
            // change to the controller object after Enter has no effect on this run.
            object blockVal = Controller.GetObject("blockmodeVal");

            //Disable Action Buttons
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // Both items go out in one collection and one online, high-priority request.
            Data.ItemValueCollection dataCollection = new Data.ItemValueCollection();
            dataCollection.Add(new Data.ItemValue("MAO_FIXED_CURRENT", 0));
            dataCollection.Add(new Data.ItemValue("MAO_SIMULATE", 0));

            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, Priority = Priorities.High }, dataCollection, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {
                // The page may be gone before the reply arrives; in that case only a log entry is
                // written and the buttons stay disabled.
                if (Controller == null || Wizard == null)
                {
                    _Log.Error("AbortTrimmAOutput : Enter: Controller or Wizard is Null.", LogType.FileOnly);
                    return;
                }

                // A missing response is handled like a failed write: only Cancel is offered.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("AbortTrimmAOutput : Enter: writeResponse or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // On a failed write only Cancel is offered, so the method can still end.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("AbortTrimmAOutput : Enter: Write is Failed. Response Code {0}", writeResponse.Status), LogType.FileOnly);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // The progress label is hidden only after the write has succeeded; on the failure
                // paths above it stays visible.
                HideOrShowControl("AbortmaOutput", false);

                // With no stored block mode there is nothing to restore, so the cancelled message
                // and Finish follow at once.
                if (blockVal == null)
                {
                    HideOrShowControl("MethodCancelled", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
                else
                {
                    HideOrShowControl("ReturnToAutoMode", true);
                    // The "ReturnToAutoMode" label shown just above stays visible until the
                    // mode-change callback replaces it.
                    ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (blockModeStatus != null)
                    {
                        // The two trailing arguments are the descriptions of the target and actual
                        // DeviceBlockConfigParam members. The callback gets true when the change
                        // to auto succeeded.
                        blockModeStatus.ChangeToAutoServiceMode((bool resultCallback) =>
                        {
                            if (Controller == null || Wizard == null)
                            {
                                _Log.Error("AbortTrimmAOutput : ChangeToAutoServiceMode : Controller or Wizard is Null.", LogType.FileOnly);
                                return;
                            }
                            // On failure the user gets Next rather than Finish, with
                            // FailedToReturnAuto shown in place of the progress label.
                            if (!resultCallback)
                            {
                                _Log.Error("AbortTrimmAOutput :: Enter : Failed to write Device TB target value", LogType.FileOnly);
                                HideOrShowControl("ReturnToAutoMode", false);
                                HideOrShowControl("FailedToReturnAuto", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            }
                            else
                            {
                                HideOrShowControl("ReturnToAutoMode", false);
                                HideOrShowControl("MethodCancelled", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
            });
        }

        /// <summary>
        /// Sets the visibility of the named control only when it exists and is a StaticTextBlock; a
        /// missing name or another control type is ignored. Controller is not checked here, so
        /// callers must have it set.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock widgetIcon = control as StaticTextBlock;
                if (widgetIcon != null)
                {
                    widgetIcon.Visible = status;
                }
            }
        }

    }
}
