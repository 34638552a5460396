/*
 * Wizard step for the 4 mA point of the output trim. On Next it writes MAO_FIXED_CURRENT = 4 and
 * MAO_SIMULATE = 1 in a single offline write. A write error queues BadStatusAbortPage. On success
 * it replaces the ReturnDTBToAutoMode abort method with AbortTrimmAOutput, queues
 * EntermAOutputLowTrim and then invokes the wizard callback. A null response or null result
 * collection is only logged.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for Set4mAOutput.xaml
    /// </summary>
    /// 
    public class Set4mAOutput : MethodPage
    {
        public Set4mAOutput(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            if (Controller == null)
            {
                return;
            }

            ItemValueCollection dataList = new ItemValueCollection();// list the items need to write together		
            // Same pair of items as the 20 mA step; only the fixed current value differs.
            dataList.Add(new ItemValue("MAO_FIXED_CURRENT", 4));
            dataList.Add(new ItemValue("MAO_SIMULATE", 1));

            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, dataList,
               delegate(SOLRELIO.Client.WriteResponse writeResponse)
               {
                   if (Controller == null || Wizard == null)
                   {
                       return;
                   }
                   // A null response is logged to file only and the wizard is not advanced, so the
                   // user stays on this page.
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       _Log.Error("Set4mAOutput: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }


                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       _Log.Error("Set4mAOutput :: OnNext : Write is Failed : Response code : " + writeResponse.Status.Code, LogType.FileOnly);
                       Wizard.AddMethodPage("BadStatusAbortPage");
                   }
                   else
                   {
                       // The abort methods are swapped only after the simulated current is set, so
                       // cancelling from this point runs AbortTrimmAOutput instead of
                       // ReturnDTBToAutoMode.
                       Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                       Wizard.AddAbortMethod("AbortTrimmAOutput", true);

                       Wizard.AddMethodPage("EntermAOutputLowTrim");
                   }
                   callback.Invoke();
               });
        }
    }
}
