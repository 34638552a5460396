namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Core;

    /// <summary>
    /// Writes ZERO_RESTORE_PREVIOUS = 1 to make the device restore its previous zero.
    /// </summary>
    public class PerformPreviousZero : MethodPage
    {
        #region Constructor
       /// <summary>
       ///  method to intilaize bleanket class
       /// </summary>
       /// <param name="logger"></param>
        public PerformPreviousZero(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Public Methods

       /// <summary>
       ///  Overridden method which comes from base class.
       ///  used for initializing or loading the values when wizard start.
       /// </summary>
        public override void Enter()
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Back);
        }

       /// <summary>
       ///  overridden method whcih comes from base class.
       ///  used for do actions before navigating to next page.
       /// </summary>
       /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                return;
            }

            // This replaces the Back state set in Enter, so the user cannot navigate during the
            // write.
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("ZERO_RESTORE_PREVIOUS", 1));

            Controller.WriteAsync(new OperationContext
            {
                OperationMode = OperationMode.Online,
                Priority = Priorities.High
            }, itemValueCollection, delegate(WriteResponse writeresponse)
            {
                // If controller is null, do nothing
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeresponse == null || writeresponse.ResultCollection == null)
                {
                    _Log.Error("PerformPreviousZero :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // A failed write leads to BadStatusAbortPage. A null response only logs, and in
                // that case callback is never called.
                if (StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(string.Format("PerformPreviousZero :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
                Wizard.AddMethodPage("PreviousZeroRestoredPage");
                callback();
            });
        }

        #endregion
    }
}
