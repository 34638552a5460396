/*
 * Page that writes 2 to SIMU_VAR_SEL offline on entry and enables the widget only after the write
 * reports a non-error status. Only Enter is overridden, and it neither changes button state nor
 * calls base entry. Guard failures and null or failed responses are logged, and the widget stays
 * disabled.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Wizard page with no OnNext override. Moving on uses the MethodPage default.
    /// </summary>
    public class TempSimulationOffFlow : MethodPage
    {
        public TempSimulationOffFlow(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        
            /// <summary>
            /// Nothing is written when Controller, Device or Wizard is null.
            /// </summary>
            public override void Enter()
            {
                if (Controller == null|| Controller.Device == null || Wizard == null)
                {
                    _Log.Error("TempSimulationOffFlow :: Enter : Returning null");
                    return;
                }
            ItemValueCollection eventList = new ItemValueCollection();
            eventList.Add(new ItemValue("SIMU_VAR_SEL", 2));
            // Offline, normal-priority write. Controller and Device are checked again when the
            // callback runs.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventList,
                                (writeresponse) =>
                                {
                                    if (Controller == null || Controller.Device == null)
                                    {
                                        _Log.Error("TempSimulationOffFlow :: Enter : Returning null");
                                        return;
                                    }
                                    if (writeresponse == null || writeresponse.ResultCollection == null)
                                    {
                                        _Log.Error("TempSimulationOffFlow :: Enter : writeresponse is Null");
                                        return;
                                    }
                                    // An error status is logged with its code, and the page stays
                                    // with the widget disabled.
                                    if ((StatusCode.IsError(writeresponse.Status)))
                                    {
                                        _Log.Error(string.Format("TempSimulationOffFlow :: OnNext : Write is Failed , Response code : {0}",
                                                                    writeresponse.Status.Code));
                                        return;
                                    }
                                    // Enabled only after a successful write.
                                    Wizard.IsWidgetEnabled = true;
                                });
            }
    }
}
