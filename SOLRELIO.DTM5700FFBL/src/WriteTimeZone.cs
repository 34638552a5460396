/*
 * Reads and writes the APM time zone. Enter disables the action button, reads the time zone item
 * from the device asynchronously, and re-enables Next when the read returns, whether it succeeded
 * or failed. OnNext aborts on invalid hot items. Otherwise it writes the user's time zone value
 * online at normal priority. On success it removes the date-time setting page and queues either
 * the offset page or the daylight page, depending on the chosen value.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Linq;
    using SOLRELIO.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Delegates;
    using SOLRELIO.Common;
    
    #region WriteTimeZone
    /// <summary>
    /// This class Shows and configures the device with necessary details
    /// </summary>
    public class WriteTimeZone : MethodPage
    {
        public WriteTimeZone(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// Reads the time zone from the device and
        /// updates the buttons on the page.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Next stays disabled until the read of APM_TIME_ZONE completes, so the user cannot
            // press it while the read is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var paramCollection = new ItemCollection();
            paramCollection.Add(new Item("APM_TIME_ZONE"));   
            Controller.ReadAsync(new OperationContext(), paramCollection, readResponse =>
                {
                    if ((null == Controller) ||
                        (null == Controller.Device) || (null == Wizard))
                    {
                        _Log.Error("WriteTimeZone:: Enter: value is Null", LogType.FileOnly | LogType.Application);
                        return;
                    }

                    // Both a good and a failed read enable Next; the status only changes which
                    // message is logged.
                    if (StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Info("WriteTimeZone:: Enter: Read successfull", LogType.FileOnly | LogType.Application);
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        return;
                    }

                    _Log.Error("WriteTimeZone :: Enter : Read Failed", LogType.FileOnly | LogType.Application);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    return;
                });
        }

        /// <summary>
        /// Writes the time zone value to the device
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == Controller)
            {
                return;
            }

            // The item's UserValue is the selection to write. If the item or its value is missing,
            // Next does nothing.
            var TimeZone = Controller.GetItem("APM_TIME_ZONE");
            if ((null == TimeZone) || (null == TimeZone.UserValue))
            {
                return;
            }

            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
            }
            else
            {
                //// Write commands
                var valueCollection = new ItemValueCollection();
                // Unlike the hot-item pages, this writes one explicit item value directly, whether
                // or not the controller is dirty.
                valueCollection.Add(new ItemValue("APM_TIME_ZONE", TimeZone.UserValue));

                // The write runs online at normal priority and reports back on the callback.
                Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, valueCollection, writeresponse =>
                {
                    if ((null == Controller) ||
                        (null == Controller.Device) || (null == Wizard))
                    {
                        _Log.Error("WriteTimeZone :: OnNext : Returning null", LogType.FileOnly | LogType.Application);
                        return;
                    }
                    if (null == writeresponse || null == writeresponse.ResultCollection)
                    {
                        _Log.Error("WriteTimeZone :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.Application | LogType.FileOnly);
                        return;
                    }
                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        _Log.Error(string.Format("RealTimeClock :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.Application | LogType.FileOnly);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    // The decision compares the text form of the selection. A value whose string
                    // is "33" leads to the offset page; any other value skips it and goes to the
                    // daylight page.
                    if (TimeZone.UserValue.ToString() == "33")
                    {
                        // The date-time setting page is removed in both branches before the next
                        // page is added.
                        Wizard.RemovePage("DateTimeSettingPage");
                        Wizard.AddMethodPage("APMOffsetPage");
                        callback.Invoke();
                    }
                    else
                    {
                        Wizard.RemovePage("DateTimeSettingPage");
                        Wizard.AddMethodPage("APMDayLightPage");
                        callback.Invoke();
                    }
                });
            }
        }
    }
    #endregion WriteTimeZone
}
