/*
 * Chooses the last page of the sensor type method from the DeviceMode object that earlier pages
 * store on the controller, after first writing any pending hot items. If invalid hot items exist,
 * it goes straight to BadStatusAbortPage. When the controller is dirty, the hot items are written
 * and the page choice waits for a successful reply; otherwise the choice is made at once. A mode
 * equal to DeviceMode.Service leads to SensorTypeAutoServicePage, which changes the block to auto
 * service mode. Any other parsed value leads to MethodCompletePage.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Return to Auto mode exit method
    /// </summary>
   public class DeviceReturningToAutoToModeOOS : SOLRELIO.Controls.MethodPage 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceReturningToAutoToModeOOS(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
          
        }

        /// <summary>
        /// Finish callback function
        /// </summary>
       public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
       {
           // check whether controller and wizard are null
           if (Controller == null || Wizard == null)
           {
               _Log.Error("DeviceReturningToAutoToModeOOS:OnNext: Controller is Null", LogType.FileOnly);
               return;
           }
           
           // device item values        
           bool deviceItemStatus = Controller.IsInValidHotItemsExist();
           // Invalid hot items end the method before any write or mode lookup.
           if (deviceItemStatus)
           {
               Wizard.AddMethodPage("BadStatusAbortPage");
               callback();
               return;
           }
           
           // read device mode
           object deviceObject = Controller.GetObject("DeviceMode");
           // Without a stored mode, the method returns without adding a page or calling the
           // callback.
           if (deviceObject == null)
           {
               return;
           }
           
           int deviceModeValue = 0;
           // The mode is parsed from its string form. If parsing fails, deviceResult is false and
           // neither branch below adds a page or calls the callback.
           bool deviceResult = int.TryParse(deviceObject.ToString(), out deviceModeValue);
           
           if (Controller.IsDirty)
           {
               // Passes default(Priorities), the zero value of that enum, as the write priority.
               Controller.WriteHotItemsAsync(default(Priorities), delegate(WriteResponse writeResponse)
               {
                   if ((Wizard == null) || (Controller == null))
                   {
                       return;
                   }

                   // verify that the response came back correctly.
                   if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                   {
                       _Log.Error("DeviceReturningToAutoToModeOOS:OnNext: Controller is Null", LogType.FileOnly);
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback();
                       return;
                   }

                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);

                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback();
                       return;
                   }

                   // on success of the write, add the appropriate for next
                   if (deviceResult)
                   {
                       // Example: SensorTypeGetFlow stores (int)DeviceMode.Service when the
                       // measurement block reports AUTO, so this branch sends the user to the page
                       // that changes it back.
                       if (deviceModeValue == (int)DeviceMode.Service)
                       {
                           Wizard.AddMethodPage("SensorTypeAutoServicePage");
                           callback();
                       }
                       else
                       {
                           Wizard.AddMethodPage("MethodCompletePage");
                           callback();
                       }
                   }
               });
           }
           else
           {
               // if no dirty items, add the appropriate pages directly.
               if (deviceResult)
               {
                   if (deviceModeValue == (int)DeviceMode.Service)
                   {
                       Wizard.AddMethodPage("SensorTypeAutoServicePage");
                       callback();
                   }
                   else
                   {
                       Wizard.AddMethodPage("MethodCompletePage");
                       callback();
                   }
               }
           }
       }
    }
}
