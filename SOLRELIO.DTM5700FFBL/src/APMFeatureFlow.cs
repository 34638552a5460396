/*
 * Shows the device's current APM fluid type, writes the user's new choice and routes the wizard by
 * that choice. Enter reads PAO_FLUID_TYPE online, turns the raw value into a localized label and
 * puts it in the CurrentAPMOption text. Finish is enabled only when every step succeeds. OnNext
 * maps whichever option item is set to a code and writes it. It then either queues a follow-up
 * page for the chosen type or ends the method, first returning the block to Auto when blockmodeVal
 * shows it started in Auto.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System.Linq;
    using System.Text;

    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMFeatureFlow
    /// </summary>
    public class APMFeatureFlow : MethodPage
    {
       /// <summary>
       /// Logger instance
       /// </summary>
        private ILogger _Logger;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="APMFeatureFlow"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMFeatureFlow(ILogger logger)
            : base(logger)
        {
            this._Logger = logger;
        }

        /// <summary>
        /// Enter method
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            this.Wizard.IsWidgetEnabled = true;
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                this._Log.Error("APMFeatureFlow :: Enter :  Controller or Device is returning Null.");
                return;
            }

            // Next is set and then disabled so the user cannot move on until the read has filled
            // in the current option. Only the success path at the end sets Finish, so any failed
            // check leaves the button disabled.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("PAO_FLUID_TYPE"));

            // The read uses online mode and the controller's session ID. Its result is handled in
            // the callback after Enter has already returned.
            this.Controller.ReadAsync(
                new OperationContext()
                {
                    SessionID = this.Controller.SessionID,
                    OperationMode = OperationMode.Online
                }, 
                readItems,
                readResponse =>
                {
                    // The callback can run after the page has been left, so the controller and
                    // wizard are checked again before use.
                    if ((this.Controller == null) || (this.Wizard == null))
                    {
                        this._Log.Error("APMFeatureFlow :: Enter :  Controller or Wizard is returning Null.");
                        return;
                    }

                    if ((readResponse == null) || (readResponse.ResultCollection == null))
                    {
                        this._Log.Error("APMFeatureFlow :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                        return;
                    }

                    if (StatusCode.IsError(readResponse.Status))
                    {
                        this._Log.Error(string.Format("APMFeatureFlow :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                        return;
                    }

                    // The response is searched by name, not by position. FirstOrDefault yields
                    // null when the item is absent, and the next check turns that into a logged
                    // early return.
                    var itemValueResult = readResponse.ResultCollection.Where(
                        RC => RC.Name == "PAO_FLUID_TYPE").FirstOrDefault();
                    if ((itemValueResult == null) || (itemValueResult.Value == null))
                    {
                        this._Log.Error("APMFeatureFlow :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                        return;
                    }

                    // This takes two steps: the device configuration maps the raw value of
                    // PAO_FLUID_TYPE to its enumeration label, and the resource provider turns
                    // that label into display text. An empty result stops here, so no partial
                    // message is shown.
                    string currentOption = this.Controller.ResourceProvider.GetString(
                        this.Controller.Device.FDADeviceConfiguration.GetEnumLabel(
                        itemValueResult.Name, itemValueResult.Value.ToString()));
                    if (string.IsNullOrEmpty(currentOption))
                    {
                        this._Log.Error("APMFeatureFlow :: Enter : string is Null.");
                        return;
                    }

                    string message = string.Format(
                        "Current device application is '{0}.'", currentOption);
                    IControl displayMessage = this.Controller.GetControl("CurrentAPMOption");
                    if (displayMessage == null)
                    {
                        this._Log.Error("APMFeatureFlow :: Enter : Failed to get the control");
                        return;
                    }

                    // The as cast skips a control of another type without error, but Finish is
                    // still set below.
                    StaticTextBlock messageLabel = displayMessage as StaticTextBlock;
                    if ((messageLabel != null) && (!string.IsNullOrEmpty(message)))
                    {
                        messageLabel.SetLabelText(message); 
                    }

                    this.Wizard.IsWidgetEnabled = true;

                    this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                    return;
                });
        }

        /// <summary>
        /// OnNext method
        /// </summary>
        /// <param name="callback">The callback instance</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                this._Log.Error("APMFeatureFlow :: OnNext : Verification value is NULL");
                return;
            }

            // blockmodeVal is read before the write. APMSetupGetFlow stores ModeAuto in it when
            // the block started in Auto, so null means there is no Auto mode to restore.
            object blockVal = this.Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changestatus = new ChangeBlockModeStatus(this.Controller, this._Logger);
            // The value -1 is written when none of the four option items holds True. The checks
            // run in order and each match overwrites the one before. For example, if NetOil_btn
            // and GaswitLiquid_btn were both True, the code would be 3.
            short apmVal = -1;
            DataItem disableItem = this.Controller.GetItem("Disable_btn");
            // UserValue is compared through its string form, so a boolean true matches "True". A
            // null item or any other value leaves apmVal unchanged.
            if ((disableItem != null) && (disableItem.UserValue != null) && (disableItem.UserValue.ToString() == "True"))
            {
                apmVal = 0;
            }

            disableItem = this.Controller.GetItem("Liquidwitgas_btn");
            if ((disableItem != null) && (disableItem.UserValue != null) && (disableItem.UserValue.ToString() == "True"))
            {
                apmVal = 1;
            }

            disableItem = this.Controller.GetItem("NetOil_btn");
            if ((disableItem != null) && (disableItem.UserValue != null) && (disableItem.UserValue.ToString() == "True"))
            {
                apmVal = 2;
            }

            disableItem = this.Controller.GetItem("GaswitLiquid_btn");
            if ((disableItem != null) && (disableItem.UserValue != null) && (disableItem.UserValue.ToString() == "True"))
            {
                apmVal = 3;
            }

            ItemValueCollection valueCollection = new ItemValueCollection();
            // The code is written with high priority in online mode. Each callback branch that
            // continues queues one page and then invokes the callback; the null checks return
            // without invoking it.
            valueCollection.Add(new ItemValue("PAO_FLUID_TYPE", apmVal));

            // Writing to the device
            this.Controller.WriteAsync(
                new OperationContext
                {
                    OperationMode = OperationMode.Online,
                    Priority = Priorities.High
                },
                valueCollection,
                new DeviceWriteCallback(delegate(WriteResponse writeresponse)
                {
                    if ((this.Controller == null) || (this.Controller.Device == null) || (this.Wizard == null))
                    {
                        this._Log.Error("APMFeatureFlow :: OnNext : Returning null");
                        return;
                    }

                    if ((writeresponse == null) || (writeresponse.ResultCollection == null))
                    {
                        this._Log.Error("APMFeatureFlow :: OnNext : writeresponse is Null");
                        return;
                    }

                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        this._Log.Error(
                            string.Format("APMFeatureFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code));
                        // A failed write leaves the block mode untouched and goes straight to the
                        // abort page.
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    // Codes 1 and 2 share APMProductionTypePage and code 3 gets GasWithLiquidPage;
                    // these branches return without the Auto restore below. Codes 0 and -1 fall
                    // through.
                    if ((apmVal == 1) || (apmVal == 2))
                    {
                        this.Wizard.AddMethodPage("APMProductionTypePage");
                        callback.Invoke();
                        return;
                    }
                    else if (apmVal == 3)
                    {
                        this.Wizard.AddMethodPage("GasWithLiquidPage");
                        callback.Invoke();
                        return;
                    }

                                // With no stored mode the method completes and leaves the block as
                                // it is.
                                if (blockVal == null)
                                {
                                    this.Wizard.AddMethodPage("MethodCompletePage");
                                    callback.Invoke();
                                    return;
                                }

                            if (changestatus != null)
                            {
                                // The layout swap happens before the asynchronous Auto change
                                // starts, so it stays visible while that change is pending.
                                this.HideOrShowControl("Layout1", false);
                                this.HideOrShowControl("Layout4", true);

                                // The change uses the APM target and actual parameter names, and
                                // its bool chooses between MethodCompletePage and
                                // NotAbleToSetAutoPage.
                                changestatus.ChangeToAutoServiceMode(resultCallback =>
                                {
                                    if ((this.Controller == null) || (this.Wizard == null))
                                    {
                                        return;
                                    }

                                    if (resultCallback)
                                    {
                                        this.Wizard.AddMethodPage("MethodCompletePage");
                                        callback.Invoke();
                                        return;
                                    }
                                    else
                                    {
                                        this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                        callback.Invoke();
                                        return;
                                    }

                                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
                            }

                    return;
                }));
        }

        /// <summary>
        /// To Hide Or Show Control
        /// </summary>
        /// <param name="name">Control name</param>
        /// <param name="status">Control status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // This sets Visible on any IControl, not only on StaticTextBlock, so layout controls
            // can be toggled too; an unknown name does nothing.
            IControl control = this.Controller.GetControl(name);

            if (control != null)
            {
                IControl mControl = control;

                if (mControl != null)
                {
                    mControl.Visible = status;
                }
            }
        }
    }
}
