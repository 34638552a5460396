/*
 * Validates and writes the APM time zone offset. OnNext reads the offset item from the controller
 * and aborts when any hot item is invalid. A parsed offset outside -24 to 24 queues the offset
 * validation page. Otherwise the dirty hot items are written asynchronously before the daylight
 * page is queued. A clean controller skips the write and moves to the daylight page directly.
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

    
    
    public class APMOffsetValue : MethodPage
    {
        public APMOffsetValue(ILogger logger)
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
        /// Write the Offset value into the device if change in offset is valid 
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Controller.Device) || (null == Wizard))
            {
                _Log.Error("APMOffsetValue :: OnNext : value is Null", LogType.FileOnly | LogType.Application);
                return;
            }

            // The offset item's UserValue holds the user's entry; if the item or its value is
            // missing, Next only logs.
            DataItem offset = Controller.GetItem("APM_TIME_ZONE_OFFSET");
            if ((null == offset) || (null == offset.UserValue))
            {
                _Log.Error("APMOffsetValue :: OnNext : value is Null", LogType.FileOnly | LogType.Application);
                return;
            }

            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                // All queued pages are dropped, so the abort page is the only one left.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("APMOffsetValue :: OnNext : Wizard is null.", LogType.FileOnly | LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            ItemValueCollection valueCollection = new ItemValueCollection();
            valueCollection.Add(new ItemValue("APM_TIME_ZONE_OFFSET", offset));

            double offestValue;
            // The user value is parsed from its text form. A value that is not a number returns
            // without invoking the callback.
            if (!double.TryParse(offset.UserValue.ToString(), out offestValue))
            {
                return;
            }
            // The bounds are inclusive: 24 and -24 pass, while 24.5 or -25 queue the validation
            // page.
            if (offestValue < -24 || offestValue > 24)
            {
                this.Wizard.AddMethodPage("APMOffsetValidationPage");
                callback.Invoke();
                return;
            }
            // Only pending edits are written. WriteHotItemsAsync sends them at normal priority and
            // reports back on the callback.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                {
                    if ((null == Controller) || (null == Controller.Device) ||
                        (null == Wizard))
                    {
                        return;
                    }

                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("APMOffsetValue :: OnNext : writeResponse or Collection is Null", LogType.Application | LogType.FileOnly);
                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("APMOffsetValue : Write is Failed, Response Code : {0}", writeResponse.Status.Code), LogType.Application | LogType.FileOnly);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }                    
                    // After a good write, the validation page is removed in case an earlier
                    // out-of-range entry queued it. The daylight page then follows.
                    Wizard.RemovePage("APMOffsetValidationPage");
                    Wizard.AddMethodPage("APMDayLightPage");
                    callback.Invoke();                   
                });
            }
            else
            {
                // With no pending edits, nothing is written and the flow moves on to the daylight
                // page.
                Wizard.AddMethodPage("APMDayLightPage");
                callback.Invoke();
            }           

        }
    }
}
