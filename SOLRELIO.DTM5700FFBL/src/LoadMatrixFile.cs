/*
 * Loads a matrix file into the device in stages that start in OnNext. A first online write sets
 * CONF_FILE_TYPE and CONF_FILE_RESTORE. Once that write succeeds, the layout switches to the
 * transfer acknowledgement and a second write sends the curve number and file name the user
 * entered. MatrixResult then polls CONF_FILE_STATUS from a thread-pool thread until the status is
 * no longer 2, and chooses FailedToLoadMatrixPage or LoadSuccessfulPage; read failures go through
 * AbortPolling to AbortPage. The LoadNextCallback travels through the polling as the first element
 * of an object array, and the isValue field decides whether a read first waits.
 */
using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <see cref="LoadMatrixFile">
    /// Defines the <see cref=" methods and variables for handling the matrix file loading in the method"/> class.
    /// </see>
    public class LoadMatrixFile : MethodPage
    {
      /// <summary>
      ///  isValue valuable to delay Matrix status read the file loading
      /// </summary>
        private bool isValue;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadMatrixFile" /> class.
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method.</exception>
        public LoadMatrixFile(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        /// <summary>
        /// Fires when Next action button is used 
        /// </summary>
        /// <param name="callback">The instance of the callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Both user values are checked before anything is written, so a missing curve number
            // or file name stops the load with the device untouched and the button still active.
            DataItem matrixItem = Controller.GetItem("CONF_FILE_CURVE_NUM");
            if (matrixItem == null || matrixItem.UserValue == null)
            {
                _Log.Error("SaveMatrixFile :: OnNext: matrixItem  or matrixItem.UserValue is Null.", LogType.Application);
                return;
            }

            DataItem fileItem = Controller.GetItem("CONF_FILE_NAME");
            if (fileItem == null || fileItem.UserValue == null)
            {
                _Log.Error("SaveMatrixFile :: OnNext: fileItem  or fileItem.UserValue is Null.", LogType.Application);
                return;
            }

            // The type and restore flags are sent in a write of their own, and the curve number
            // and file name follow only after that write succeeds.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(new ItemValue("CONF_FILE_TYPE", 5));
            itemsToWrite.Add(new ItemValue("CONF_FILE_RESTORE", 1));

            // The button stays disabled for the whole write-and-poll sequence; only a queued page
            // and the callback move the wizard on.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Core.Priorities.Normal }, itemsToWrite, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("SaveMatrixFile :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // A failed first write leads to AbortPage without sending the file details.
                if (StatusCode.IsError(writeResponse.Status.Code))
                {
                    _Log.Error(string.Format("SaveMatrixFile :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.Application);
                    Wizard.AddMethodPage("AbortPage");
                    callback();
                    return;
                }

                // ControlsLayout and TransferAckLayout are layouts rather than text blocks, which
                // is why this class's HideOrShowControl accepts any IControl.
                HideOrShowControl("ControlsLayout", false);
                HideOrShowControl("TransferAckLayout", true);

                // The collection is reused for the second write, so clearing it keeps the type and
                // restore items from being sent again; the matrixItem and fileItem captured above
                // supply the new values.
                itemsToWrite.Clear();
                itemsToWrite.Add(new ItemValue("CONF_FILE_CURVE_NUM", matrixItem.UserValue));
                itemsToWrite.Add(new ItemValue("CONF_FILE_NAME", fileItem.UserValue));

                Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Core.Priorities.Normal }, itemsToWrite, delegate(WriteResponse writeResult)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (writeResult == null || writeResult.ResultCollection == null)
                    {
                        _Log.Error("SaveMatrixFile :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.Application);
                        return;
                    }

                    if (StatusCode.IsError(writeResult.Status.Code))
                    {
                        _Log.Error(string.Format("SaveMatrixFile :: OnNext : Write is Failed : Response code : {0}", writeResult.Status.Code), LogType.Application);
                        Wizard.AddMethodPage("AbortPage");
                        callback();
                        return;
                    }

                    // MatrixResult can sleep for three seconds, so it runs on a thread-pool thread
                    // instead of blocking the thread that delivered this write response.
                    ThreadPool.QueueUserWorkItem(delegate(object state)
                    {
                        MatrixResult(new object[] { callback });
                    }, null);
                });
        });
        }

        /// <summary>
        /// Ends the polling on the abort page.
        /// </summary>
        /// <param name="State">Object Array holding the LoadNextCallback</param>
        private void AbortPolling(object State)
        {
            // Recovers the callback from the first element of the state array; a null, empty or
            // wrongly typed state, or a missing wizard, makes this do nothing.
            object[] array = State as object[];
            LoadNextCallback callback = (array != null && array.Length > 0) ? array[0] as LoadNextCallback : null;
            if (callback != null && Wizard != null)
            {
                Wizard.AddMethodPage("AbortPage");
                callback();
            }
        }

        /// <summary>
        /// Reads the Matrix File status and displays the results as per the Matrix File Status 
        /// </summary>
        /// <param name="State">Object Array</param>
        /// <remarks>State object must be an object array holding the LoadNextCallback</remarks>
        /// <returns>None</returns>
        public void MatrixResult(object State)
        {
            // isValue stays false until the first status of 2 arrives, so the first read of this
            // instance waits three seconds and every later poll is issued at once.
            if (!isValue)
            {
                System.Threading.Thread.Sleep(3000);
            }

            if (Controller != null && Wizard != null)
            {
                ItemCollection items = new ItemCollection();
                items.Add(new SOLRELIO.Data.Item("CONF_FILE_STATUS"));

                Controller.ReadAsync(new OperationContext() { Priority = Core.Priorities.Normal, OperationMode = OperationMode.Online }, items, delegate(ReadResponse readresponse)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (readresponse == null || readresponse.ResultCollection == null)
                    {
                        _Log.Error("SaveMatrixFile :: MatrixResult : readresponse or  readresponse.ResultCollection is Null.", LogType.Application);
                        AbortPolling(State);
                        return;
                    }

                    if (readresponse.ResultCollection["CONF_FILE_STATUS"].Value == null)
                    {
                        _Log.Error("SaveMatrixFile :: MatrixResult : readresponse or  readresponse.ResultCollection is Null.", LogType.Application);
                        AbortPolling(State);
                        return;
                    }

                    // An error status aborts as well, even when a value came back.
                    if (StatusCode.IsError(readresponse.Status))
                    {
                        _Log.Error(string.Format("SaveMatrixFile :: MatrixResult : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.Application);
                        AbortPolling(State);
                       return;
                    }

                    ushort value = 0;

                    // The status is parsed as a ushort, so a negative or non-numeric value ends at
                    // the abort page.
                    if (!ushort.TryParse(readresponse.ResultCollection["CONF_FILE_STATUS"].Value.ToString(), out value))
                    {
                        _Log.Error(string.Format("SaveMatrixFile :: MatrixResult : Failed to Convert the Value {0}", readresponse.ResultCollection["CONF_FILE_STATUS"].Value), LogType.Application);
                        AbortPolling(State);
                        return;
                    }

                    // The state array is checked only once a status is known, because each final
                    // branch calls the callback it holds.
                    object[] array = State as object[];

                    if ((Controller == null) || (array == null) || (array.Length <= 0))
                    {
                        _Log.Error("SaveMatrixFile :: MatrixResult : array or array.Length is Null", LogType.Application);
                        return;
                    }

                    LoadNextCallback callback = array[0] as LoadNextCallback;

                    if (callback == null)
                    {
                        _Log.Error("SaveMatrixFile :: MatrixResult : callback object is Null", LogType.Application);
                        return;
                    }

                    // Status 2 is read again at once: isValue is set so the recursive call skips
                    // the delay and issues another read from inside this callback. Status 1 means
                    // failure, and any other value, for example 0, counts as success.
                    if (value == 2)
                    {
                        isValue = true;
                        MatrixResult(State);
                    }
                    else if (value == 1)
                    {
                        Wizard.AddMethodPage("FailedToLoadMatrixPage");
                        callback();
                    }
                    else
                    {
                        Wizard.AddMethodPage("LoadSuccessfulPage");
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Hides/ Shows the controls
        /// </summary>
        /// <param name="name">name of the control</param>
        /// <param name="status">toggle between hide/show</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Any IControl is toggled here, not only text blocks, so whole layouts can be hidden
            // or shown.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl stackLayoutCntrl = control;

                if (stackLayoutCntrl != null)
                {
                    stackLayoutCntrl.Visible = status;
                }
            }
        }
    }
}
