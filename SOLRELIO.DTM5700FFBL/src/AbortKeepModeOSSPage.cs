namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Client;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.Core;

    /// <summary>
    /// Abort page that stops the zero by writing ZERO_CAL = 0 and leaves the block mode unchanged.
    /// </summary>
    public class AbortKeepModeOSSPage : MethodPage
    {
        #region Constructor

       /// <summary>
        /// Initialies the class with the logger
        /// </summary>
        /// <param name="logger"></param>
        public AbortKeepModeOSSPage(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

       /// <summary>
        /// This method would initialize any values when the wizard is entered
        /// </summary>
        public override void Enter()
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                return;
            }
            // to avoid showing the old graph data measured in previous page
            Controller.SetObject("AutoZeroAborted", 1);

            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);

            // Creating Value Collection to have ZERO_CAL Value set to 0
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("ZERO_CAL", 0));


            // Finish is enabled only after a successful write. On any failure the page stays with
            // Cancel and Abort only.
            Controller.WriteAsync(new OperationContext
            {
                Priority = Priorities.High,
                OperationMode = OperationMode.Online
            }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("AbortKeepModeOSSPage :: Enter : writeResponse or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(String.Format("AbortKeepModeOSSPage :: Enter : Write is Failed , Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    return;
                }
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
            });
        }

        #endregion
    }
}
