/*
 * Lets the user choose between a permanent and a temporary license upload. Enter enables the
 * widgets and the Next button. OnNext reads the bindable items and queues PermanentLicencePage if
 * Permanent_License_Btn holds "True". Otherwise it queues TemporaryLicencePage if
 * Temporary_License_Btn holds "True". If neither does, it queues UploadLicenceReturnToAutoMode.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadPermanentOrTemporyKey : MethodPage
    {
        private bool result = false;
        public UploadPermanentOrTemporyKey(ILogger logger)
        : base(logger)
        {
            //Empty Constructor
        }

        public override void Enter()
        {
            if (Wizard == null)
                return;
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
                return;

            Controls.DataItemCollection itemCollection = Controller.BindableItemCollection;
            // With no bindable items, the method returns without calling callback, so the wizard
            // stays on this page.
            if (itemCollection == null || itemCollection.Count == 0)
            {
                _Log.Error("UploadPermanentOrTemporyKey:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }

            // The permanent option is checked first, so it wins if both items hold "True". The
            // comparison is case-sensitive against "True", which is how a true bool prints.
            if (itemCollection.Contains("Permanent_License_Btn") && itemCollection["Permanent_License_Btn"].UserValue != null
                && itemCollection["Permanent_License_Btn"].UserValue.ToString() == "True")
            {
                Wizard.AddMethodPage("PermanentLicencePage");
                callback();
            }
            else if (itemCollection.Contains("Temporary_License_Btn") && itemCollection["Temporary_License_Btn"].UserValue != null
                && itemCollection["Temporary_License_Btn"].UserValue.ToString() == "True")
            {
                Wizard.AddMethodPage("TemporaryLicencePage");
                callback();
            }
            else
            {
                _Log.Error("UploadPermanentOrTemporyKey::OnNext:Cannot find controls.", LogType.FileOnly);
                Wizard.AddMethodPage("UploadLicenceReturnToAutoMode");
                callback();
            }
        }
    }
}
