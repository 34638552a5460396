/*
 * Page that writes 1 to SIMU_VAR_SEL offline when entered and enables the widget only if the write
 * succeeds. The class overrides only Enter, so base MethodPage behaviour handles the rest of the
 * page. Guard failures and null or failed responses are logged, and they leave the widget
 * disabled.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Wizard page with no OnNext override, so next-step handling is whatever MethodPage provides.
    /// </summary>
    public class DenSimulationOffFlow : MethodPage
    {
        public DenSimulationOffFlow(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// Unlike the pages that also run base entry after the write, this one neither changes
        /// button state nor calls base.Enter.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("DenSimulationOffFlow :: Enter : Returning null");
                return;
            }
            ItemValueCollection eventList = new ItemValueCollection();
            eventList.Add(new ItemValue("SIMU_VAR_SEL", 1));
            // Offline write at normal priority. The callback re-checks Controller and Device
            // because it runs after the call returns.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, eventList,
                                (writeresponse) =>
                                {
                                    if (Controller == null || Controller.Device == null)
                                    {
                                        _Log.Error("DenSimulationOffFlow :: Enter : Returning null");
                                        return;
                                    }
                                    if (writeresponse == null || writeresponse.ResultCollection == null)
                                    {
                                        _Log.Error("DenSimulationOffFlow :: Enter : writeresponse is Null");
                                        return;
                                    }
                                    // On an error status the code is logged and the widget stays
                                    // disabled.
                                    if ((StatusCode.IsError(writeresponse.Status)))
                                    {
                                        _Log.Error(string.Format("DenSimulationOffFlow :: OnNext : Write is Failed , Response code : {0}",
                                                                writeresponse.Status.Code));
                                        return;
                                    }
                                    // Enabled only after a confirmed, non-error write.
                                    Wizard.IsWidgetEnabled = true;
                                });
        }
    }
}
