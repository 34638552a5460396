/*
 * Runs when a meter verification is aborted. It flags the abort for other pages, copies the
 * device's last run index back into the data store index, and then either reports the method as
 * cancelled or first tries to return the block to automatic mode. Enter chains three asynchronous
 * steps, each started from the previous one's callback: a read of FRF_LAST_RUN_INDEX, a write of
 * FRF_EN and FRF_DS_INDEX, and, when modeVal is set, ChangeToAutoServiceMode. Every path that ends
 * inside a callback, failed or not, sets Cancel as the button state.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;





namespace SOLRELIO.DTM5700FFBL
{
    public class MVAborted : MethodPage
    {
        #region Local Variables Declaration
            //Define Variable for intializing the Logger
            private ILogger _Logger;

        #endregion

        #region MethodPage Overrides
            public MVAborted(ILogger logger) : base(logger)
            {
                this._Logger = logger;
            }

            public override void Enter()
            {
                // Without a Controller nothing is flagged, read or written, and the button state
                // is left as it was.
                if (this.Controller == null)
                {
                    return;
                }

                // MeterVerificationInProgress reads SMVAborted back: while it is set, its
                // subscription handler skips the result labels and its storage-write callback does
                // not enable Next.
                this.Controller.SetObject("SMVAborted", 1);

                // The Next state is set and then Disabled, the same pair the other pages use
                // before device work starts; nothing on this page sets Next again, and the
                // callbacks end by setting Cancel.
                this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

                ItemCollection item = new ItemCollection();
                item.Add(new Item("FRF_LAST_RUN_INDEX"));

                // Online read at normal priority; the rest of Enter happens inside this callback
                // once the device answers.
                this.Controller.ReadAsync(
                         new OperationContext
                         {
                             OperationMode = OperationMode.Online,
                             Priority = Priorities.Normal
                         },
                         item,
                         new DeviceReadCallback(delegate (ReadResponse readresponse)
                         {



                             if (this.Controller == null || this.Wizard == null)
                             {
                                 return;
                             }
                             // The result is found by name rather than by position; FirstOrDefault
                             // gives null when the response has no FRF_LAST_RUN_INDEX entry, and
                             // the next check catches that.
                             var itemValueResult = readresponse.ResultCollection.Where(RC => RC.Name == "FRF_LAST_RUN_INDEX").FirstOrDefault();

                             // Without a value there is no index to copy, so the write is skipped
                             // and the page goes straight to Cancel without changing the visible
                             // texts.
                             if (itemValueResult == null || itemValueResult.Value == null)
                             {
                                 _Log.Error("MVAborted :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                                 this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                 return;
                             }

                             // A bad read status also ends the chain here, so the value is not
                             // copied even though it was present.
                             if (StatusCode.IsError(readresponse.Status.Code))
                             {
                                 _Log.Error(string.Format("MVAborted :: Enter : Read is Failed, Response code : {0}",readresponse.Status.Code), LogType.FileOnly);
                                 this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                 return;
                             }

                             // The index read above is written back unchanged as FRF_DS_INDEX,
                             // together with 5 for FRF_EN, in a single write; for example, a read
                             // value of 7 is written as FRF_DS_INDEX = 7.
                             ItemValueCollection item1 = new ItemValueCollection
                                                               {
                                                                 new ItemValue("FRF_EN", 5),
                                                                 new ItemValue("FRF_DS_INDEX", itemValueResult.Value)
                                                               };

                             this.Controller.WriteAsync(
                                 new OperationContext
                                 {
                                     OperationMode = OperationMode.Online,
                                     Priority = Priorities.Normal
                                 },
                                 item1,
                                 new DeviceWriteCallback(writeresponse =>
                                 {

                                     // Checked again because this runs later, after the write has
                                     // completed.
                                     if (this.Controller == null || this.Wizard == null)
                                     {
                                         return;
                                     }
                                     if (writeresponse == null || writeresponse.ResultCollection == null)
                                     {
                                         _Log.Error("MVAborted :: Enter : writeresponse or  writeresponse.ResultCollection is Null.",LogType.FileOnly);
                                         this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                         return;
                                     }

                                     if (StatusCode.IsError(writeresponse.Status.Code))
                                     {
                                         _Log.Error(string.Format("MVAborted :: Enter : Write is Failed, Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
                                         this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                         return;
                                     }

                                     // When modeVal is set, the block mode is restored before the
                                     // cancelled text is shown; without it the page only swaps the
                                     // abort text for the cancelled text.
                                     var operationMode = this.Controller.GetObject("modeVal");
                                    if (operationMode == null)
                                    {
                                        this.HideOrShowControl("MeterVerificationAborted", false);
                                        this.HideOrShowControl("MethodCancelled", true);
                                        this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                    }
                                    else
                                    {
                                        this.HideOrShowControl("MeterVerificationAborted", false);
                                        this.HideOrShowControl("ReturnToAuto", true);
                                        var modeBlockSrvc = new ChangeBlockModeStatus(this.Controller, this._Logger);
                                        // The ReturnToAutoMode abort method is removed before the
                                        // mode change starts, so it is not registered while
                                        // ChangeToAutoServiceMode runs.
                                        this.Wizard.RemoveAbortMethod("ReturnToAutoMode");
                                        if (modeBlockSrvc != null)
                                        {
                                            
                                            // The two enum descriptions are passed as the target
                                            // and actual mode parameter names; the boolean handed
                                            // back to this lambda tells whether the change to
                                            // automatic mode worked.
                                            modeBlockSrvc.ChangeToAutoServiceMode((resultCallback => {


                                                if (this.Controller == null || this.Wizard == null)
                                                {
                                                    return;
                                                }
                                                // On success the ReturnToAuto text is replaced by
                                                // the cancelled text, and on failure by the label
                                                // saying the block is not in Auto; Cancel is set in
                                                // both cases.
                                                if (resultCallback)
                                                {
                                                    this.HideOrShowControl("ReturnToAuto", false);
                                                    this.HideOrShowControl("MethodCancelled", true);
                                                    this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                                }
                                                else
                                                {                                                    
                                                    this.HideOrShowControl("ReturnToAuto", false);
                                                    this.HideOrShowControl("MV_blk_not_Auto_label", true);
                                                    this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                                }
                                            }), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBTargetParam).ToString(),
                                            SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBActualParam).ToString());

                                        }
                                    }

                                }));
                         })
                     );
            }

            /// <summary>
            /// Function to Show or Hide the Respected Layout Control
            /// </summary>
            /// <param name="name">Display Text Control Name</param>
            /// <param name="status">Status Either true or false</param>
            private void HideOrShowControl(string name, bool status)
            {

                var resControl = this.Controller.GetControl(name);

                if (resControl != null)
                {
                    // Controls that are missing or are not a StaticTextBlock are ignored, so a
                    // wrong name changes nothing and raises no error.
                    var resultControl = resControl as SOLRELIO.Controls.StaticTextBlock;
                    if (resultControl != null)
                    {
                        resultControl.Visible = status;

                    }
                }
            }   
        #endregion   
    }
}
