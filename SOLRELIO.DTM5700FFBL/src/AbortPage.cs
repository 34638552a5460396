using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class AbortPage.
    /// This Class implemented to abort the Channel B Fault Settings.
    /// </summary> 
    public class AbortPage : MethodPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AbortPage class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        public AbortPage(ILogger logger)
            : base(logger)
        {
            // intentionally it's left it blank.
        }
        #endregion

        #region override Method(s)

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to next page.
        /// </summary>
        /// <param name="callback">Callback which contains next page id.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // A set "blockmodeVal" means the block was put out of service earlier, so an abort
            // must first return it to automatic before finishing.
            object blockObj = Controller.GetObject("blockmodeVal");
            if (blockObj == null)
            {
                Wizard.AddMethodPage("CancelPage");
            }
            else
            {
                Wizard.AddMethodPage("ReturnDTBToAutoMode");
            }
            callback();
        }
        #endregion
    }
}
