/*
 * Runs a wizard that reconfigures Channel B on a device through five method pages that hand
 * control to each other by queuing page names with Wizard.AddMethodPage and then calling the page
 * callback. ChannelBFlow reads the device feature flags and picks the first page: a write-lock
 * page, the out-of-service step, the options page or a cancel page. ChannelBEnableOOS switches the
 * transducer block to out of service and registers an abort method that puts it back in auto.
 * ChannelBOptionsPage shows and writes the CH_SEL_B assignment, and ChannelBSourceVariablePage
 * does the same for MAO_SRC_VAR. ChannelBRangePage writes any pending hot items. The pages share
 * state through controller objects: "blockmodeVal" records that the block was in auto, and while
 * "ProcessAbort" is set the read-driven display updates are skipped.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>Channel B Flow Class.
    /// Determines the first page of the Channel B configuration method.
    /// </summary>
    public class ChannelBFlow : MethodPage
    {
        /// <summary>Initializes a new instance of the <see cref="ChannelBFlow" /> class.</summary>
        /// <param name="logger">The SOLRELIO.Util.Logger object.</param>
        public ChannelBFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>Gets the flow.</summary>
        /// <param name="callback">The callback.</param>
        public override void GetFlow(UI.GenericCallback callback)
        {
            // ReadFeatures gets the controller and the log, and the result of the feature read
            // arrives later in the callback passed to VerifyFeatureRead.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            // features to be read from xml
            List<string> featureList = new List<string>();
            featureList.Add("IsDeviceTBAUTO");
            featureList.Add("IsWriteLockEnabled");
            featureList.Add("IsAPIEnabled");
            featureList.Add("IsCMEnabled");
            featureList.Add("IsGSVCoilEnabled");
            featureList.Add("IsAPMNetOilEnabled");
            featureList.Add("IsAPMSingleLiquidEnabled");
            featureList.Add("IsPhysicalWriteLockEnabled");

            // The boolean result tells whether the listed features were read.
            // Device.IsFeatureEnabled is consulted only when it is true; a false result is logged
            // and sends the wizard to CancelPage.
            readFeatures.VerifyFeatureRead(
               new ResultCallback(result =>
               {
                   // If the controller or device has gone by the time the callback runs, this
                   // returns without calling callback, so no next page is chosen.
                   if ((Controller == null) || (Controller.Device == null))
                   {
                       return;
                   }

                   if (result)
                   {
                       // Either write-lock flag is tested before the auto-mode flag, so a locked
                       // device goes to WriteLockEnabledFlowPage even when its transducer block is
                       // in auto.
                       if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                       {
                           callback("WriteLockEnabledFlowPage");
                       }
                       else if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                       {
                           // Storing blockmodeVal marks that the block started in auto.
                           // ChannelBOptionsPage.OnNext later tests this object for null to decide
                           // whether to switch the block back to auto before finishing.
                           Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                           callback("EnableOOSPage");
                       }
                       else
                       {
                          // With neither lock set nor auto mode, the wizard goes straight to the
                          // options page, and blockmodeVal is not set here.
                          callback("ChannelBOptionsPage");
                       }
                   }
                   else
                   {
                       // The failure is written to the log file only, so the user sees just the
                       // cancel page.
                       _Log.Error("ChannelBFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
                       callback("CancelPage");
                   }
               }),
               featureList);
        }
    }

    /// <summary>Channel B Enable OOS Class.
    /// Changes the device transducer block to out of service mode.
    /// </summary>
    public class ChannelBEnableOOS : MethodPage
    {
        /// <summary>ILogger</summary>
        private ILogger _Logger;

        /// <summary>Initializes a new instance of the <see cref="ChannelBEnableOOS" /> class.</summary>
        /// <param name="logger">The SOLRELIO.Util.ILogger object.</param>
        public ChannelBEnableOOS(ILogger logger)
            : base(logger)
        {
            // The logger is kept in its own field because it is handed to ChangeBlockModeStatus
            // below.
            _Logger = logger;
        }

        /// <summary>Call back to Next button click event.</summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            // Returning here never calls callback, so the wizard stays on this page.
            if ((Controller == null) || (Controller.Device == null))
            {
                return;
            }

            // The action buttons are disabled while the block mode change is in flight, so Next
            // cannot be pressed a second time during the write.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);

            // The helper gets the controller and logger. The two string arguments passed below are
            // the enum descriptions of the transducer block target and actual parameters.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
            {
                changeBlockModeStatus.ChangeToOOSMode(new ChangeBlockModeStatus.ResultCallback(resultCallback =>
                {
                    // On failure the NotAbleToSetOOSPage is queued, and callback moves the wizard
                    // onto it.
                    if (!resultCallback)
                    {
                        _Log.Error("ChannelBEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                    }
                    else
                    {
                        // The abort method is registered only after the block really went out of
                        // service, so an abort returns it to auto only when this page changed it.
                        Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);
                        // On success the options page is queued next.
                        Wizard.AddMethodPage("ChannelBOptionsPage");
                        callback();
                    }

                }),
                DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription().ToString());
            }
        }
    }

    /// <summary>Channel B Options Page Class.
    /// Channel B Options Page.
    /// </summary>
    public class ChannelBOptionsPage : MethodPage
    {
        /// <summary>ILogger</summary>
        private ILogger _Logger;

        /// <summary>Initializes a new instance of the <see cref="ChannelBOptionsPage" /> class.</summary>
        /// <param name="logger">The SOLRELIO.Util.ILogger object.</param>
        public ChannelBOptionsPage(ILogger logger)
            : base(logger)
        {
            // The logger is kept for the ChangeBlockModeStatus created in OnNext.
            _Logger = logger;
        }

        /// <summary>Handles the Entered event of the page.</summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }

            // The buttons are set to Next and then disabled. The read callback sets Next again
            // only after the current assignment is shown, so every failed read path leaves the
            // buttons disabled.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);

            ItemCollection items = new ItemCollection();
            items.Add(new Item("CH_SEL_B"));

            // Reads CH_SEL_B online under the controller session. The page stays locked until this
            // callback runs.
            Controller.ReadAsync(
                  new OperationContext
                  {
                      SessionID = Controller.SessionID,
                      OperationMode = OperationMode.Online
                  },
                  items,
                  new DeviceReadCallback(readResponse =>
                  {
                      // The page may have been torn down before the read completes, so the
                      // callback checks the controller and wizard first.
                      if ((Controller == null) || (Wizard == null))
                      {
                          return;
                      }

                      if ((readResponse == null) || (readResponse.ResultCollection == null))
                      {
                          _Log.Error("ChannelBOptionsPage :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                          return;
                      }

                      // An error status is logged with its code, and the page stays disabled.
                      if (StatusCode.IsError(readResponse.Status))
                      {
                          _Log.Error(string.Format("ChannelBOptionsPage :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                          return;
                      }

                      // The result is chosen by item name. FirstOrDefault gives null when the
                      // response has no CH_SEL_B entry.
                      ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "CH_SEL_B").FirstOrDefault();
                      if ((itemValueResult == null) || (itemValueResult.Value == null))
                      {
                          _Log.Error("ChannelBOptionsPage :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                          return;
                      }

                      // When a ProcessAbort object is stored, the display is not updated, and the
                      // widgets and Next button stay disabled.
                      object processAbortObj = Controller.GetObject("ProcessAbort");
                      if (processAbortObj == null)
                      {
                          // The raw value is first mapped to an enum label through the device
                          // configuration, and that label is then looked up in the resource
                          // provider. An empty result stops the update.
                          string enumText = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                          if (string.IsNullOrEmpty(enumText))
                          {
                              _Log.Error("ChannelBOptionsPage :: Enter : string is Null.", LogType.FileOnly);
                              return;
                          }

                          // For a resolved label X, the text becomes: Current 'Channel B'
                          // assignment is 'X.'
                          string currentval = string.Format("Current 'Channel B' assignment is '{0}.'", enumText);
                          IControl control = Controller.GetControl("CurrentChannelOption");

                          if (control == null)
                          {
                              _Log.Error("ChannelBOptionsPage :: Enter : Failed to get the control", LogType.FileOnly);
                              return;
                          }

                          // If the control is not a StaticTextBlock, the text is skipped, but the
                          // page is still enabled below.
                          StaticTextBlock textBlock = control as StaticTextBlock;
                          if (textBlock != null && !string.IsNullOrEmpty(currentval))
                          {
                              textBlock.SetLabelText(currentval);
                          }

                          // The widgets are enabled only after a successful read, so the user
                          // cannot choose an option before the current one is known.
                          Wizard.IsWidgetEnabled = true;

                          Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                      }
                  }));
        }

        /// <summary>Call back to Next button click event.</summary>
        /// <param name="callback">The delegate to be invoked once the operation is done.</param>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // The helper is created before the write so that the write callback can use it to
            // restore auto mode.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            // The maOutput item holds the user's choice. Its user value must parse as a bool
            // through its string form, such as "True" or "False".
            DataItem outputItem = Controller.GetItem("maOutput");
            if ((outputItem == null) || (outputItem.UserValue == null))
            {
                _Log.Error("ChannelBOptionsPage :: OnNext : outputItem or  outputItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            bool status = false;
            // If the value does not parse, the method returns without calling callback, and the
            // wizard does not advance.
            if (!bool.TryParse(outputItem.UserValue.ToString(), out status))
            {
                _Log.Error(string.Format("ChannelBOptionsPage :: OnNext : Failed to TryParse the object {0}.", outputItem.UserValue), LogType.FileOnly);
                return;
            }

            // The widgets are disabled while the write runs, so the user cannot change the
            // selection mid-write.
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection itemValues = new ItemValueCollection();
            // The boolean choice becomes the written value: true writes 3 and false writes 6.
            itemValues.Add(new ItemValue("CH_SEL_B", status ? 3 : 6));

            Controller.WriteAsync(
                 new OperationContext
                 {
                     Priority = Priorities.Normal,
                     OperationMode = OperationMode.Online,
                 },
                 itemValues,
                 new DeviceWriteCallback(writeResponse =>
                 {
                     // As in Enter, the callback checks the controller and wizard first in case
                     // the page has gone.
                     if ((Controller == null) || (Wizard == null))
                     {
                         return;
                     }

                     if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                     {
                         _Log.Error("ChannelBOptionsPage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                         return;
                     }

                     // A failed write sends the wizard to AbortPage. The block then stays in
                     // whatever mode it is in, and any registered abort method is still in place.
                     if (StatusCode.IsError(writeResponse.Status))
                     {
                         _Log.Error(string.Format("ChannelBOptionsPage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);

                         Wizard.AddMethodPage("AbortPage");
                         callback();

                         return;
                     }

                     // A true choice continues to ChannelBAssignmentPage. The block stays out of
                     // service, and the ReturnDTBToAutoMode abort method remains registered.
                     if (status)
                     {
                         Wizard.AddMethodPage("ChannelBAssignmentPage");
                         callback();
                     }
                     else
                     {
                         // A null blockmodeVal means GetFlow did not record auto mode, so there is
                         // nothing to restore and the method completes.
                         object blockmodeVal = Controller.GetObject("blockmodeVal");
                         if (blockmodeVal == null)
                         {
                             Wizard.AddMethodPage("MethodCompletePage");
                             callback();
                         }
                         else if (changeBlockModeStatus != null)
                         {
                             // Layout3 is hidden and Layout4 is shown while the block mode change
                             // runs.
                             HideOrShowControl("Layout3", false);
                             HideOrShowControl("Layout4", true);

                             // The abort method is removed before the explicit restore so that a
                             // later abort does not repeat it. It stays removed even when the
                             // restore fails and NotAbleToSetAutoPage follows.
                             Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                             changeBlockModeStatus.ChangeToAutoServiceMode(new ChangeBlockModeStatus.ResultCallback(resultCallback =>
                             {
                                 if ((Controller == null) || (Wizard == null))
                                 {
                                     return;
                                 }

                                 if (resultCallback)
                                 {
                                     Wizard.AddMethodPage("MethodCompletePage");
                                     callback();
                                 }
                                 else
                                 {
                                     Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                     callback();
                                 }
                             }),
                              DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription().ToString(),
                              DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription().ToString());
                         }
                     }
                 }));
        }

        /// <summary>
        /// Looks up a control by name and sets its visibility. A name with no control is silently
        /// ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl stackControl = control;
                if (stackControl != null)
                {
                    stackControl.Visible = status;
                }
            }
        }
    }

    /// <summary>Channel B Source Variable Page Class.
    /// Channel B mA Output Source Variable Page.
    /// </summary>
    public class ChannelBSourceVariablePage : MethodPage
    {
        /// <summary>Initializes a new instance of the <see cref="ChannelBSourceVariablePage" /> class.</summary>
        /// <param name="logger">The SOLRELIO.Util.ILogger object.</param>
        public ChannelBSourceVariablePage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>Handles the Entered event of the page.</summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }

            // Unlike the options page, the Next state is set without disabling the buttons first.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);

            ItemCollection items = new ItemCollection();
            // Reads only MAO_SRC_VAR, the mA output source variable shown and edited on this page.
            items.Add(new Item("MAO_SRC_VAR"));

            Controller.ReadAsync(
                  new OperationContext
                  {
                      SessionID = Controller.SessionID,
                      OperationMode = OperationMode.Online
                  },
                  items,
                  new DeviceReadCallback(readResponse =>
                  {
                      // As on the options page, the callback checks the controller and wizard
                      // first in case the page has gone.
                      if ((Controller == null) || (Wizard == null))
                      {
                          return;
                      }

                      if ((readResponse == null) || (readResponse.ResultCollection == null))
                      {
                          _Log.Error("ChannelBSourceVariablePage :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                          return;
                      }

                      if (StatusCode.IsError(readResponse.Status))
                      {
                          _Log.Error(string.Format("ChannelBSourceVariablePage :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                          return;
                      }

                      // While a ProcessAbort object is stored, none of the display or data-item
                      // updates below run.
                      object processAbortObj = Controller.GetObject("ProcessAbort");
                      if (processAbortObj == null)
                      {
                          // The result is chosen by item name. FirstOrDefault gives null when the
                          // response has no MAO_SRC_VAR entry.
                          ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "MAO_SRC_VAR").FirstOrDefault();
                          if ((itemValueResult == null) || (itemValueResult.Value == null))
                          {
                              _Log.Error("ChannelBSourceVariablePage :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                              return;
                          }

                          // The enum label is mapped through the device configuration and then
                          // localized. An empty text stops the update before the data items are
                          // refreshed.
                          string enumText = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                          if (string.IsNullOrEmpty(enumText))
                          {
                              _Log.Error("ChannelBSourceVariablePage :: Enter : enumText string is Null.", LogType.FileOnly);
                              return;
                          }

                          // For a resolved label X, the text becomes: 'mA Output Source Variable'
                          // is set to 'X.'
                          string currentval = string.Format("'mA Output Source Variable' is set to '{0}.'", enumText);
                          IControl control = Controller.GetControl("CurrentmA");

                          if (control == null)
                          {
                              _Log.Error("ChannelBSourceVariablePage :: Enter : Failed to get the Control", LogType.FileOnly);
                              return;
                          }

                          StaticTextBlock textBlock = control as StaticTextBlock;
                          if (textBlock != null && !string.IsNullOrEmpty(currentval))
                          {
                              textBlock.SetLabelText(currentval);
                          }

                          // Each read result is pushed into the data item of the same name through
                          // SetDeviceValue. OnNext later takes its value from the UserValue of
                          // that same MAO_SRC_VAR item.
                          DataItem dataItem;
                          foreach (ItemValueResult itemValue in readResponse.ResultCollection)
                          {
                              if ((itemValue != null) && (Controller != null))
                              {
                                  dataItem = Controller.GetItem(itemValue.Name);
                                  if (dataItem != null)
                                  {
                                      dataItem.SetDeviceValue(itemValue);
                                  }
                              }
                          }

                          // The widgets are enabled only after the display and data items are
                          // refreshed.
                          Wizard.IsWidgetEnabled = true;

                          Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                      }
                  }));
        }

        /// <summary>Call back to Next button click event.</summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // The user's selection is read from the data item, and a missing item or value returns
            // without advancing.
            DataItem maSourceItem = Controller.GetItem("MAO_SRC_VAR");
            if ((maSourceItem == null) || (maSourceItem.UserValue == null))
            {
                _Log.Error("ChannelBSourceVariablePage :: OnNext : maSourceItem or  maSourceItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            // The widgets stay disabled during the write and are not re-enabled on any path here.
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection itemValues = new ItemValueCollection();
            // The user value is written back unchanged, with no parsing, unlike the boolean on the
            // options page.
            itemValues.Add(new ItemValue("MAO_SRC_VAR", maSourceItem.UserValue));

            Controller.WriteAsync(
                  new OperationContext
                  {
                      Priority = Priorities.Normal,
                      OperationMode = OperationMode.Online,
                  },
                  itemValues,
                  new DeviceWriteCallback(writeResponse =>
                  {
                      if ((Controller == null) || (Wizard == null))
                      {
                          return;
                      }

                      // A null response is logged and returns without calling callback, so the
                      // wizard does not advance.
                      if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                      {
                          _Log.Error("ChannelBSourceVariablePage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                          return;
                      }

                      // A write error sends the wizard to AbortPage instead of the range page.
                      if (StatusCode.IsError(writeResponse.Status))
                      {
                          _Log.Error(string.Format("ChannelBSourceVariablePage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);

                          Wizard.AddMethodPage("AbortPage");
                          callback();

                          return;
                      }

                      // After a successful write the range page is queued next.
                      Wizard.AddMethodPage("ChannelBRangePage");
                      callback();
                  }));
        }
    }

    /// <summary>Channel B Range Page Class.
    /// Channel B Range Page.
    /// </summary>
    public class ChannelBRangePage : MethodPage
    {
        /// <summary>Initializes a new instance of the <see cref="ChannelBRangePage" /> class.</summary>
        /// <param name="logger">The SOLRELIO.Util.ILogger object.</param>
        public ChannelBRangePage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>Call back to Next button click event.</summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // If any hot item holds an invalid value, the whole method is abandoned: all queued
            // pages are removed and only AbortPage follows.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("ChannelBRangePage :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }

                Wizard.AddMethodPage("AbortPage");
                callback();

                return;
            }

           // The widgets are disabled before any hot-item write starts.
           Wizard.IsWidgetEnabled = false;

            // Hot items are written only when the controller reports pending changes. Otherwise
            // they are just cleared and the wizard advances.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, new DeviceWriteCallback(writeResponse =>
                {
                    if ((Controller == null) || (Wizard == null))
                    {
                        return;
                    }

                    // Unlike the other pages, a null write response here also routes to AbortPage
                    // rather than just returning.
                    if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                    {
                        _Log.Error("ChannelBRangePage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);

                        Wizard.AddMethodPage("AbortPage");
                        callback();

                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChannelBRangePage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);

                        Wizard.AddMethodPage("AbortPage");
                        callback();

                        return;
                    }

                    // Hot items are cleared only after a successful write. Failed writes go to
                    // AbortPage with the hot items still held.
                    Controller.ClearAllHotItems();

                    // No page is queued here, so callback advances to whatever page was already
                    // next in the wizard.
                    callback();
                }));
            }
            else
            {
                Controller.ClearAllHotItems();

                callback();
            }
        }

        /// <summary>Called by the DeviceMethodPageController when the device method wizard user does a previous button press from this page.
        /// This method is called on all pages in the page collection.  Whichever page is set in method wizard's CurrentPage property when this method is
        /// called will become the new CurrentPage.
        /// </summary>
        public override void ReEnter()
        {
            // After the base handling, ChannelBFaultPage is removed so it is no longer queued when
            // the user moves forward again, and the Next state is restored.
            base.ReEnter();
            
            Wizard.RemovePage("ChannelBFaultPage");
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
               
        }
    }
}
