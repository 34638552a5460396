/*
 * Wizard step for the 20 mA point of the output trim. On Next it writes MAO_FIXED_CURRENT = 20 and
 * MAO_SIMULATE = 1 together in one offline write request. When the response arrives, a write error
 * queues BadStatusAbortPage and success queues EntermAOutputHighTrim. The wizard callback is
 * invoked after either page is queued. A null response or null result collection is logged and
 * ends the step without invoking the callback.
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
    /// Interaction logic for Set20mAOutput.xaml
    /// </summary>
    /// 
    public class Set20mAOutput : MethodPage
    {
        public Set20mAOutput(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            if (Controller == null)
            {
                return;
            }

            // Both items go into one collection so they are sent in a single write request rather
            // than one after another.
            ItemValueCollection dataList = new ItemValueCollection();// list the items need to write together		
            dataList.Add(new ItemValue("MAO_FIXED_CURRENT", 20));
            dataList.Add(new ItemValue("MAO_SIMULATE", 1));

            // The delegate below runs when the write completes; any page routing happens there,
            // not in OnNext itself.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.Normal }, dataList,
               delegate(SOLRELIO.Client.WriteResponse writeResponse)
               {
                   // If the controller or wizard is null by the time the response arrives, the
                   // step stops without logging or advancing.
                   if (Controller == null || Wizard == null)
                   {
                       return;
                   }
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       _Log.Error("Set20mAOutput: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }


                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       _Log.Error("Set20mAOutput :: OnNext : Write is Failed : Response code : " + writeResponse.Status.Code, LogType.FileOnly);
                       Wizard.AddMethodPage("BadStatusAbortPage");
                   }
                   else
                   {
                       Wizard.AddMethodPage("EntermAOutputHighTrim");
                   }
                   callback.Invoke();
               });
        }

    }
}
