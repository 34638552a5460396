/*
 * Ends the APM parameter page. When Next is pressed it writes any edited values, then finishes the
 * method, returning the transducer block to Auto when blockmodeVal shows it started in Auto.
 * Invalid hot items stop the method with BadStatusAbortPage before anything is written. The dirty
 * and clean paths share the same tail. With no stored mode the method goes to MethodCompletePage
 * at once. Otherwise the layout switches to the Auto view, and ChangeBlockModeStatus chooses
 * between MethodCompletePage and NotAbleToSetAutoPage.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMValuesRead
    /// </summary>
    public class APMValuesRead : MethodPage
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="APMValuesRead"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMValuesRead(ILogger logger) : base(logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// Enter method
        /// </summary>
        public override void Enter()
        {
            //// Calling base function  
            base.Enter();

            if (this.Wizard == null)
            {
                this._Log.Error("APMValuesRead :: OnNext : wizard is NULL");
                return;
            }

            // On entry the action button is set to Next and the widgets are made editable, so the
            // user can change values before going on.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.IsWidgetEnabled = true;
        }

        /// <summary>
        /// OnNext function
        /// </summary>
        /// <param name="callback">The Callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                this._Log.Error("APMValuesRead :: OnNext : Verification value is NULL");
                return;
            }

            // The button stays disabled for the rest of OnNext; the page is left only through the
            // callback.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // This is checked before any write, so one invalid edited value stops the method
            // without sending the valid ones.
            bool existingValue = this.Controller.IsInValidHotItemsExist();
            if (existingValue)
            {
                this.Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            // IsDirty decides whether the edited hot items are written first or the block mode
            // step runs at once; both paths then follow the same steps.
            if (this.Controller.IsDirty)
            {
                // Hot items are written as one high-priority request, and the result is handled
                // after OnNext has returned.
                this.Controller.WriteHotItemsAsync(Priorities.High, writeCompleted =>
                {
                    if ((this.Controller == null) || (this.Controller.Device == null) || (this.Wizard == null))
                    {
                        this._Log.Error("APMValuesRead :: OnNext : Verification value is NULL");
                        return;
                    }

                    if ((writeCompleted == null) || (writeCompleted.ResultCollection == null))
                    {
                        this._Log.Error("APMValuesRead :: OnNext : Verification value is NULL");
                        return;
                    }

                    ChangeBlockModeStatus changestatus = new ChangeBlockModeStatus(this.Controller, this._Log);
                    // blockmodeVal is read only after the write has completed. APMSetupGetFlow
                    // sets it to ModeAuto when the block started in Auto.
                    object blockVal = this.Controller.GetObject("blockmodeVal");
                    
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        // All queued pages are removed before the abort page is added, so nothing
                        // queued earlier runs after a failed write.
                        this.Wizard.RemoveAllPages();
                        if (this.Wizard == null)
                        {
                            this._Log.Error("APMValuesRead :: OnNext : Wizard is null.");
                            return;
                        }

                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    // No stored mode means there is no Auto mode to restore, so the method
                    // completes after clearing the queued pages.
                    if (blockVal == null)
                    {
                        this.Wizard.RemoveAllPages();
                        if (this.Wizard == null)
                        {
                            this._Log.Error("APMValuesRead :: OnNext : Wizard is null.");
                            return;
                        }

                        this.Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                        return;
                    }

                    // The parameter layout is hidden and AutoLayout shown before the asynchronous
                    // Auto change begins.
                    this.HideOrShowControl("APMparamsLayouts", false);
                    this.HideOrShowControl("AutoLayout", true);

                    if (changestatus != null)
                    {
                        // Auto is set using the APM transducer block's target and actual parameter
                        // names, and the bool result picks the final page.
                        changestatus.ChangeToAutoServiceMode(resultCallback =>
                        {
                            if ((this.Controller == null) || (this.Wizard == null))
                            {
                                return;
                            }

                            if (resultCallback)
                            {
                                this.Wizard.AddMethodPage("MethodCompletePage");
                                callback.Invoke();
                                return;
                            }
                            else
                            {
                                this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback.Invoke();
                                return;
                            }

                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
                    }
                }
                );

                return;
            }
            else
            {
                // With nothing edited, no write is made, and the button is set to Next and then
                // disabled as on the write path.
                this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);            
                ChangeBlockModeStatus changestatus = new ChangeBlockModeStatus(this.Controller, this._Log);
               object blockVal = this.Controller.GetObject("blockmodeVal");
               if (blockVal == null)
               {
                    this.Wizard.RemoveAllPages();
                   if (this.Wizard == null)
                   {
                       this._Log.Error("APMValuesRead :: OnNext : Wizard is null.");
                       return;
                   }

                   this.Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                        return;
               }

               this.HideOrShowControl("APMparamsLayouts", false);
               this.HideOrShowControl("AutoLayout", true);

               if (changestatus != null)
               {
                   changestatus.ChangeToAutoServiceMode(resultCallback =>
                   {
                       if ((this.Controller == null) || (this.Wizard == null))
                       {
                           return;
                       }

                       if (resultCallback)
                       {
                           this.Wizard.AddMethodPage("MethodCompletePage");
                           callback.Invoke();
                           return;
                       }
                       else
                       {
                           this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
                           callback.Invoke();
                           return;
                       }

                   }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
               }
            }
        }

        /// <summary>
        /// To Hide Or Show Control
        /// </summary>
        /// <param name="name">Control name</param>
        /// <param name="status">Control status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // This works on any IControl, so layout containers can be toggled; an unknown name is
            // ignored.
            IControl control = this.Controller.GetControl(name);

            if (control != null)
            {
                IControl mControl = control;

                if (mControl != null)
                {
                    mControl.Visible = status;
                }
            }
        }
    }
}
