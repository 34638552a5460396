/*
 * Validates a permanent license upload. On entry it disables the action buttons and reads
 * DEVICE_UNIQUE_ID from the device. It shows that ID in hexadecimal on the "Uploadlabel" text
 * block and then enables the widgets and Next. On Next, changed hot items are written with high
 * priority. A missing or failed write response queues PermanentLicenceFailedPage. Success, or
 * having nothing to write, clears the queued pages and queues PermanentLicencePassedPage.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadPermanentKeyValidate : MethodPage
    {
        /// <summary>
        /// This holds the outcome of the last parse of the device ID.
        /// </summary>
        private bool _Result = false;
        /// <summary>
        /// This holds the parsed device ID that the label shows in hexadecimal.
        /// </summary>
        private uint value = 0;
        public UploadPermanentKeyValidate(ILogger logger)
        : base(logger)
        {
            //Empty constructor
        }

        public override void Enter()
        {
            // The base entry logic runs first, before this page's own checks.
            base.Enter();
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;

            // The buttons stay disabled until the read callback finishes and enables Next.
            Wizard.SetActionButtonState(SOLRELIO.UI.MethodPageButtonState.Disabled);

            ItemCollection readCollection = new ItemCollection();
            readCollection.Add(new Item("DEVICE_UNIQUE_ID"));
            // Unlike the writes on other pages, this read uses a default OperationContext.
            Controller.ReadAsync(new OperationContext(), readCollection, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                if (Wizard == null || Controller == null)
                    return;

                // This return happens before the buttons are re-enabled, so after a missing
                // response they stay disabled.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("UploadPermanentKeyValidate::Enter:Response or ResultCollection is null", LogType.FileOnly);
                    return;
                }

                // If the item is absent or has no value, the label is left unchanged but Next is
                // still enabled below.
                if (readResponse.ResultCollection.Contains("DEVICE_UNIQUE_ID") && readResponse.ResultCollection["DEVICE_UNIQUE_ID"].Value != null)
                {
                    // The value is parsed as decimal unsigned 32-bit text; a negative number or
                    // one above 4294967295 fails.
                    _Result = UInt32.TryParse(readResponse.ResultCollection["DEVICE_UNIQUE_ID"].Value.ToString(), out value);
                    // A parse failure returns before the buttons are re-enabled, so Next stays
                    // disabled.
                    if (_Result == false)
                    {
                        _Log.Error("UploadPermanentKeyValidate::Enter:Fail to parse blockInstance value.", LogType.FileOnly);
                        return;
                    }

                    IControl control = Controller.GetControl("Uploadlabel");
                    if (control != null)
                    {
                        StaticTextBlock widgetIcon = control as StaticTextBlock;
                        if (widgetIcon != null)
                        {
                            // The "X" format gives uppercase hexadecimal without leading zeros, so
                            // an ID of 305419896 is shown as 12345678.
                            string uploadLabelDescription = string.Format("Unique device ID for your device is: {0} ", value.ToString("X"));
                            if (uploadLabelDescription != null)
                            {
                                widgetIcon.SetLabelText(uploadLabelDescription);
                            }
                        }
                    }
                }
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
                return;

            // A write is attempted only when the controller reports changes.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(SOLRELIO.Core.Priorities.High, delegate(SOLRELIO.Client.WriteResponse writeResponse)
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // Unlike the trim pages, a missing response here still advances the wizard, to
                    // the failure page.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        Wizard.AddMethodPage("PermanentLicenceFailedPage");
                        callback();
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        Wizard.AddMethodPage("PermanentLicenceFailedPage");
                        callback();
                    }
                    else
                    {
                        // All queued pages are cleared so the passed page is the only one that
                        // follows.
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            _Log.Error("UploadPermanentKeyValidate :: OnNext : Wizard is null.", LogType.FileOnly);
                            return;
                        }
                        Wizard.AddMethodPage("PermanentLicencePassedPage");
                        callback();
                    }
                });
            }
            else
            {
                // With nothing to write, the license counts as passed.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("UploadPermanentKeyValidate :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("PermanentLicencePassedPage");
                callback();
            }
        }
    }
}
