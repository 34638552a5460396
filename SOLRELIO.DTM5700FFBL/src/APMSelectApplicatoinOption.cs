/*
 * Handles the wizard step where the user picks the APM application. Enter reads PAO_FLUID_TYPE
 * online and shows the current application, as a localized label, in the CurrentAPMOption text
 * block before enabling Next. OnNext reads the parameter again, maps the selected option button to
 * a new code, queues the matching flow page and writes that code back to PAO_FLUID_TYPE. A failed
 * write replaces the queued pages with BadStatusAbortPage. Both steps run in nested asynchronous
 * callbacks, so the wizard only advances when the final callback is invoked.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- 5700-FF-APM-Select-Application-Option
    /*
    EDD Methods addressed in this class are:
    Method: Select Application Option
     */
    public class APMSelectApplicatoinOption : MethodPage
    {
        public APMSelectApplicatoinOption(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Buttons stay disabled until the read, the lookup and the label update finish; every
        /// early return in the callback leaves Next disabled.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APMSelectApplicatoinOption :: Enter :  Controller or Device is returning Null.", LogType.ExceptionLog);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ItemCollection items = new ItemCollection { new Item("PAO_FLUID_TYPE") };
            // The read is tied to the controller session in Online mode, and its result comes back
            // in a callback where Controller and Wizard are checked again.
            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, items, (readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter :  Controller or Wizard is returning Null.", LogType.ExceptionLog);
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.ExceptionLog);
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("APMSelectApplicatoinOption :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.ExceptionLog);
                    return;
                }

                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "PAO_FLUID_TYPE").FirstOrDefault();

                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.ExceptionLog);
                    return;
                }

                // The raw value is mapped to its enumeration label by the device configuration and
                // then localized; an empty result logs and stops, leaving Next disabled.
                string FluidType = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                if (string.IsNullOrEmpty(FluidType))
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : string is Null.", LogType.ExceptionLog);
                    return;
                }
                // Unlike the enable page, this wording does not depend on the raw value.
                string displayText = string.Format("Current device application is '{0}.'", FluidType);

                IControl objLabel = Controller.GetControl("CurrentAPMOption");
                if (objLabel == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : Failed to get the control", LogType.ExceptionLog);
                    return;
                }
                StaticTextBlock _lblAPMApp = objLabel as StaticTextBlock;
                if (_lblAPMApp != null)
                {
                    if (!string.IsNullOrEmpty(displayText))
                    {
                        _lblAPMApp.SetLabelText(displayText);
                    }
                }

                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });

        }

        /// <summary>
        /// If the read returns nothing, its value is null, its status is an error or it is not a
        /// ushort, nothing is written and the callback is not called. On those paths the wizard
        /// does not advance.
        /// </summary>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            ItemCollection items = new ItemCollection { new Item("PAO_FLUID_TYPE") };
            Controller.ReadAsync(new OperationContext() { Priority=Priorities.Normal, OperationMode = OperationMode.Online }, items, (readresponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: OnNext : Controller or  Wizard is Null.", LogType.ExceptionLog);
                    return;
                }
                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: OnNext : readresponse or  readresponse.ResultCollection is Null.", LogType.ExceptionLog);
                    return;
                }

                // The indexer looks the result up by name; the value is checked here before the
                // read status is tested.
                if (readresponse.ResultCollection["PAO_FLUID_TYPE"].Value == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: OnNext : readresponse or  readresponse.ResultCollection is Null.", LogType.ExceptionLog);
                    return;
                }

                if (StatusCode.IsError(readresponse.Status))
                {
                    _Log.Error(string.Format("APMSelectApplicatoinOption :: MatrixResult : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.ExceptionLog);
                    return;
                }

                // enumVal starts as the device's current code, so if no option button applies, the
                // same value is written back unchanged. For example, a read value of "2" with only
                // Gas with Liquid selected ends as 3. Text that is not a number from 0 to 65535,
                // such as "-1", fails TryParse.
                ushort enumVal = 0;
                if (!ushort.TryParse(readresponse.ResultCollection["PAO_FLUID_TYPE"].Value.ToString(), out enumVal))
                {
                    _Log.Error(string.Format("APMSelectApplicatoinOption :: OnNext : Failed to Convert the Value {0}", readresponse.ResultCollection["PAO_FLUID_TYPE"].Value), LogType.ExceptionLog);
                    return;
                }



                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: OnNext: Returning Null", LogType.ExceptionLog);
                    return;
                }
                // The button checks are separate if blocks, not a chain: each selected button
                // queues its own page, and the last assignment to enumVal in this order wins.
                // Disable gives 0, Liquid with gas 1, Net oil 2 and Gas with liquid 3.
                var objDisable = Controller.GetItem("Disable_btn");
                if (objDisable != null)
                {
                    if (objDisable.UserValue != null && Convert.ToString(objDisable.UserValue) == "True")
                    {

                        enumVal = 0;
                        Wizard.AddMethodPage("APMisDisabledFlowPage");
                    }
                }

                // With the GSV coil enabled, Liquid with gas and Net oil only queue the GSV page
                // and leave enumVal at the value read. The write below then does not change the
                // application.
                var objLiqgas = Controller.GetItem("Liquidwitgas_btn");
                if (objLiqgas != null)
                {
                    if (objLiqgas.UserValue != null && Convert.ToString(objLiqgas.UserValue) == "True" && Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
                        Wizard.AddMethodPage("APM_GSVEnabledFlowPage");
                    }
                }

                var objDisab = Controller.GetItem("Liquidwitgas_btn");
                if (objDisab != null)
                {
                    if (objDisab.UserValue != null && Convert.ToString(objDisab.UserValue) == "True" && !Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
                        enumVal = 1;
                        Wizard.AddMethodPage("APMLiqwitGasEnableFlowPage");
                    }
                }

                var objNet = Controller.GetItem("NetOil_btn");
                if (objNet != null)
                {
                    if (objNet.UserValue != null && Convert.ToString(objNet.UserValue) == "True" && Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
                        Wizard.AddMethodPage("APM_GSVEnabledFlowPage");
                    }
                }

                var objNetOil = Controller.GetItem("NetOil_btn");
                if (objNetOil != null)
                {
                    if (objNetOil.UserValue != null && Convert.ToString(objNetOil.UserValue) == "True" && !Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
                        enumVal = 2;
                        Wizard.AddMethodPage("APMNetOilEnabledFlowPage");
                    }
                }

                var objGaswith = Controller.GetItem("GaswitLiquid_btn");
                if (objGaswith != null)
                {
                    if (objGaswith.UserValue != null && Convert.ToString(objGaswith.UserValue) == "True")
                    {
                        enumVal = 3;
                        Wizard.AddMethodPage("APMGaswitLiquidEnableFlowPage");

                    }
                }

                // The write is issued whatever pages were queued, including the GSV case where the
                // value is unchanged.
                ItemValueCollection values = new ItemValueCollection
                {
                    new ItemValue ("PAO_FLUID_TYPE",enumVal)
                };
                // The pages queued above stay in place on success; only a write error clears them
                // in favour of the abort page.
                Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, values, (writeresponse) =>
               {
                   if (Controller == null || Controller.Device == null)
                   {
                       _Log.Error("APMSelectApplicatoinOption :: OnNext : Returning null", LogType.ExceptionLog);
                       return;
                   }
                   //check for nulls
                   if (writeresponse == null || writeresponse.ResultCollection == null)
                   {
                       _Log.Error("APMSelectApplicatoinOption :: OnNext : writeresponse is Null", LogType.ExceptionLog);
                       return;
                   }
                   // RemoveAllPages drops the flow page queued for the chosen option, so the abort
                   // page is the next one loaded.
                   if (StatusCode.IsError(writeresponse.Status))
                   {
                       _Log.Error(string.Format("APMSelectApplicatoinOption :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.ExceptionLog);
                       Wizard.RemoveAllPages();
                       if (Wizard != null)
                       {
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback();
                       }
                       else
                       {
                           _Log.Error("APMEnableOption :: OnNext : Wizard is null.", LogType.ExceptionLog);
                           return;
                       }
                   }
                   else
                   {
                       _Log.Info("APMSelectApplicatoinOption :: OnNext : write is successfull", LogType.ExceptionLog);
                       callback();
                   }
               });

            });
        }
    }
}
