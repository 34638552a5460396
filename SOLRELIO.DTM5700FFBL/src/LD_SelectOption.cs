/*
 * Writes EN_LD_OPTIMIZATION according to the option the user picked and queues the matching
 * description page. OnNext reads the page's bindable items. A true "DisableBtn" writes 0 and, on
 * success, adds "LD_DisableDescriptionPage". A true "EnableBtn" writes 1 and adds
 * "LD_EnableDescriptionPage". A missing response, a missing result item or an error status on the
 * item adds "BadStatusAbortPage" instead. The two button checks are separate ifs rather than
 * else-if. When neither button reports true, nothing is written and callback is never invoked.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class LD_SelectOption : MethodPage
    {
        public LD_SelectOption(ILogger logger)
            : base(logger)
        { }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;

           
            // The selection comes from the controller's BindableItemCollection, looked up by
            // control name.
            var dataCollection = (Controller as WidgetController).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("LD_SelectOption::OnNext:dataCollection is null");
                
                return;
            }
            // Needs a non-null UserValue that Convert.ToBoolean turns into true, such as true or
            // the string "True".
            if(dataCollection.Contains("DisableBtn") && dataCollection["DisableBtn"].UserValue != null && Convert.ToBoolean(dataCollection["DisableBtn"].UserValue))
            {
                 // Writing 0 turns the optimization off.
                 var writeCollection = new ItemValueCollection
                {
                    new ItemValue("EN_LD_OPTIMIZATION",0)
                };

                  // Written at normal priority; the operation mode is left at its default.
                  Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, writeCollection, LDOptionResponse =>
                  {
                      if (Wizard == null || Controller == null)
                          return;
                      // Unlike a page that just stops, a missing response here still advances the
                      // wizard, to the abort page.
                      if (LDOptionResponse == null || LDOptionResponse.ResultCollection == null)
                      {
                          Wizard.AddMethodPage("BadStatusAbortPage");
                          callback.Invoke();
                          return;
                      }

                      if (LDOptionResponse.ResultCollection.Contains("EN_LD_OPTIMIZATION"))
                      {
                          // The status of the written item decides success, not the overall
                          // response status.
                          if (StatusCode.IsError(LDOptionResponse.ResultCollection["EN_LD_OPTIMIZATION"].StatusCode))
                          {
                              _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value");
                              Wizard.AddMethodPage("BadStatusAbortPage");
                              callback.Invoke();
                              return;

                          }

                          
                          // After a successful write of 0, the next page describes the disabled
                          // state.
                          Wizard.AddMethodPage("LD_DisableDescriptionPage");
                          callback.Invoke();
                          return;



                      }
                      // Reached when the result does not contain the item that was written.
                      Wizard.AddMethodPage("BadStatusAbortPage");
                      callback.Invoke();

                  });


            }

            // Mirrors the disable branch, writing 1 to turn the optimization on.
            if(dataCollection.Contains("EnableBtn") && dataCollection["EnableBtn"].UserValue != null && Convert.ToBoolean(dataCollection["EnableBtn"].UserValue))
            {
                 var writeCollection = new ItemValueCollection
                {
                    new ItemValue("EN_LD_OPTIMIZATION",1)
                };

                  Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, writeCollection, LDOptionResponse =>
                  {
                      if (Wizard == null || Controller == null)
                          return;
                      if (LDOptionResponse == null || LDOptionResponse.ResultCollection == null)
                      {
                          Wizard.AddMethodPage("BadStatusAbortPage");
                          callback.Invoke();
                          return;
                      }

                      if (LDOptionResponse.ResultCollection.Contains("EN_LD_OPTIMIZATION"))
                      {
                          // The item status is checked the same way as in the disable branch.
                          if (StatusCode.IsError(LDOptionResponse.ResultCollection["EN_LD_OPTIMIZATION"].StatusCode))
                          {
                              _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value");
                              Wizard.AddMethodPage("BadStatusAbortPage");
                              callback.Invoke();
                              return;

                          }

                          // After a successful write of 1, the next page describes the enabled
                          // state.
                          Wizard.AddMethodPage("LD_EnableDescriptionPage");
                          callback.Invoke();
                          return;



                      }
                      Wizard.AddMethodPage("BadStatusAbortPage");
                      callback.Invoke();

                  });


            }
            
        }

    }
}
