/*
 * Writes the user's pulses-per-unit value to the device and then ends the method, returning the
 * block to auto mode first when a blockmodeVal object is stored. OnNext aborts early on invalid
 * hot items. It reads the block-mode flag and builds a ChangeBlockModeStatus before the write,
 * then makes every later decision in the write callback. A missing response and an error status
 * both lead to the abort page; success leads to the completion page or, if the auto-mode change
 * fails, to NotAbleToSetAutoPage.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChannelCPulsePerUnits : MethodPage
    {
         /// <summary>
         /// Stored to pass to ChangeBlockModeStatus, which is built with the controller and this
         /// logger.
         /// </summary>
         private ILogger _Logger;

        #region Constructors

        /// <summary>
        /// Construct a Pulse Output Pulses per units factor Method
        /// </summary>
        /// <param name="logger"></param>
        public ChannelCPulsePerUnits(ILogger logger) :
            base(logger)
        {
            _Logger = logger;
        }
        #endregion

        #region MethodPage Overrides
       
        /// <summary>
        /// on click of next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;
            
            // Checked before anything is read or written; the abort page then replaces all queued
            // pages.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }
            // Captured before the write, so the branch below uses the value stored when Next was
            // pressed, not when the response arrives.
            object findBlockVal = Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            DataItem pulsesPerUnitItem = Controller.GetItem("FO_PULSES_PER_UNIT");
            // A missing item or value logs and returns without a callback, so the wizard stays on
            // this page with the widget still enabled.
            if (pulsesPerUnitItem == null || pulsesPerUnitItem.UserValue == null)
            {
                _Log.Error("ChannelCPulsePerUnits :: OnNext : pulsesPerUnitItem or  pulsesPerUnitItem.UserValue is Null.",
                LogType.FileOnly);
                return;
            }
            // The widget stays disabled on every path after this; this class never re-enables it.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValue = new ItemValueCollection();
            itemValue.Add(new ItemValue("FO_PULSES_PER_UNIT", pulsesPerUnitItem.UserValue));
            Controller.WriteAsync(new OperationContext()
                { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, itemValue,
                (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // A null response logs and goes to the abort page.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelCPulsePerUnits :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.",
                                   LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChannelCPulsePerUnits :: OnNext : Write is Failed, Response code : {0}",
                                                 writeResponse.Status.Code), LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }                    
                    // Without a stored blockmodeVal, the write alone completes the method.
                    if (findBlockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                    }
                    else
                    {
                        if (changeBlockMode != null )
                        {
                            if (changeBlockMode != null)
                            {
                                // Layout4 is shown and Layout1 hidden while the auto-mode change
                                // runs; the ReturnDTBToAutoMode abort action is removed before it
                                // starts.
                                HideOrShowControl("Layout1", false);
                                HideOrShowControl("Layout4", true);
                                Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                                // The enum descriptions of DeviceTBTargetParam and
                                // DeviceTBActualParam name the two parameters passed; the bool
                                // result alone picks the final page.
                                changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                                    {
                                        // Controller and Wizard are checked again in this nested
                                        // callback before any page is added.
                                        if (Controller == null || Wizard == null)
                                            return;

                                        if (resultCallback)
                                        {
                                            Wizard.AddMethodPage("MethodCompletePage");
                                            callback.Invoke();
                                        }
                                        else
                                        {
                                            Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                            callback.Invoke();
                                        }
                                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                                       EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                                   
                            }
                        }
                    }
                });
        }
        /// <summary>
        /// Sets visibility of a named layout, reached as IControl; a missing control is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Assumes Controller is set, which the write callback checks before calling here.
            IControl control = Controller.GetControl(name);

            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }
        #endregion
    }
}
