/*
 * Opens the mA output loop test and handles its abort. GetFlow reads two write-lock features from
 * the device through ReadFeatures. It then reports the first page by name: the locked page, the
 * test's entry page, or the cancelled page if the read failed. AbortmAOutputLoopTest writes the
 * fixed current and the simulate flag back to 0. Only after a successful write does it swap the
 * on-screen messages and enable Next.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// 
    /// </summary>
    public class MAOutputLoopTestFlow : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public MAOutputLoopTestFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(GenericCallback callback)
        {
            // The feature names added below decide which features VerifyFeatureRead asks the
            // device for. The delegate then checks them with IsFeatureEnabled.
            var readFeatures = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            features.Add("IsWriteLockEnabled");
            features.Add("IsPhysicalWriteLockEnabled");

            readFeatures.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // If the controller or device is gone, the callback is never called and no first
                // page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                // True means the feature read succeeded, not that any feature is enabled.
                if (resultCallback)
                {
                    // Either lock alone is enough to send the user to the locked page. The test
                    // page is used only when both are off.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled")
                                      || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        // Load Locked Page if the device is completly locked
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Load MA Output loop test Landing Page
                        callback("mAOutputEntryPage");
                    }
                }
                else
                {
                    // Features Read is Failed
                    _Log.Error("MAOutputLoopTestFlow:Flow: Features not enabled.", LogType.Application);

                    // Invoke Method Cancelled Page
                    callback("MethodCancelledPage");
                    // A failed feature read goes to the cancelled page, and the failure is logged.
                    return;
                }
            }, features);

        }
    }

    /// <summary>
    /// Abort the Loop Test method
    /// </summary>
    public class AbortmAOutputLoopTest : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public AbortmAOutputLoopTest(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// On Enter
        /// </summary>
        public override void Enter()
        {
            // Without a controller, no buttons change and nothing is written.
            if (Controller == null)
            {
                return;
            }

            // Cancel enabled, next/finished disabled
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The two state calls run in order, disabling the action buttons first and then
            // setting Cancel. This leaves only Cancel available while the reset write runs.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // A fixed current of 0 with MAO_SIMULATE = 0 ends the simulation that the entry and
            // edit pages start.
            itemValueCollection.Add(new ItemValue("MAO_FIXED_CURRENT", 0));
            itemValueCollection.Add(new ItemValue("MAO_SIMULATE", 0));

            Controller.WriteAsync(new OperationContext(), itemValueCollection,
               delegate(Client.WriteResponse writeResponse)
               {
                   if (Controller == null || Wizard == null)
                   {
                       return;
                   }

                   // Check Null
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       // A missing response is only logged, so the buttons stay at Cancel and the
                       // abort message stays visible.
                       _Log.Error("AbortmAOutputLoopTest : Enter: writeResponse or writeResponse.ResultCollection is Null.", LogType.Application);

                       return;
                   }
                   // Status is error
                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       // Log
                       _Log.Error(String.Format("AbortmAOutputLoopTest : Enter: Write is Failed. Response Code {0}", writeResponse.Status), LogType.Application);
                       // A failed write also leaves the page unchanged. Next is enabled only after
                       // a successful write.
                       return;
                   }

                   // Hides the in-progress abort text and shows the cancelled text, so the screen
                   // matches the reset device state.
                   HideOrShowControl("AbortLoopTest", false);
                   HideOrShowControl("MethodCancelled", true);

                   // Next is the last step, so the user can only go on once the device has
                   // confirmed the reset.
                   Wizard.SetActionButtonState(MethodPageButtonState.Next);
               });
        }

        /// <summary>
        /// HideOrShowControl
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled. A missing name or a control of another
            // type is ignored without logging.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock textBlock = control as StaticTextBlock;
                if (textBlock != null)
                {
                    textBlock.Visible = status;
                }
            }
        }
    }
}
