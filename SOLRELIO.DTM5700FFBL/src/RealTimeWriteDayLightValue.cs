/*
 * Writes the daylight saving settings and returns to the real-time clock page. Invalid hot items
 * send the method to the bad-status abort page, and so does a failed write. A successful write, or
 * a page with no edits, queues the real-time clock page next.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeWriteDayLightValue method page
    /// </summary>
    public class RealTimeWriteDayLightValue : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>        
        public RealTimeWriteDayLightValue(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides default enter operation
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        /// <summary>
        /// Overrides default onNext operation
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            { return; }
            // Checked before writing, so no write is attempted while the controller reports an
            // invalid hot item.
            bool invalidHotItems = Controller.IsInValidHotItemsExist();
            if (invalidHotItems)
            {
                Wizard.AddMethodPage(NavigationPage.BadStatusAbortPage);
                callback();
            }
            else
            {
                // Without edits no write is made, and the clock page follows directly.
                if (Controller.IsDirty)
                {
                    Controller.WriteHotItemsAsync(Core.Priorities.Normal, (writeResponse) =>
                        {
                            if (Controller == null || Wizard == null)
                            {
                                _Log.Error("WriteDayLightValue :: OnNext: Returning Null", Util.LogType.Application);
                                return;
                            }
                            // A missing response or result collection is logged, and no page is
                            // queued.
                            if (writeResponse == null || writeResponse.ResultCollection == null)
                            {
                                _Log.Error("WriteDayLightValue :: OnNext: Returning Null", Util.LogType.Application);
                                return;
                            }
                            // The overall write status decides the outcome. An error ends at the
                            // bad-status abort page.
                            if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                            {
                                Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.BadStatusAbortPage);
                                callback();
                            }
                            else
                            {
                                // After a successful write the wizard continues to the real-time
                                // clock page.
                                Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.RealTimeClockPage);
                                callback();
                            }
                        });
                }
                else
                {
                    if (Wizard != null)
                    {
                        Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.RealTimeClockPage);
                        callback();
                    }
                }
            }
        }
    }
}
