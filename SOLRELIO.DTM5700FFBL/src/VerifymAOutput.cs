/*
 * Asks whether the mA output reading is correct and routes the trim loop. The answer comes from
 * the btn_Yes item. The stage comes from the controller object "MAOutput": EntermAOutputLowTrim
 * sets it to a non-null value and EntermAOutputHighTrim sets it to null. On Yes, the low stage
 * moves to SetmAOutputTo20mAPage and the high stage moves to TrimmaOutputExitPage. On No, the same
 * trim page is queued again.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class VerifymAOutput : MethodPage
    {
        public VerifymAOutput(ILogger logger)
        : base(logger)
        {

        }

        public override void Enter()
        {
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            object maOutputVal = Controller.GetObject("MAOutput");
            DataItem dataItemRadioButtonList_Yes = Controller.GetItem("btn_Yes");

            // Anything other than the string "True", including a missing item or a null value,
            // counts as No.
            if (dataItemRadioButtonList_Yes != null && dataItemRadioButtonList_Yes.UserValue != null && dataItemRadioButtonList_Yes.UserValue.ToString() == "True")
            {
                // All queued pages are cleared so the chosen page is the only one that follows.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("VerifymAOutput :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage(maOutputVal != null ? "SetmAOutputTo20mAPage" : "TrimmaOutputExitPage");
            }
            else
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("VerifymAOutput :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage(maOutputVal != null ? "EntermAOutputLowTrim" : "EntermAOutputHighTrim");
            }

            // Callback is reached by both branches after a page is queued.
            callback();
        }
    }
}
