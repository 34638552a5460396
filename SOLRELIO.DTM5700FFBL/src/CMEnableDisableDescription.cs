/*
 * Shows one of two description texts according to the CM_CURVE_LOCK value read from the device,
 * then picks the next wizard page from the shared blockmodeVal controller object. Enter enables
 * Next at once and reads the lock asynchronously. Its callback hides PleaseWaitMessage and reveals
 * the matching text through HideOrShowControl. OnNext makes no device call: a stored mode equal to
 * DTM5700FFConstants.ModeAuto queues CMLockDeviceAutoServicePage, and any other parsed mode or no
 * stored object queues MethodCompletePage before the callback loads it.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// CMEnableDisableDescription
    /// </summary>
    public class CMEnableDisableDescription : MethodPage
    {
        #region Private Member Variables
        /// <summary>
        /// CM Switch Option Selected value
        /// </summary>
        private int deviceModeValue;

        /// <summary>
        /// Instance of the logger
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Read value 1
        /// </summary>
        private bool _Result;

        /// <summary>
        /// Read value
        /// </summary>
        private int value;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CMEnableDisableDescription" /> class
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method</exception>
        public CMEnableDisableDescription(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// On Page Load
        /// </summary>
        public override void Enter()
        {
            // Without a controller, device or wizard the page does nothing, so the action button
            // keeps whatever state it already had.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }

            ////Set next action button
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ItemCollection items = new ItemCollection();
            items.Add(new SOLRELIO.Data.Item("CM_CURVE_LOCK"));

            if (items == null || items.Count <= 0)
            {
                return;
            }

            // Next is enabled before this read returns, so OnNext does not wait for it; the read
            // only decides which text is shown.
            Controller.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                // The callback runs later, after the page may have gone, so the wizard, controller
                // and device are checked again before they are touched.
                if (Wizard == null || Controller == null || Controller.Device == null)
                {
                    return;
                }

                // A missing response, collection, entry or value is logged and leaves
                // PleaseWaitMessage on screen with neither description shown.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("CM_CURVE_LOCK") || readResponse.ResultCollection["CM_CURVE_LOCK"].Value == null)
                {
                    _Log.Error("CM_EnableDisableDescription::Enter:Response or ResultCollection is null", LogType.Application);
                    return;
                }

                // The value is parsed from its string form, so a boxed number and a numeric string
                // both work; for example a value whose text is "1" gives 1.
                _Result = Int32.TryParse(readResponse.ResultCollection["CM_CURVE_LOCK"].Value.ToString(), out value);
                if (!_Result)
                {
                    _Log.Error("CM_EnableDisableDescription::Enter:Fail to parse blockInstance value.", LogType.Application);
                    return;
                }

                // Only 1 and 0 change the display; for example a read of 2 leaves all three texts
                // as they were, with the wait message still visible.
                if (value == 1)
                {
                    HideOrShowControl("CMEnableDescriptionMessage", true);
                    HideOrShowControl("CMDisableDescriptionMessage", false);
                    HideOrShowControl("PleaseWaitMessage", false);
                }
                else if (value == 0)
                {
                    HideOrShowControl("CMEnableDescriptionMessage", false);
                    HideOrShowControl("CMDisableDescriptionMessage", true);
                    HideOrShowControl("PleaseWaitMessage", false);
                }
            });
        }

        /// <summary>
        /// Fires when Next action button is used 
        /// </summary>
        /// <param name="callback">The instance of the callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }

            // blockmodeVal is shared controller state; LoadMatrixFileFlow stores ModeAuto there
            // when the IsDeviceTBAUTO feature is enabled.
            object blkmode = Controller.GetObject("blockmodeVal");
            // No stored mode means there is nothing to route on, so the method goes straight to
            // its completion page.
            if (blkmode == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }

            // Parsing goes through ToString, so the stored mode is read the same way whether it
            // was stored as a number or as a numeric string.
            bool success = Int32.TryParse(blkmode.ToString(), out deviceModeValue);
            if (success)
            {
                if (deviceModeValue == DTM5700FFConstants.ModeAuto)
                {
                  Wizard.AddMethodPage("CMLockDeviceAutoServicePage");
                }
                else
                {
                  Wizard.AddMethodPage("MethodCompletePage");
                }
              callback();
            }
        }

        /// <summary>
        /// Hides/Shows the control
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="status">Hide/Show</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Looks the control up by name and changes visibility only when it is a
            // StaticTextBlock; an unknown name or another control type is ignored without logging.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock textBlockCntrl = control as StaticTextBlock;

                if (textBlockCntrl != null)
                {
                    textBlockCntrl.Visible = status;
                }
            }
        }
    }
}
