using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    /// <see cref="CMLockUnlockBadStatusAbort">
    /// Defines the <see cref=" methods and variables for handling the Badstatus  in the method"/> class.
    /// </see>
    public class CMLockUnlockBadStatusAbort : MethodPage
    {
        /// <summary>
        /// Abort Method Callback Delegate variable
        /// </summary>
        private static AbortMethodCallback _AbortMethodCallback;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CMLockUnlockBadStatusAbort" /> class
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method</exception>
        public CMLockUnlockBadStatusAbort(ILogger logger)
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
            
            // On a bad status, this decides whether the registered abort methods have to run to
            // restore the block mode.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMLockUnlockBadStatusAbort::Controller is Null", LogType.Application);
                return;
            }

            object deviceModeObj = Controller.GetObject("blockmodeVal");
            if (deviceModeObj == null)
            {
                Wizard.AddMethodPage("CancelPage");
                callback();
                return;
            }

            int deviceModeValue;
            bool success = Int32.TryParse(deviceModeObj.ToString(), out deviceModeValue);
            if (success)
            {
                // 8 means the block was moved out of AUTO, so the abort methods are processed. The
                // callback is not called on this path.
                if (deviceModeValue == DTM5700FFConstants.ModeAuto)
                {
                    Wizard.ProcessAbortMethods(delegate(bool methodCallback)
                    {
                        return;
                    });
                    return;
                }
                else
                {
                    // Otherwise there is no mode to restore, so the abort step is dropped before
                    // the cancel page is shown.
                    Wizard.RemoveAbortMethod("CMLockReturnToAutoModePage");
                    Wizard.AddMethodPage("CancelPage");
                    callback();
                }
            }
        }
    }
}
