namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// InValidTime method page
    /// </summary>
    public class InValidTime : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public InValidTime(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        

        /// <summary>
        /// The overrides default onNext operation
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // Clears all queued pages so the date-time page is the only step that follows.
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("InValidTime :: OnNext : Wizard is null.", Util.LogType.Application);
                return;
            }
            // Sends the user back to re-enter the date and time.
            Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.RealTimeClockPage);
            callback();
        }
    }
}
