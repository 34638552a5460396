/*
 * Ends the mA output trim on Next by writing zero to MAO_FIXED_CURRENT and MAO_SIMULATE, then
 * queuing a closing page. If the write fails, BadStatusAbortPage follows. If the controller object
 * "blockmodeVal" is set, three steps follow: the AbortTrimmAOutput abort method is removed, the
 * transducer block is returned to auto through ChangeBlockModeStatus, and MethodCompletePage or
 * NotAbleToSetAutoPage is queued depending on the result. If "blockmodeVal" is not set,
 * MethodCompletePage follows directly. Each outcome queues exactly one page and then calls
 * callback.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class TrimmAOutputExit : MethodPage
    {
        /// <summary>
        /// This logger is kept so it can be handed to ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger = null;
        public TrimmAOutputExit(ILogger logger)
        : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            // This is read before the write and captured by the callback, so later changes to the
            // controller object do not affect this run.
            object blockmodeObj = Controller.GetObject("blockmodeVal");
            Data.ItemValueCollection dataCollection = new Data.ItemValueCollection();
            dataCollection.Add(new Data.ItemValue("MAO_FIXED_CURRENT", 0));
            dataCollection.Add(new Data.ItemValue("MAO_SIMULATE", 0));
            Controller.WriteAsync(new SOLRELIO.Common.OperationContext { OperationMode = SOLRELIO.Common.OperationMode.Online, Priority = Priorities.High },
                                     dataCollection, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {
                // If the page is gone or the response is missing, nothing is queued and callback
                // is not called, so the wizard stays on this page.
                if (Controller == null || Wizard == null)
                    return;

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("TrimmaOutputExitPage: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("TrimmaOutputExitPage :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
                else
                {
                    // A stored block mode means the transducer block must be put back into auto
                    // before the method completes.
                    if (blockmodeObj != null)
                    {
                        ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                        // The abort method is removed before the mode change starts, whatever that
                        // change's outcome is.
                        Wizard.RemoveAbortMethod("AbortTrimmAOutput");
                        if (blockModeStatus != null)
                        {
                            blockModeStatus.ChangeToAutoServiceMode((bool resultCallback) =>
                            {
                                if (Controller == null || Wizard == null)
                                    return;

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
                            }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                            EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                        }
                    }
                    else
                    {
                        // With no block mode stored, there is nothing to restore.
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                    }
                }
            });
        }
    }
}
