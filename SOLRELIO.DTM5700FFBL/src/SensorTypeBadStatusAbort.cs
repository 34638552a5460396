using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Method after Bad status, check whether the device is in OOS or AUTO service mode
    /// </summary>
   public class SensorTypeBadStatusAbort : SOLRELIO.Controls.MethodPage 
    {
       /// <summary>
       /// Constructor
       /// </summary>
       public SensorTypeBadStatusAbort(SOLRELIO.Util.ILogger logger) : base(logger)
        {            
        }

       /// <summary>
       /// Finish callback function
       /// </summary>
       /// <param name="callback"></param>
       public override void OnNext(LoadNextCallback callback)
       {
           if (Controller == null || Wizard == null )
           {
               _Log.Error("SensorTypeBadStatusAbort:OnNext: Controller is Null", LogType.FileOnly);
               return;
           }

           int currentModeValue = 0;
           object currentModeObj = Controller.GetObject("DeviceMode");

           // A missing DeviceMode is treated as the device not being in OOS mode.
           bool result = currentModeObj == null || int.TryParse(currentModeObj.ToString(), out currentModeValue);

           // based upon the device mode, either set return to auto or just return.
           if (result)
           {
               // only return to auto if the device mode is OOS.
               if (currentModeValue == (int)DeviceMode.Service)
               {
                   // callback is not called on this path; the abort methods decide the next step.
                   Wizard.ProcessAbortMethods(delegate(bool methodCallback)
                   {
                       return;
                   });
               }
                   // remove setting mode from OOS page and add return to the method canceled page
               else
               {
                   // The block was never taken out of service, so the return-to-auto abort entry
                   // is dropped before the cancelled page.
                   Wizard.RemoveAbortMethod("SensorTypeReturnToAutoModePage");
                   Wizard.AddMethodPage("MethodCancelledPage");
                   callback();
               }
           }

       }
    }
}
