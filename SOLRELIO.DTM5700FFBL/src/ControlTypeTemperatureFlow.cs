/*
 * Simulation setup page that writes 2 to SIMU_VAR_SEL on entry, then routes on the user's waveform
 * choice. Enter offers only Cancel while the offline write is pending. On success it runs the base
 * page entry through ControlTypeSimulation and enables the widget. OnNext writes the user value of
 * SIMU_VAR_WAVEFORM_SEL back, clears hot items and queues FixedValuePage, SineOrSawtoothPage or
 * BadStatusAbortPage before invoking the callback. Asynchronous callbacks re-check Controller and
 * Device because they run after the write completes.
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
    /// Wizard page whose base entry is postponed until its selection write has succeeded.
    /// </summary>
    public class ControlTypeTemperatureFlow : MethodPage
    {
        public ControlTypeTemperatureFlow(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// On a null guard nothing is written. On a failed or null write response only an error is
        /// logged, so base entry never runs and the widget is not enabled.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ControlTypeTemperatureFlow :: Enter : Verification value is NULL");
                return;
            }
            // While SIMU_VAR_SEL is being written, the buttons offer Cancel only.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ItemValueCollection eventList = new ItemValueCollection();
            eventList.Add(new ItemValue("SIMU_VAR_SEL", 2));
            // Offline, normal-priority write of a single item. The lambda runs later, so page
            // state is checked again at its start.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventList,
                                (writeresponse) =>
                                {
                                    if (Controller == null || Controller.Device == null)
                                    {
                                        _Log.Error("ControlTypeTemperatureFlow :: Enter : Returning null");
                                        return;
                                    }
                                    if (writeresponse == null || writeresponse.ResultCollection == null)
                                    {
                                        _Log.Error("ControlTypeTemperatureFlow :: Enter : writeresponse is Null");
                                        return;
                                    }
                                    // A write error status ends entry here after logging its code.
                                    if ((StatusCode.IsError(writeresponse.Status)))
                                    {
                                        _Log.Error(string.Format("ControlTypeTemperatureFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code));
                                        return;
                                    }
                                    // Reached only when the write returned a non-error status, so
                                    // base entry follows a confirmed SIMU_VAR_SEL value.
                                    ControlTypeSimulation();
                                    Wizard.IsWidgetEnabled = true;
                                });
        }

        #region Overrides

        /// <summary>
        /// Writes the selected waveform and queues the following page. The early returns for null
        /// state or a missing user value do not call callback, so the wizard stays on this page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ControlTypeTemperatureFlow :: OnNext : Verification value is NULL");
                return;
            }
            // The same DataItem is captured by the callback, and its UserValue decides the next
            // page after the write.
            DataItem processVarsSimulate = Controller.GetItem("SIMU_VAR_WAVEFORM_SEL");
            if (processVarsSimulate == null || processVarsSimulate.UserValue == null)
            {
                _Log.Error("ControlTypeTemperatureFlow :: OnNext : Returning Null");
                return;
            }
            // Buttons are Disabled during the write. The next queued page sets its own state.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemValueCollection eventlist = new ItemValueCollection();
            eventlist.Add(new ItemValue("SIMU_VAR_WAVEFORM_SEL", processVarsSimulate.UserValue));

            // A null response only logs and returns without callback. An error status instead
            // queues BadStatusAbortPage and calls callback.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventlist,
                                        (writeresponse) =>
                                        {
                                            if (Controller == null || Controller.Device == null)
                                            {
                                                _Log.Error("ControlTypeTemperatureFlow :: OnNext : Returning null");
                                                return;
                                            }
                                            if (writeresponse == null || writeresponse.ResultCollection == null)
                                            {
                                                _Log.Error("ControlTypeTemperatureFlow :: OnNext : writeresponse is Null");
                                                return;
                                            }
                                            if ((StatusCode.IsError(writeresponse.Status)))
                                            {
                                                _Log.Error(string.Format("ControlTypeTemperatureFlow :: OnNext : Write is Failed , Response code : {0}",
                                                                writeresponse.Status.Code));
                                                Wizard.AddMethodPage("BadStatusAbortPage");
                                                callback();
                                                return;
                                            }
                                            // Runs only after a successful write, so any earlier
                                            // exit keeps the hot items.
                                            Controller.ClearAllHotItems();
                                            // The choice is compared as text. "1" gives
                                            // FixedValuePage, "2" or "3" give SineOrSawtoothPage,
                                            // and anything else, for example "0", gives
                                            // BadStatusAbortPage.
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
        /// Runs MethodPage.Enter. It is reached only from the successful write callback in Enter.
        /// </summary>
        private void ControlTypeSimulation()
        {
            base.Enter();
        }

        #endregion       
    }
}
