/*
 * Writes the chosen APM production type and queues the follow-up page for the fluid option picked
 * in APMFeatureFlow. OnNext clears hot items and queues LiquidWithGasPage and/or NetOilPage from
 * the Liquidwitgas_btn and NetOil_btn items. It then writes PAO_PRODUCTION_TYPE. On success the
 * wizard moves on to the queued pages; a failed write discards them in favour of
 * BadStatusAbortPage.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMProductionTypeFlow
    /// </summary>
    public class APMProductionTypeFlow : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="APMProductionTypeFlow"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMProductionTypeFlow(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// Enter
        /// </summary>
        public override void Enter()
        {
            //// Calling base function  
            base.Enter();
        }

        /// <summary>
        /// OnNext
        /// </summary>
        /// <param name="callback">The Callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                this._Log.Error("APMProductionTypeFlow :: OnNext : Verification value is NULL");
                return;
            }

            if (this.Wizard == null)
            {
                this._Log.Error("APMProductionTypeFlow :: OnNext: wizard is null.");
                return;
            }

            this.Controller.ClearAllHotItems();

            DataItem productiontry = this.Controller.GetItem("Liquidwitgas_btn");
            productiontry = this.Controller.GetItem("Liquidwitgas_btn");
            // The two checks are independent, so if both items were True both pages would be
            // queued, LiquidWithGasPage first.
            if ((productiontry != null) && (productiontry.UserValue != null) && (productiontry.UserValue.ToString() == "True"))
            {
                this.Wizard.AddMethodPage("LiquidWithGasPage");
            }

            productiontry = this.Controller.GetItem("NetOil_btn");
            if ((productiontry != null) && (productiontry.UserValue != null) && (productiontry.UserValue.ToString() == "True"))
            {
                this.Wizard.AddMethodPage("NetOilPage");
            }

            // If the production type item is missing or has no user value, the method returns with
            // the pages already queued but writes nothing and does not invoke the callback.
            EnumDataItem item = this.Controller.GetItem("PAO_PRODUCTION_TYPE") as EnumDataItem;
            if ((item == null) || (item.UserValue == null))
            {
                return;
            }

            ItemValueCollection valueCollection = new ItemValueCollection();
            // The user value is sent as it is, with no mapping to a code as in APMFeatureFlow.
            valueCollection.Add(new ItemValue("PAO_PRODUCTION_TYPE", item.UserValue));

            // Writing to the device
            this.Controller.WriteAsync(
                new OperationContext
                {
                    OperationMode = OperationMode.Online,
                    Priority = Priorities.High
                },
                valueCollection,
                new DeviceWriteCallback(writeresponse =>
                {
                    // The write completes asynchronously, so the controller, device and wizard are
                    // checked again; a null result returns without invoking the callback.
                    if ((this.Controller == null) || (this.Controller.Device == null) || (this.Wizard == null))
                    {
                        this._Log.Error("APMProductionTypeFlow :: OnNext : Returning null");
                        return;
                    }

                    if ((writeresponse == null) || (writeresponse.ResultCollection == null))
                    {
                        this._Log.Error("APMProductionTypeFlow :: OnNext : writeresponse is Null");
                        return;
                    }

                    // RemoveAllPages drops the pages queued above, so after a failed write only
                    // BadStatusAbortPage follows.
                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        this._Log.Error(
                            string.Format("APMFeatureFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code));
                        this.Wizard.RemoveAllPages();
                        if (this.Wizard == null)
                        {
                            this._Log.Error("APMProductionTypeFlow :: OnNext : Wizard is null.");
                            return;
                        }

                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                                callback.Invoke();
                                return;
                    }

                    // No page is added on success; the callback moves the wizard to whatever was
                    // queued above.
                    this._Log.Info("APMProductionTypeFlow :: OnNext : write is successfull");
                    callback.Invoke();
                    return;
                }));
        }
    }
}
