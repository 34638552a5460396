/*
 * Runs a wizard that reads and rewrites the device's CH_SEL_B and CH_SEL_C parameters, moving
 * between pages by the names passed to each callback. The entry flow checks device features and,
 * when the transducer block is in auto mode, records "blockmodeVal" and goes through a page that
 * takes the block out of service first. The options page branches to a Channel B or Channel C
 * page. Each shows the current assignment read from the device and writes the chosen value on
 * Next. Controller objects carry state between pages: "blockmodeVal" decides whether auto mode is
 * restored on exit, and "chanConfigured" tells the success page which channel was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Controls;
using SOLRELIO.Device;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// InputsOutputs flow class
    /// </summary>
    public class InputsOutputsFlow : MethodPage
    {
        /// <summary>
        /// Constructor to expose the flow
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Verifies the required features and passes the name of the first
        /// page of the flow to the callback.
        /// </summary>
        /// <see cref="SOLRELIO.UI.GenericCallback"/>
        public override void GetFlow(GenericCallback callback)
        {
            // Every feature that the routing below asks about is named in this list, along with
            // others, and VerifyFeatureRead answers with a single bool; false sends the flow to
            // CancelPage.
            ReadFeatures features = new ReadFeatures(Controller, _Log);
            List<string> requiredFeatures = new List<string>();
            requiredFeatures.Add("IsDeviceTBAUTO");
            requiredFeatures.Add("IsWriteLockEnabled");
            requiredFeatures.Add("IsAPIEnabled");
            requiredFeatures.Add("IsCMEnabled");
            requiredFeatures.Add("IsGSVCoilEnabled");
            requiredFeatures.Add("IsAPMNetOilEnabled");
            requiredFeatures.Add("IsAPMSingleLiquidEnabled");
            requiredFeatures.Add("IsMeterVerificationFeatureLicensed");
            requiredFeatures.Add("IsEnhancedCoreProcessorConnected");
            requiredFeatures.Add("IsPhysicalWriteLockEnabled");

            // The routing runs inside the delegate, so the first page is chosen only when
            // VerifyFeatureRead calls back, not when GetFlow returns.
            features.VerifyFeatureRead(delegate(bool resultCallBack)
            {
                // With no controller or device the delegate returns without calling callback, so
                // no first page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                if (resultCallBack)
                {
                    // Either write-lock feature takes priority over block mode: with a lock the
                    // flow goes straight to WriteLockEnabledFlowPage and no out-of-service switch
                    // is attempted.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") ||
                        Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                        {
                            // Marks that the block started in auto so later pages know to restore
                            // it; the options and success pages only test whether this object is
                            // null, never its value.
                            Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                            callback("EnableOOSPage");
                        }
                        else
                        {
                            // Block not in auto: the out-of-service step is skipped and
                            // blockmodeVal is not set here, so exiting later goes straight to
                            // MethodCompletePage.
                            callback("InputsOutputsOptionsPage");
                        }
                    }
                }
                else
                {
                    _Log.Error("InputsOutputsFlow :: GetFlow : Features are not enabled.");
                    callback("CancelPage");
                }
            }, requiredFeatures);
        }
    }/* End of IO Flow */

    /// <summary>
    /// Request for Out of Service mode page class 
    /// </summary>
    public class InputsOutputsEnableOOS : MethodPage
    {
        /// <summary>
        /// Logger variable
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Constructor for InputsOutputsEnableOOS
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsEnableOOS(ILogger logger)
            : base(logger)
        {
            // The constructor's logger is kept in its own field because ChangeBlockModeStatus is
            // constructed with it in OnNext.
            _Logger = logger;
        }

        /// <summary>
        /// This method is called when user clicks the Next button on wizard. 
        /// All the corresponding business logic of a method should be written 
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device, callback is never called and the wizard gets no next
            // page.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            
            // The action buttons are disabled while the asynchronous mode change runs, and nothing
            // in this method re-enables them.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ChangeBlockModeStatus bloackModeObject = new ChangeBlockModeStatus(Controller, _Logger);
            if (bloackModeObject != null)
            {
                // ChangeToOOSMode receives the transducer block's target and actual parameter
                // names, taken from the enum descriptions, and reports success as a single bool.
                bloackModeObject.ChangeToOOSMode((bool resultCallback) =>
                {
                    // On failure no abort method is registered and the flow is sent to
                    // NotAbleToSetOOSPage instead of the options page.
                    if (!resultCallback)
                    {
                        _Log.Error("ChannelCEnableOOS :: OnNext :  Failed to write Device TB target value");
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }
                    // ReturnDTBToAutoMode is registered only after a successful switch. The
                    // options and success pages remove it again just before they restore auto mode
                    // themselves.
                    Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);
                    Wizard.AddMethodPage("InputsOutputsOptionsPage");
                    callback();
                    return;
                }, DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription().ToString());
            }
        }
    } /*End of IOEnableOOS class*/
    


    /// <summary>
    /// To do inputs outputs Channel options class
    /// </summary>
    public class InputsOutputsOptions : MethodPage
    {
        /// <summary>
        /// Logger variable
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Constructor for InputsOutputsOptions
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsOptions(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Enables the widgets and the Next button. This page is reached from the entry flow, from
        /// the out-of-service page, and again from the success page's Yes branch.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// This method is called when user clicks the Next button on wizard. 
        /// All the corresponding business logic of a method should be written 
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Created up front but used only on the Exit branch when blockmodeVal is set.
            ChangeBlockModeStatus bloackModeObject = new ChangeBlockModeStatus(Controller, _Logger);

            // These three items are the page's choices. Each counts as selected only when its
            // UserValue text is exactly "True".
            DataItem channelB = Controller.GetItem("ChannelB");
            DataItem channelC = Controller.GetItem("ChannelC");
            DataItem exit = Controller.GetItem("Exit");

            // The checks run in the order B, C, Exit, so if more than one reads True the first one
            // wins. If none does, the final else sends the flow to CancelPage.
            if (channelB != null && channelB.UserValue != null && channelB.UserValue.ToString() == "True")
            {
                Wizard.AddMethodPage("ChannelBOptionsPage");
                callback();
            }
            else if (channelC != null && channelC.UserValue != null && channelC.UserValue.ToString() == "True")
            {
                Wizard.AddMethodPage("ChannelCOptionsPage");
                callback();
            }
            else if (exit != null && exit.UserValue != null && exit.UserValue.ToString() == "True")
            {
                // A null blockmodeVal means the flow never took the block out of auto, so there is
                // nothing to restore and the method completes directly.
                object isProgressOn = Controller.GetObject("blockmodeVal");
                if (isProgressOn == null)
                {
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }
                if (bloackModeObject != null)
                {
                    // Swaps which layout is visible before the asynchronous switch back to auto
                    // starts.
                    HideOrShowControl("Layout3", false);
                    HideOrShowControl("Layout4", true);
                    // Removed before ChangeToAutoServiceMode starts, so it stays unregistered even
                    // when the switch fails and the flow goes to NotAbleToSetAutoPage.
                    Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                    bloackModeObject.ChangeToAutoServiceMode((bool resultCallback) =>
                    {
                        // The result arrives asynchronously, so the controller and wizard are
                        // checked again before a page is added.
                        if (Controller == null || Wizard == null)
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
                        return;
                    }, DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription().ToString());
                }
            }
            else
            {
                // Reached when no choice reads True.
                Wizard.AddMethodPage("CancelPage");
                callback();
            }
        }/*End of OnNext*/

        /// <summary>
        /// Method to hide or show widgets
        /// </summary>
        /// <param name="name">Name of widget</param>
        /// <param name="status">Status of widget</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Looks the control up by name through the controller and sets Visible to status. A
            // name that does not resolve changes nothing and logs nothing.
            IControl imageControl = Controller.GetControl(name);
            if (imageControl != null)
            {
                IControl imageWidget = imageControl;
                if (imageWidget != null)
                {
                    imageWidget.Visible = status;
                }
            }
        }
    }/*End of IOOptions class*/


    /// <summary>
    /// To do inputs outputs Channel C options class 
    /// </summary>
    public class InputsOutputsChanCOptions : MethodPage 
    { 
        /// <summary>
        /// Constructor for InputsOutputsChanCOptions 
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsChanCOptions(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Only Back is offered until the current assignment has been read and shown. Next is
        /// enabled inside the read callback, so any failure along the way leaves the user with Back
        /// alone.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            // Reads the single CH_SEL_C parameter online within the controller's current session.
            ItemCollection paraIdentifierC = new ItemCollection();
            paraIdentifierC.Add(new Item("CH_SEL_C"));

            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, paraIdentifierC, (SOLRELIO.Client.ReadResponse readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // Each failure below logs and returns, so the label stays unchanged and the
                // widgets and Next are never enabled.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("InputsOutputsChanCOptions :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("InputsOutputsChanCOptions :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                    return;
                }
                // Picks the result by name rather than by position; if CH_SEL_C is absent,
                // FirstOrDefault yields null and the page stops here.
                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "CH_SEL_C").FirstOrDefault();
                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("InputsOutputsChanCOptions :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                    return;
                }
                // A non-null ProcessAbort object leaves the page unconfigured, and Next is never
                // enabled. Nothing on these pages sets that object.
                object isProgressOn = Controller.GetObject("ProcessAbort");
                if (isProgressOn == null)
                {
                    // The raw value becomes text in two lookups: the device configuration maps the
                    // parameter name and value to an enum label, and the resource provider maps
                    // that label to the display string. An empty result stops the page.
                    string chanCOptions = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                    if (string.IsNullOrEmpty(chanCOptions))
                    {
                        _Log.Error("InputsOutputsChanCOptions :: Enter : string is Null.");
                        return;
                    }
                    // For example, a resolved string X gives the label: Current 'Channel C'
                    // assignment is 'X'.
                    string channelCOptionString = string.Format("Current 'Channel C' assignment is '{0}'.", chanCOptions);
                    IControl channelCOptionDisplayControl = Controller.GetControl("CurrentChannelOption");
                    if (channelCOptionDisplayControl == null)
                    {
                        _Log.Error("InputsOutputsChanCOptions :: Enter : Failed to get the control");
                        return;
                    }
                    // The as-cast yields null for a control of another type. In that case the text
                    // is skipped, but the widgets and Next are still enabled.
                    StaticTextBlock channelCOptionDisplayWidget = channelCOptionDisplayControl as StaticTextBlock;
                    if (channelCOptionDisplayWidget != null && !string.IsNullOrEmpty(channelCOptionString))
                    {
                        channelCOptionDisplayWidget.SetLabelText(channelCOptionString);
                    }
                    
                    Wizard.IsWidgetEnabled = true;
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
                else
                {
                    return;
                }
            });
        }

        /// <summary>
        /// This method is called when user clicks the Next button on wizard. 
        /// All the corresponding business logic of a method should be written 
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // Starts at 0 and is overwritten by each option that reads True, in the order
            // FreqOutput, DisOutput, NoneOutput. The last match wins: with NoneOutput set the
            // value is 6 whatever the others say, and with none set, 0 is written.
            Int16 channelCUserVal = 0;

            DataItem freqOptionOutput = Controller.GetItem("FreqOutput");
            if (freqOptionOutput != null && freqOptionOutput.UserValue != null && freqOptionOutput.UserValue.ToString() == "True")
            {
                channelCUserVal = 1;
            }

            freqOptionOutput = Controller.GetItem("DisOutput");
            if (freqOptionOutput != null && freqOptionOutput.UserValue != null && freqOptionOutput.UserValue.ToString() == "True")
            {
                channelCUserVal = 11;
            }

            freqOptionOutput = Controller.GetItem("NoneOutput");
            if (freqOptionOutput != null && freqOptionOutput.UserValue != null && freqOptionOutput.UserValue.ToString() == "True")
            {
                channelCUserVal = 6;
            }

            // Widgets are disabled for the write, and no path in the write callback re-enables
            // them.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("CH_SEL_C", channelCUserVal));
            // High-priority online write of the single CH_SEL_C value. Success is judged by the
            // overall response status, not by the individual item result.
            Controller.WriteAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Online }, itemValueCollection,
                    (SOLRELIO.Client.WriteResponse writeResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                        {
                            return;
                        }
                        // A null response logs and returns without calling callback, so the wizard
                        // gets no next page.
                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("InputsOutputsChanCOptions :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                            return;
                        }

                        // A failed write sends the flow to AbortPage and skips clearing the queued
                        // pages.
                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            _Log.Error(string.Format("InputsOutputsChanCOptions :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                            Wizard.AddMethodPage("AbortPage");
                            callback();
                            return;
                        }
                        // Pages queued earlier are cleared before the next page is chosen, so only
                        // the page added below follows.
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            return;
                        }
                        // The FreqOutput and DisOutput values, 1 and 11, continue to
                        // ChannelCAssignmentPage; 6 or 0 goes to ConfigurationSuccessful.
                        // chanConfigured is not set on this path, so the success page reports
                        // channel C.
                        if (channelCUserVal == 1 || channelCUserVal == 11)
                        {
                            Wizard.AddMethodPage("ChannelCAssignmentPage");
                            callback();
                        }
                        else
                        {
                            Wizard.AddMethodPage("ConfigurationSuccessful");
                            callback();
                        }

                    });
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
        }
    }/*End of IOChannelCOptions class*/


    /// <summary>
    /// To do inputs outputs Channel B options class
    /// </summary>
    public class InputsOutputsChanBOptions : MethodPage
    {
        /// <summary>
        /// Constructor for InputsOutputsChanBOptions
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsChanBOptions(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Same read-and-display sequence as the Channel C page, applied to CH_SEL_B. Back is the
        /// only button until the label has been set.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            ItemCollection paraIdentifierB = new ItemCollection();
            paraIdentifierB.Add(new Item("CH_SEL_B"));

            // The read callback repeats each Channel C check: null response, error status, missing
            // result, ProcessAbort and an empty display string all return with Next still
            // disabled.
            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, paraIdentifierB, (SOLRELIO.Client.ReadResponse readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
            if (readResponse == null || readResponse.ResultCollection == null)
            {
                _Log.Error("InputsOutputsChanBOptions :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                return;
            }
            if (StatusCode.IsError(readResponse.Status))
            {
                _Log.Error(string.Format("InputsOutputsChanBOptions :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                return;
            }
            // Matched by name; a missing CH_SEL_B result stops the page before any text is shown.
            ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "CH_SEL_B").FirstOrDefault();
            if (itemValueResult == null || itemValueResult.Value == null)
            {
                _Log.Error("InputsOutputsChanBOptions :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                return;
            }
            // A non-null ProcessAbort leaves the label and buttons untouched.
            object isProgressOn = Controller.GetObject("ProcessAbort");
            if (isProgressOn == null)
            {
                string chanBOptions = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                if (string.IsNullOrEmpty(chanBOptions))
                {
                    _Log.Error("InputsOutputsChanBOptions :: Enter : string is Null.");
                    return;
                }
                string channelBOptionString = string.Format("Current 'Channel B' assignment is '{0}'.", chanBOptions);
                IControl channelBOptionDisplayControl = Controller.GetControl("CurrentChannelOption");
                if (channelBOptionDisplayControl == null)
                {
                    _Log.Error("InputsOutputsChanBOptions :: Enter : Failed to get the control");
                    return;
                }
                StaticTextBlock channelBOptionDisplayWidget = channelBOptionDisplayControl as StaticTextBlock;
                if (channelBOptionDisplayWidget != null && !string.IsNullOrEmpty(channelBOptionString))
                {
                    channelBOptionDisplayWidget.SetLabelText(channelBOptionString);
                }

                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            }
            else
            {
                return;
            }
            });
        }/*End of Enter*/

        /// <summary>
        /// This method is called when user clicks the Next button on wizard.
        /// All the corresponding business logic of a method should be written 
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // Unlike the Channel C page, which tests several option items, this page reads one
            // item and parses it as a bool. A missing item or value returns without calling
            // callback.
            DataItem maFreqOutput = Controller.GetItem("maOutput");
            if (maFreqOutput == null || maFreqOutput.UserValue == null)
            {
                _Log.Error("InputsOutputsChanBOptions :: OnNext : outputItem or  outputItem.UserValue is Null.");
                return;
            }
            bool outChoice = false;
            // bool.TryParse accepts "True" or "False" in any letter case. Any other text logs and
            // returns, so the wizard gets no next page.
            if (!bool.TryParse(maFreqOutput.UserValue.ToString(), out outChoice))
            {
                _Log.Error(string.Format("InputsOutputsChanBOptions :: OnNext : Failed to TryParse the object {0}.", maFreqOutput.UserValue));
                return;
            }

            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // One choice decides the value: maOutput true writes 3, false writes 6.
            itemValueCollection.Add(new ItemValue("CH_SEL_B", outChoice ? 3 : 6));
            Controller.WriteAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Online }, itemValueCollection,
                    (SOLRELIO.Client.WriteResponse writeResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                        {
                            return;
                        }
                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("InputsOutputsChanBOptions :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                            return;
                        }

                        // A failed write goes to AbortPage and leaves chanConfigured unset.
                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            _Log.Error(string.Format("InputsOutputsChanBOptions :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                            Wizard.AddMethodPage("AbortPage");
                            callback();
                            return;
                        }
                        // Queued pages are cleared so the page chosen below is the next one shown.
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            return;
                        }
                        // Only the 6 path sets chanConfigured to 1, which the success page reads
                        // to report channel B. The 3 path goes on to ChannelBAssignmentPage
                        // instead.
                        if (outChoice)
                        {
                            Wizard.AddMethodPage("ChannelBAssignmentPage");
                        }
                        else
                        {
                            Controller.SetObject("chanConfigured", 1);
                            Wizard.AddMethodPage("ConfigurationSuccessful");
                        }
                        // Called once for both branches, after the page has been added.
                        callback();
                        return;
                    });
        }
    }/*End of IOChannelBOptions class*/

    /// <summary>
    /// To do configuration success after Inputs Outputs Channel B options 
    /// </summary>
    public class InputsOutputsConfigurationSuccess : MethodPage
    {
        /// <summary>
        /// Variable to hold channel value b or c changes
        /// </summary>
        object chanVal;

        /// <summary>
        /// Logger variable
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Constructor for InputsOutputsConfigurationSuccess
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public InputsOutputsConfigurationSuccess(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Builds the completion message from a resource string and the channel letter, then clears
        /// the channel marker so it is used only once.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Back);
            // A missing control, a control of another type, or an empty resource string each log
            // and return, leaving only Back enabled.
            IControl control = Controller.GetControl("ConfigurationComplete");
            if (control == null)
            {
                _Log.Error("InputsOutputsConfigurationSuccess :: Enter : Failed to get the control");
                return;
            }
            StaticTextBlock displayWidget = control as StaticTextBlock;
            if (displayWidget == null)
            {
                _Log.Error("InputsOutputsConfigurationSuccess :: Enter : Failed to typeCast the icontrol to StaticTextBlock");
                return;
            }
            // channel_last_cont_msg is used as a format string whose first argument is the channel
            // letter.
            string chanString = Controller.ResourceProvider.GetString("channel_last_cont_msg");
            if (string.IsNullOrEmpty(chanString))
            {
                _Log.Error("InputsOutputsConfigurationSuccess :: Enter : chanString is Null");
                return;
            }
            // Any non-null chanConfigured, which the Channel B page sets, selects "B"; null
            // selects "C". Example: after CH_SEL_B is written as 6, chanConfigured is 1 and the
            // text names channel B.
            chanVal = Controller.GetObject("chanConfigured");
            chanString = chanVal != null ? string.Format(chanString, "B") : string.Format(chanString, "C");
            if (!string.IsNullOrEmpty(chanString))
            {
                displayWidget.SetLabelText(chanString);
            }
            Wizard.IsWidgetEnabled = true;
            // Cleared after use so that a later pass through the Channel C page is not reported as
            // channel B.
            Controller.SetObject("chanConfigured", null);
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }/*End of Enter*/

        /// <summary>
        /// This method is called when user clicks the Next button on wizard.
        /// All the corresponding business logic of a method should be written 
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // Yes returns to the options page for another channel, with the queue cleared first.
            // blockmodeVal and the abort method stay in place, so auto mode is restored only on
            // the final exit.
            DataItem item = Controller.GetItem("btn_Yes");
            if (item != null && item.UserValue != null && item.UserValue.ToString() == "True")
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsConfigurationSuccess :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage("InputsOutputsOptionsPage");
                callback();
                return;
            }
            // Same rule as the options page's Exit: without blockmodeVal the block was never taken
            // out of auto, so the method completes directly.
            object isProgressOn = Controller.GetObject("blockmodeVal");
            if (isProgressOn == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }
            // Constructed only on the restore path, with the logger kept from the constructor.
            ChangeBlockModeStatus bloackModeObject = new ChangeBlockModeStatus(Controller, _Logger);
            if (bloackModeObject != null)
            {
                // Swaps the visible layout while the switch back to auto runs; the layout names
                // differ from those on the options page.
                HideOrShowControl("Layout2", false);
                HideOrShowControl("Layout3", true);
                // Unregistered before the switch starts, so a failed restore leads to
                // NotAbleToSetAutoPage with no abort method left registered.
                Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                bloackModeObject.ChangeToAutoServiceMode((bool resultCallback) =>
                {
                    // The switch reports asynchronously, so the controller and wizard are checked
                    // again before choosing MethodCompletePage or NotAbleToSetAutoPage.
                    if (Controller == null || Wizard == null)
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
                    return;
                }, DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription().ToString());
            }
        }/*End of OnNext*/

        /// <summary>
        /// Method to hide or show widgets
        /// </summary>
        /// <param name="name">Name of widget</param>
        /// <param name="status">Status of widget</param>
        private void HideOrShowControl(string name, bool status)
        {
            // A control that is missing is ignored, so a wrong name fails silently.
            IControl imageControl = Controller.GetControl(name);
            if (imageControl != null)
            {
                IControl imageWidget = imageControl;
                if (imageWidget != null)
                {
                    imageWidget.Visible = status;
                }
            }
        }
    }/*End of IOConfigurationSuccess*/
}
