namespace SOLRELIO.DTM5700FFBL
{
    using System.Linq;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Util;
    using SOLRELIO.UI;

    /// <summary>
    /// Page shown for an invalid zero time. Next sends the user back to enter the time again.
    /// </summary>
    public class InValidZeroTime : MethodPage
    {
        #region Constructor

       /// <summary>
       ///  method to intilaize blanket class
       /// </summary>
       /// <param name="logger"></param>
        public InValidZeroTime(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

       /// <summary>
       ///  overridden method which comes from base class.
       ///  used for do actions before navigating to next page.
       /// </summary>
       /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // remove all the method pages as we are taking another snap shot from measurement time
            Wizard.RemoveAllPages();

            // If Wizard is null, do nothing
            if (Wizard == null)
            {
                _Log.Error("InValidZeroTime :: OnNext : Wizard is null.", LogType.FileOnly);
                return;
            }
            Wizard.AddMethodPage("EnterZeroTimePage");
            callback();

        }
        #endregion
    }
}
