/*
 * Chooses the page that follows an aborted matrix-data entry: with no "blockmodeVal" object stored
 * on the controller the wizard goes to the cancel page, otherwise to a page that returns the block
 * to automatic mode.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class AbortEnterMatrixData : MethodPage
    {
        public AbortEnterMatrixData(ILogger logger)
            : base(logger)
        {
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            object TBStatus = Controller.GetObject("blockmodeVal");
            if (TBStatus == null)
            {
                Wizard.AddMethodPage("CancelPage");
            }
            else
            {
                Wizard.AddMethodPage("ReturnCMToAutoMode");
            }
            callback();
        }
    }
}
