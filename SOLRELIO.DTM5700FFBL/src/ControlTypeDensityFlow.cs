/*
 * Simulation setup page that selects a simulation variable on entry, then queues the next page
 * from the waveform the user picked. Enter sets the action buttons to Cancel and writes 1 to
 * SIMU_VAR_SEL offline. Only after that write succeeds does it run the base page entry and enable
 * the widget. OnNext writes the current user value of SIMU_VAR_WAVEFORM_SEL back to the device and
 * clears hot items. It then adds FixedValuePage, SineOrSawtoothPage or BadStatusAbortPage before
 * invoking the wizard callback. Both methods check Controller, Device and Wizard again inside the
 * asynchronous callbacks, because that state is read after the write returns.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Wizard page whose entry depends on a device write: base MethodPage entry runs only from the
    /// write callback in Enter.
    /// </summary>
    public class ControlTypeDensityFlow : MethodPage
    {
        public ControlTypeDensityFlow(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// If the guard fails, nothing is written and the buttons stay in their previous state. If
        /// the write fails, the page keeps Cancel only, the widget stays disabled and base entry
        /// never runs.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ControlTypeDensityFlow :: Enter : Verification value is NULL");
                return;
            }
            // Cancel is the only button state offered while the SIMU_VAR_SEL write is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ItemValueCollection eventList = new ItemValueCollection();
            eventList.Add(new ItemValue("SIMU_VAR_SEL", 1));
            // The write is offline at normal priority. The callback may run after the page has
            // changed state, so it re-checks Controller and Device before using them.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventList,
                                (writeresponse) =>
                                {
                                    if (Controller == null || Controller.Device == null)
                                    {
                                        _Log.Error("ControlTypeDensityFlow :: Enter : Returning null");
                                        return;
                                    }
                                    if (writeresponse == null || writeresponse.ResultCollection == null)
                                    {
                                        _Log.Error("ControlTypeDensityFlow :: Enter : writeresponse is Null");
                                        return;
                                    }
                                    // A failed status is logged with its code and stops here, so
                                    // the rest of the page is never entered.
                                    if ((StatusCode.IsError(writeresponse.Status)))
                                    {
                                        _Log.Error(string.Format("ControlTypeDensityFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code));
                                        return;
                                    }
                                    // Base entry is deferred to this point so it runs only after
                                    // SIMU_VAR_SEL has been written successfully.
                                    ProcessVarSimulation();
                                    Wizard.IsWidgetEnabled = true;
                                });
        }

        #region Overrides
        
        /// <summary>
        /// Reads the waveform choice, writes it, then picks the next page. The guard returns and
        /// the missing-item check return both skip callback, so the wizard does not advance on
        /// those paths.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("ControlTypeDensityFlow :: OnNext : Verification value is NULL");
                    return;
                }
                // UserValue is what the user entered for SIMU_VAR_WAVEFORM_SEL. The same object is
                // read again inside the callback to choose the next page.
                DataItem processVarsSimulate = Controller.GetItem("SIMU_VAR_WAVEFORM_SEL");
                if (processVarsSimulate == null || processVarsSimulate.UserValue == null)
                {
                    _Log.Error("ControlTypeDensityFlow :: OnNext : Returning Null");
                    return;
                }
                // Buttons stay Disabled for the length of the write. Every branch of the callback
                // that calls callback() leaves the state change to the page it queues.
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                    ItemValueCollection eventlist = new ItemValueCollection();
                    eventlist.Add(new ItemValue("SIMU_VAR_WAVEFORM_SEL", processVarsSimulate.UserValue));
                    
                // A null response or result collection is logged and returns without callback,
                // unlike a failed status, which queues BadStatusAbortPage.
                Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventlist,
                                         (writeresponse) =>
                                         {
                                             if (Controller == null || Controller.Device == null)
                                             {
                                                 _Log.Error("ControlTypeDensityFlow :: OnNext : Returning null");
                                                 return;
                                             }
                                             if (writeresponse == null || writeresponse.ResultCollection == null)
                                             {
                                                 _Log.Error("ControlTypeDensityFlow :: OnNext : writeresponse is Null");
                                                 return;
                                             }
                                             if ((StatusCode.IsError(writeresponse.Status)))
                                             {
                                                 _Log.Error(string.Format("ControlTypeDensityFlow :: OnNext : Write is Failed , Response code : {0}",                               
                                                 writeresponse.Status.Code));
                                                 Wizard.AddMethodPage("BadStatusAbortPage");
                                                 callback();
                                                 return;
                                             }
                                             // Hot items are cleared only after a successful
                                             // write, so an earlier return leaves the edited
                                             // values in place.
                                             Controller.ClearAllHotItems();
                                             // The match is a string comparison on ToString(). For
                                             // example, an integer 2 gives "2" and leads to
                                             // SineOrSawtoothPage, "1" leads to FixedValuePage,
                                             // and any other text, such as "4" or "1.0", falls
                                             // through to BadStatusAbortPage.
                                             if (processVarsSimulate.UserValue.ToString() == "1")
                                             {
                                                 Wizard.AddMethodPage("FixedValuePage");
                                                 callback();
                                             }
                                             else if ((processVarsSimulate.UserValue.ToString() == "2") || (processVarsSimulate.UserValue.ToString() == "3"))
                                             {
                                                 Wizard.AddMethodPage("SineOrSawtoothPage");
                                                 callback();
                                             }
                                             else
                                             {
                                                 Wizard.AddMethodPage("BadStatusAbortPage");
                                                 callback();
                                             }
                                         });
            }

        #endregion
        
        #region Member data

        /// <summary>
        /// Runs MethodPage.Enter. It is called only from the successful SIMU_VAR_SEL write callback
        /// in Enter.
        /// </summary>
        private void ProcessVarSimulation()
        {
            base.Enter();
        }

        #endregion

    }
}
