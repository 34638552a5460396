/*
 * Writes the daylight saving setting and moves on to the real time clock page. OnNext aborts to
 * the bad status page when any hot item is invalid. Otherwise it writes dirty hot items
 * asynchronously and queues the clock page on success, or the abort page on an error status. With
 * nothing dirty it clears the queued pages and queues the clock page alone.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    
    
    public class WriteDayLightValue : MethodPage
    {
        public WriteDayLightValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        /// <summary>
        /// Writes the daylight value and calls the real time clock page on Next button Click.
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Wizard))
            {
                return;
            }
            // Invalid items are not written, and the abort page is added on top of any pages
            // already queued.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {

                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            if (Controller.IsDirty)
            {
                // Completion runs later on the write callback, so Controller and Wizard are
                // checked again before the next page is queued.
                Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                {
                    if ((null == Controller) ||
                        (null == Wizard))
                    {
                        _Log.Error("WriteDayLightValue :: OnNext: Returning Null", LogType.FileOnly | LogType.Application);

                        return;
                    }
                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("WriteDayLightValue :: OnNext: Returning Null", LogType.FileOnly | LogType.Application);
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }                    
                    Wizard.AddMethodPage("RealTimeClockPage");
                    callback.Invoke();                    
                });
            }
            else
            {
                // Removing all pages first leaves the clock page as the only next step.
                Wizard.RemoveAllPages();                
                if (Wizard != null)
                {
                    Wizard.AddMethodPage("RealTimeClockPage");
                    callback.Invoke();                    
                }
            }   
        }
    }
}
