/*
 * Wizard page that shows the device's unique ID and then stores the temporary key. Enter reads
 * DEVICE_UNIQUE_ID, shows it in hexadecimal on Uploadlabel, and enables Next. OnNext writes any
 * pending hot items and picks TemporaryLicencePassedPage or TemporaryLicenceFailedPage from the
 * write result before invoking the callback. When nothing is dirty, the page goes straight to the
 * passed page.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadTemporaryKeyValidate : MethodPage
    {
        #region fields
        ILogger logger;
        bool _Result;
        ReadFeatures gennMethods;
        /// <summary>
        /// Holds the device unique ID parsed in Enter, which is shown in hexadecimal.
        /// </summary>
        uint value;
        #endregion
        #region construction
        public UploadTemporaryKeyValidate(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        #region override
        public override void Enter()
        {
            base.Enter();

            if (Controller == null || Controller.Device == null || Wizard == null)
                return;

            // Only Cancel is available until the ID read completes.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            ItemCollection items = new ItemCollection();
            items.Add(new Item("DEVICE_UNIQUE_ID"));
            Controller.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                if (Wizard == null || Controller == null)
                    return;

                // On a missing response the page stays with only Cancel available.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("UploadTemporaryKeyValidate::Enter:Response or ResultCollection is null", LogType.Application);
                    return;
                }
                else if (readResponse.ResultCollection.Contains("DEVICE_UNIQUE_ID") && readResponse.ResultCollection["DEVICE_UNIQUE_ID"].Value != null)
                {
                    // A value that is not an unsigned integer is logged and leaves Next disabled.
                    _Result = uint.TryParse(readResponse.ResultCollection["DEVICE_UNIQUE_ID"].Value.ToString(), out value);
                    if (!_Result)
                    {
                        _Log.Error("UploadTemporaryKeyValidate::Enter:Fail to parse blockInstance value.", LogType.Application);
                        return;
                    }
                    IControl Uploadlabel = Controller.GetControl("Uploadlabel");
                    if (Uploadlabel != null)
                    {
                        StaticTextBlock StaticTextBlockId = Uploadlabel as StaticTextBlock;

                        if (StaticTextBlockId != null)
                        {
                            // The format X writes the ID in uppercase hexadecimal, so 305419896
                            // becomes 12345678.
                            string messageId = string.Format("Unique device ID for your device is: {0} ", value.ToString("X"));

                            if (messageId != null)
                                StaticTextBlockId.SetLabelText(messageId);
                        }
                    }
                }
                // This is reached both after the ID is shown and when the result holds no ID at
                // all, so Next is enabled in either case.
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            // Pending edits are written as hot items before moving on, and with nothing dirty the
            // wizard goes straight to the passed page.
            if (Controller.IsDirty)
            {

                Controller.WriteHotItemsAsync(Priorities.Event, delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Wizard == null)
                        return;
                    // A null response or result collection is treated as a pass, but unlike the
                    // success path the existing pages are not removed first.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        Wizard.AddMethodPage("TemporaryLicencePassedPage");
                        callback.Invoke();
                        return;
                    }
                    // An error status leads to the failed page, and the queued pages are kept.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        Wizard.AddMethodPage("TemporaryLicenceFailedPage");
                        callback.Invoke();
                        return;
                    }
                    // Success clears every queued page, so TemporaryLicencePassedPage is the only
                    // one left to load.
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("UploadPermanentKeyRetry :: OnNext : Wizard is null.", LogType.Application);
                        return;
                    }
                    Wizard.AddMethodPage("TemporaryLicencePassedPage");
                    callback.Invoke();
                    return;
                });
            }
            else
            {
                // This takes the same path as a successful write, since there is nothing to store.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("UploadPermanentKeyRetry :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("TemporaryLicencePassedPage");
                callback.Invoke();
            }
        }
        #endregion
    }
}
