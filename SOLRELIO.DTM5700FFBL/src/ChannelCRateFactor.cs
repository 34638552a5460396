/*
 * Writes the rate factor held in FO_FLOW_FAC to the device and finishes the method, restoring auto
 * mode first when a blockmodeVal object is stored. OnNext aborts on invalid hot items and captures
 * the block-mode flag and a ChangeBlockModeStatus. It then disables the widget and writes online;
 * the write callback chooses among the abort, completion and not-able-to-set-auto pages.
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
    public class ChannelCRateFactor : MethodPage
    {
        /// <summary>
        /// Handed to ChangeBlockModeStatus in OnNext.
        /// </summary>
        private ILogger _Logger;

        #region Constructors

        /// <summary>
        /// Construct a Pulse Output Rate factor Method
        /// </summary>
        /// <param name="logger"></param>
        public ChannelCRateFactor(ILogger logger) :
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

            
            // Invalid hot items end the method before any write: all queued pages are dropped and
            // only the abort page is loaded.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }
          
            // Read before the write starts; the callback uses this captured value even if
            // blockmodeVal changes in the meantime.
            object findBlockVal = Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            DataItem freqRateFactor = Controller.GetItem("FO_FLOW_FAC");
            // A missing item or value returns without a write or callback, leaving the widget
            // enabled and the wizard on this page.
            if (freqRateFactor == null || freqRateFactor.UserValue == null)
            {
                _Log.Error("ChannelCRateFactor :: OnNext : freqRateFactor or  freqRateFactor.UserValue is Null.",
                LogType.FileOnly);
                return;
            }            
            // Disabled for the rest of the step; nothing here enables it again.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValue = new ItemValueCollection();
            itemValue.Add(new ItemValue("FO_FLOW_FAC", freqRateFactor.UserValue));
            Controller.WriteAsync(new OperationContext()
                { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, itemValue,
                (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // A missing response is handled like a failed write: the abort page is
                    // appended and the wizard moves on.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelCRateFactor :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.",
                                   LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChannelCRateFactor :: OnNext : Write is Failed, Response code : {0}",
                                                 writeResponse.Status.Code), LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }                    
                    // No stored blockmodeVal: the write alone completes the method, with no mode
                    // change.
                    if (findBlockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                    }
                    else
                    {
                        if (changeBlockMode != null)
                        {
                            // Layout1 is hidden and Layout4 shown before the mode change, and the
                            // ReturnDTBToAutoMode abort action is removed from the wizard.
                            HideOrShowControl("Layout1", false);
                            HideOrShowControl("Layout4", true);
                            Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                            // Passes the enum descriptions of DeviceTBTargetParam and
                            // DeviceTBActualParam; a true result completes the method, while false
                            // shows NotAbleToSetAutoPage.
                            changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                            {
                                // Both objects are checked again in this nested callback before
                                // any page is added.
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
            // No Controller check here; this is only called after the write callback has confirmed
            // Controller is set.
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
