/*
 * Drives a wizard page that first resets the SIMU_VAR_SEL item to 0 and then, on Next, writes back
 * the waveform choice held in SIMU_VAR_WAVEFORM_SEL and routes to the matching follow-up page.
 * Enter disables the action buttons and sends an online, high-priority write. Only after a
 * successful reply does it run the base page entry through ChangeWindow and enable the widgets.
 * OnNext uses the same write-and-check pattern, then adds one page and calls the wizard callback.
 * The exception is a null reply or a null result collection, where it only logs.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Device;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Control type mass flow
    /// </summary>
    public class ControlTypeMassFlow : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ControlTypeMassFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            // Keeps the supplied logger in _Log, which each error path in both write callbacks
            // uses.
            _Log = logger;
        }

        /// <summary>
        /// Enter method to set null values
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ControlTypeMassFlow :: Enter : Verification value is NULL", LogType.FileOnly);
                return;
            }

            // The buttons are disabled before the write, and this method never re-enables them
            // itself, so a failed write leaves them disabled.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ItemValueCollection itemCollection = new ItemValueCollection();
            itemCollection.Add(new SOLRELIO.Data.ItemValue("SIMU_VAR_SEL", 0));
            // The delegate runs when the device replies, so Controller and Device are checked
            // again inside it before use.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = SOLRELIO.Core.Priorities.High }, itemCollection, new DeviceWriteCallback(delegate(SOLRELIO.Client.WriteResponse writeresponse)
            {
                if ((Controller == null) || (Controller.Device == null))
                {
                    _Log.Error("ControlTypeMassFlow :: Enter : Returning null", LogType.FileOnly);
                    return;
                }

                // check for for Null and a Response code or item failure for any of the writes
                if ((writeresponse == null) || (writeresponse.ResultCollection == null))
                {
                    _Log.Error("ControlTypeMassFlow :: Enter : writeresponse is Null", LogType.FileOnly);
                    return;
                }
                if (SOLRELIO.Common.StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(String.Format("ControlTypeMassFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
                    return;
                }

                // Base page setup runs only after the selector write has been accepted, so any
                // failure path above skips it.
                ChangeWindow();

                // bypass the 'Next' button
                Wizard.IsWidgetEnabled = true;
            }));
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ControlTypeMassFlow :: OnNext : Verification value is NULL", LogType.FileOnly);
                return;
            }
            
            // The user's choice is read before the write and captured by the callback, which
            // branches on this same object after the device confirms the write.
            DataItem processVarsSimulate = Controller.GetItem("SIMU_VAR_WAVEFORM_SEL");
            if ((processVarsSimulate == null) || (processVarsSimulate.UserValue == null))
            {
                _Log.Error("ControlTypeMassFlow :: OnNext : Returning Null", LogType.FileOnly);
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ItemValueCollection itemCollection = new ItemValueCollection();
            itemCollection.Add(new SOLRELIO.Data.ItemValue("SIMU_VAR_WAVEFORM_SEL", processVarsSimulate.UserValue));            
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = SOLRELIO.Core.Priorities.High }, itemCollection, new DeviceWriteCallback(delegate(SOLRELIO.Client.WriteResponse writeresponse)
            {
                if ((Controller == null) || (Controller.Device == null))
                {
                    _Log.Error("ControlTypeMassFlow :: OnNext : Returning null", LogType.FileOnly);
                    return;
                }

                // check for for Null and a Response code or item failure for any of the writes
                if ((writeresponse == null) || (writeresponse.ResultCollection == null))
                {
                    _Log.Error("ControlTypeMassFlow :: OnNext : writeresponse is Null", LogType.FileOnly);
                    return;
                }
                if (SOLRELIO.Common.StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(String.Format("ControlTypeMassFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
                    // A rejected write still advances the wizard, but only to the abort page.
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // on sucess add appropriate page
                Controller.ClearAllHotItems();

               
                // Branching uses the string form of the value: "1" selects FixedValuePage, "2" or
                // "3" selects SineOrSawtoothPage, and anything else, for example 0 or 4, falls
                // through to BadStatusAbortPage.
                if (processVarsSimulate.UserValue.ToString() == "1")
                {
                    Wizard.AddMethodPage("FixedValuePage");
                    callback();
                }
               
                else if ( processVarsSimulate.UserValue.ToString() == "2" || processVarsSimulate.UserValue.ToString() == "3" )
                {
                    Wizard.AddMethodPage("SineOrSawtoothPage");
                    callback();
                }
                else
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
 

                
            }));


            

        }

        /// <summary>
        /// Wraps base.Enter so the write callback in Enter can run the base entry logic after the
        /// device reply.
        /// </summary>
        private void ChangeWindow()
        {
            base.Enter();
        }

    }
}
