/*
 * Lets the user edit the Channel B fault settings, check them, write them to the device and then
 * finish the method. Enter reads four items online, copies the device values into the matching
 * data items, sets which layouts are visible and then releases Next. OnNext checks the fault level
 * against a range that depends on the selected fault action. It writes the hot items only if the
 * controller is dirty. If the shared "blockmodeVal" object is set, it returns the transducer block
 * to auto before moving on to the completion page. If the shared "ProcessAbort" object was set
 * earlier, which ReturnDTBToAutoMode does, Enter skips all of its updates after the read.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class ChannelBFaultPage.
    /// This class is implemented to set the Channel B Fault Settings.
    /// </summary> 
    public class ChannelBFaultPage : MethodPage
    {
        #region Constructor

        #region constants
        /// <summary>
        /// Kept so that each ChangeBlockModeStatus helper made in OnNext gets the logger; this
        /// page's own messages go through _Log.
        /// </summary>
        private ILogger _Logger;
        #endregion

        /// <summary>
        /// Initializes a new instance of the ChannelBFaultPage class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ChannelBFaultPage(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        #region override Method(s)

        /// <summary>
        /// This method is overridded method of method page and it is called when the page is entered.
        /// </summary>
        public override void Enter()
        {
            // With no controller nothing can be read, so the page stays in its initial state.
            if (Controller == null)
            {
                return;
            }

            // Next is held back while the read is pending, so the user can't go on with values
            // that were never loaded. It is released after a successful read or in
            // ShowReadFailure.
            Wizard.SetActionButtonState(MethodPageButtonState.BlockNextAndHidePrevious);

            // MAO_FLT_ACT and MAO_FLT_LEV are the two values OnNext checks. MAO_SRC_VAR only
            // decides whether DirectionLayout is shown.
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("MAO_FLT_ACT"));
            readItems.Add(new Item("MAO_FLT_LEV"));
            readItems.Add(new Item("MAO_DIR"));
            readItems.Add(new Item("MAO_SRC_VAR"));

            // The response arrives later on a callback, possibly after the page has been left, so
            // the callback checks its own state again before using it.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, readItems, (readResponse) =>
                {
                    // If Controller or Wizard has gone by the time the response arrives, the
                    // callback drops it silently.
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    // A missing response and an error status are handled the same way: log the
                    // problem, then show the dialog and release Next through ShowReadFailure.
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelBFaultPage :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                        ShowReadFailure();
                        return;
                    }
                    if (StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error(string.Format("ChannelBFaultPage :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                        ShowReadFailure();
                        return;
                    }

                    // "ProcessAbort" is set by ReturnDTBToAutoMode.Enter. While it exists, the
                    // values are not copied and the layouts and buttons are not changed.
                    object abortProcess = Controller.GetObject("ProcessAbort");
                    if (abortProcess == null)
                    {
                        foreach (ItemValueResult itemValueResult in readResponse.ResultCollection)
                        {
                            if (itemValueResult != null && Controller != null)
                            {
                                // Results whose name has no data item are skipped. The others
                                // receive the device value, so later user edits start from what
                                // the device holds.
                                DataItem dataItem = Controller.GetItem(itemValueResult.Name);
                                if (dataItem != null)
                                {
                                    dataItem.SetDeviceValue(itemValueResult);
                                }
                            }
                            // The source variable is checked after its value has been copied,
                            // inside the same pass over the results.
                            if (itemValueResult != null && itemValueResult.Name == "MAO_SRC_VAR")
                            {
                                ushort val;

                                // A value that is not a ushort is logged and ends the callback at
                                // once, before the layout and button updates below.
                                if (!ushort.TryParse(itemValueResult.Value.ToString(), out val))
                                {
                                    _Log.Error(string.Format("ChannelBFaultPage :: Enter : Failed to TryParse the object : {0}", itemValueResult.Value));
                                    return;
                                }
                                // Only the listed source values make DirectionLayout visible. Any
                                // other value, for example 1, leaves its visibility as it was.
                                switch (val)
                                {
                                    case 0:
                                    case 5:
                                    case 16:
                                    case 23:
                                    case 26:
                                    case 29:
                                    case 62:
                                    case 73:
                                    case 75:
                                    case 78:
                                    case 81:
                                        IControl controlObj = Controller.GetControl("DirectionLayout");
                                        if (controlObj != null)
                                        {
                                            IControl control = controlObj;
                                            if (control != null)
                                            {
                                                control.Visible = true;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        // After a successful load, Layout6 is hidden and Layout1, the editing
                        // layout, is shown.
                        HideOrShowControl("Layout6", false);
                        HideOrShowControl("Layout1", true);
                        // The widgets are enabled and Next is released only here, on the success
                        // path.
                        Wizard.IsWidgetEnabled = true;
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }
                });
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to next page.
        /// </summary>
        /// <param name="callback">Callback which contains next page id.</param>   
        public override void OnNext(LoadNextCallback callback)
        {
            // Every failed check in OnNext returns without calling callback, so the wizard stays
            // on this page.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ChannelBFaultPage :: OnNext : Controller or Controller.Device is Null.");
                return;
            }

            // The fault action must be an enum item whose user value parses as a byte. It selects
            // which level range applies below.
            EnumDataItem actItem = Controller.GetItem("MAO_FLT_ACT") as EnumDataItem;
            if (actItem == null || actItem.UserValue == null)
            {
                _Log.Error("ChannelBFaultPage :: OnNext : Validation value is Null.");
                return;
            }
            byte actUserSelVal;
            if (!byte.TryParse(actItem.UserValue.ToString(), out actUserSelVal))
            {
                _Log.Error("ChannelBFaultPage :: OnNext : Validation value is Null.");
                return;
            }

            // The fault level is checked as a float against the range that the action selects.
            var chaVarResult = Controller.GetItem("MAO_FLT_LEV");
            if (chaVarResult == null || chaVarResult.UserValue == null)
            {
                _Log.Error("ChannelBFaultPage :: OnNext : Validation value is Null.");
                return;
            }

            float chaVarVal;

            // An unparsable level gets the same invalid-value dialog as an out-of-range level, and
            // Next is enabled again for another try.
            if (!float.TryParse(chaVarResult.UserValue.ToString(), out chaVarVal))
            {
                _Log.Error("ChannelBFaultPage :: OnNext : Validation value is Null.");
                Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button1, false);
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                return;
            }
            // When the action is 0, the level must be between 21 and 23 inclusive. For example,
            // 22.5 passes and 23.1 shows the dialog.
            if (actUserSelVal == 0)
            {
                if (chaVarVal > 23f || chaVarVal < 21f)
                {
                    Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button1, false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    return;
                }
            }
            else if (actUserSelVal == 1)
            {
                // When the action is 1, the level must be between 1 and 3.6. The float is widened
                // to double for this comparison: 3.6f becomes about 3.5999999, which is below 3.6
                // and so passes. Any other action value skips the range check.
                if (chaVarVal > 3.6 || chaVarVal < 1d)
                {
                    Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button1, false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    return;
                }
            }
            // If any hot item is invalid, the queued pages are cleared and AbortPage comes next.
            // AbortPage then goes to CancelPage or ReturnDTBToAutoMode, depending on
            // "blockmodeVal".
            bool temp = Controller.IsInValidHotItemsExist();
            if (temp == true)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("ChannelBRangePage :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage("AbortPage");
                callback();
                return;
            }
            // The widgets and buttons are locked while the write and the mode change are pending.
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.BlockNextAndHidePrevious);

            // Read before any write starts. A non-null value means the block mode must be returned
            // to auto before the method completes.
            object blockVal = Controller.GetObject("blockmodeVal");
            var genric = new ChangeBlockModeStatus(Controller, _Logger);
            // When nothing is dirty, the write is skipped and the code goes straight to the same
            // completion logic in the else branch.
            if (Controller.IsDirty == true)
            {
                // Only the changed hot items are written, at high priority.
                Controller.WriteHotItemsAsync(Priorities.High, (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    // A missing write response and an error status both route to AbortPage.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelBFaultPage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                        Wizard.AddMethodPage("AbortPage");
                        callback();
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChannelBFaultPage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                        Wizard.AddMethodPage("AbortPage");
                        callback();
                        return;
                    }
                    // With no block mode to restore, the method completes right after a successful
                    // write.
                    if (blockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                    }
                    else
                    {
                        if (genric != null)
                        {
                            // Layout1 is swapped for Layout4 while the mode change runs. The
                            // ReturnDTBToAutoMode abort step is removed because this page now
                            // restores the mode itself.
                            HideOrShowControl("Layout1", false);
                            HideOrShowControl("Layout4", true);
                            Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                            // The target and actual parameter names come from the enum
                            // descriptions. The callback gets true on success, which leads to
                            // MethodCompletePage, and false on failure, which leads to
                            // NotAbleToSetAutoPage.
                            genric.ChangeToAutoServiceMode(
                               delegate(bool resultCallback)
                               {
                                   if (Controller == null || Wizard == null)
                                   {
                                       return;
                                   }
                                   if (resultCallback == true)
                                   {
                                       Wizard.AddMethodPage("MethodCompletePage");
                                       callback();
                                   }
                                   else
                                   {
                                       Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                       callback();
                                   }

                               }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                        }
                    }

                });
            }
            else
            {
                // Same completion path as after a write, used when the controller had nothing
                // dirty to write.
                if (blockVal == null)
                {
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                }
                else
                {
                    if (genric != null)
                    {
                        HideOrShowControl("Layout1", false);
                        HideOrShowControl("Layout4", true);
                        Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                        genric.ChangeToAutoServiceMode(
                           delegate(bool resultCallback)
                           {
                               if (Controller == null || Wizard == null)
                               {
                                   return;
                               }
                               if (resultCallback == true)
                               {
                                   Wizard.AddMethodPage("MethodCompletePage");
                                   callback();
                               }
                               else
                               {
                                   Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                   callback();
                               }

                           }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
            }
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to Previous page.
        /// </summary>
        public override void OnBack()
        {
            // Adds nothing to the base back navigation.
            base.OnBack();
        }
        #endregion
        #region private method(s)

        /// <summary>
        ///  Informs the user that the device read did not succeed and releases the buttons.
        /// </summary>
        private void ShowReadFailure()
        {
            // The dialog is shown only when the device and its resource provider exist. The
            // buttons are released either way, so the user is not left with Next blocked.
            if (Controller.Device != null && Controller.Device.ResourceProvider != null)
            {
                Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button1, false);
            }
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        ///  Show or hide the control 
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="status">control status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // A control that doesn't exist is ignored, so a missing layout name does not stop the
            // page flow.
            IControl controlObj = Controller.GetControl(name);
            if (controlObj != null)
            {
                IControl control = controlObj;
                if (control != null)
                {
                    control.Visible = status;
                }
            }
        }

        #endregion

    }
}
