/*
 * Sends the user back to re-enter the temperature: on Next it clears every queued page and queues
 * only APITemperatureReEnterPage.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APITempReEnter : MethodPage
    {
        #region Private Members

        ILogger _Logger;
        private ushort value;

        #endregion


        #region Constructor/Destructor

        public APITempReEnter(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }



        #endregion

       

        #region Public Members

        public override void OnNext(LoadNextCallback callback)
        {
            if(Wizard ==null)
            {
                return;
            }


            // Clearing first means the re-entry page is the only one left to load.
            Wizard.RemoveAllPages();

            if (Wizard == null)
            {
                _Log.Error("APIEnterValue :: OnNext : Wizard is null.", LogType.FileAndUI);
                return;
            }

            Wizard.AddMethodPage("APITemperatureReEnterPage");
            callback();
            return;



        }
        #endregion
    }
}
