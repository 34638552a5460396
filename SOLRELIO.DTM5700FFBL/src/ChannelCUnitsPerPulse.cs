/*
 * Writes the units-per-pulse value from FO_UNITS_PER_PULSE to the device and finishes the method,
 * first returning the block to auto mode when a blockmodeVal object is stored. OnNext aborts on
 * invalid hot items, captures the block-mode flag before the online write, and decides the next
 * page inside the write callback. An error status leads to the abort page, while a missing
 * response only logs and loads no page.
 */
using System.Windows;
using System.Windows.Controls;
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
    public class ChannelCUnitsPerPulse : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus in OnNext.
        /// </summary>
        private ILogger _Logger;

        #region Constructors

        /// <summary>
        /// Construct a Pulse Output Units per pulse Method
        /// </summary>
        /// <param name="logger"></param>
        public ChannelCUnitsPerPulse(ILogger logger) :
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
         
            // Invalid hot items clear all queued pages and load only the abort page, before
            // anything is written.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }
            // Captured before the write; the callback branches on this value, not on one read when
            // the response arrives.
            object findBlockVal = Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            DataItem pulsesPerUnitItem = Controller.GetItem("FO_UNITS_PER_PULSE");
            // A missing item or value logs and returns before the widget is disabled, so the
            // wizard stays on this page.
            if (pulsesPerUnitItem == null || pulsesPerUnitItem.UserValue == null)
            {
                _Log.Error("ChannelCUnitsPerPulse :: OnNext : pulsesPerUnitItem or  pulsesPerUnitItem.UserValue is Null.",
                LogType.FileOnly);
                return;
            }
            // From here on the widget stays disabled; this class never re-enables it.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValue = new ItemValueCollection();
            itemValue.Add(new ItemValue("FO_UNITS_PER_PULSE", pulsesPerUnitItem.UserValue));
            Controller.WriteAsync(new OperationContext()
                {Priority = Priorities.Normal, OperationMode = OperationMode.Online}, itemValue,
                (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // Unlike an error status, a missing response returns without calling callback,
                    // so the wizard doesn't move and the widget stays disabled.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error(
                            "ChannelCUnitsPerPulse :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.",
                            LogType.FileOnly);
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(
                            string.Format("ChannelCUnitsPerPulse :: OnNext : Write is Failed, Response code : {0}",
                                          writeResponse.Status.Code), LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }
                    // No stored blockmodeVal means the method completes right after the write,
                    // without a mode change.
                    if (findBlockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                    }
                    else
                    {
                        if (changeBlockMode != null)
                        {
                            // Layout4 replaces Layout1 on screen, and the ReturnDTBToAutoMode
                            // abort action is removed before the change to auto mode starts.
                            HideOrShowControl("Layout1", false);
                            HideOrShowControl("Layout4", true);
                            Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                            // Passes the enum descriptions of DeviceTBTargetParam and
                            // DeviceTBActualParam; the bool result picks MethodCompletePage or
                            // NotAbleToSetAutoPage.
                            changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                            {
                                // Both objects are checked again in this nested callback.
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
                });
        }
        /// <summary>
        /// Sets visibility of a named layout, reached as IControl; a missing control is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Controller is not checked here; the only caller runs after the write callback has
            // confirmed it.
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
