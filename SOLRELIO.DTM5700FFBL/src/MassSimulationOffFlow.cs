/*
 * Turns process variable simulation off when the page is entered, by writing 0 to the SIMU_VAR_SEL
 * item online at high priority. The page widgets are enabled only after the device accepts the
 * write. A null reply, a null result collection or an error status is logged, and the widgets are
 * left as they were. This page neither disables the action buttons nor runs the base page entry.
 */
using System;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Switch off mass flow rate simulation
    /// </summary>
   public class MassSimulationOffFlow : SOLRELIO.Controls.MethodPage 
    {        
       /// <summary>
       /// constructor 
       /// </summary>
       public MassSimulationOffFlow(SOLRELIO.Util.ILogger logger) : base(logger)
        {
            // Keeps the supplied logger in _Log for the checks in Enter and its callback.
            _Log = logger;
        }

       /// <summary>
       /// Enter method to write null to simulation variable
       /// </summary>
       public override void Enter()
       {
           if (Controller == null || Controller.Device == null || Wizard == null )
           {
               _Log.Error("MassSimulationOffFlow :: Enter : Returning null", LogType.FileOnly);
               return;
           }
                     
           ItemValueCollection itemCollection = new ItemValueCollection();
           itemCollection.Add(new SOLRELIO.Data.ItemValue("SIMU_VAR_SEL", 0));
           // The reply arrives asynchronously, so Controller and Device are checked again inside
           // the callback.
           Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = SOLRELIO.Core.Priorities.High }, itemCollection, new DeviceWriteCallback(delegate(SOLRELIO.Client.WriteResponse writeresponse)
           {
               if ((Controller == null) || (Controller.Device == null))
               {
                   _Log.Error("MassSimulationOffFlow :: Enter : Returning null", LogType.FileOnly);
                   return;
               }

               // check for for Null and a Response code or item failure for any of the writes
               if ((writeresponse == null) || (writeresponse.ResultCollection == null) )
               {
                   _Log.Error("MassSimulationOffFlow :: Enter : writeresponse is Null", LogType.FileOnly);
                   return;
               }
               // An error status is only logged; no abort page is added, so the user stays on this
               // page.
               if (SOLRELIO.Common.StatusCode.IsError(writeresponse.Status))
               {
                   _Log.Error(String.Format("MassSimulationOffFlow :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
                 
                   return;
               }

               // bypass the 'Next' button
               Wizard.IsWidgetEnabled = true;
           }));
           }
    }
}
