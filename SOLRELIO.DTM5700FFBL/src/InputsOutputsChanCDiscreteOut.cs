/*
 * Edits the discrete output settings stored in the DO_VAR, DO_POLARITY and DO_FLT_ACT items. Enter
 * and ReEnter both read these three values from the device into the controller's data items, and
 * the widget is enabled once they are stored. OnNext writes the user's values back in one online
 * write, then chooses the next page from the numeric DO_VAR value: 101 leads to the flow switch
 * page and any other value to the success page. ReEnter also removes that flow switch page, which
 * an earlier OnNext may have queued.
 */
using System;


using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    public class InputsOutputsChanCDiscreteOut : MethodPage
    {
        #region Constructor
        public InputsOutputsChanCDiscreteOut(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region MethodPage Overrides
        public override void Enter()
        {
            // Enter does not enable the widget itself; that happens inside the read callback after
            // the values have been stored.
            ReadDiscreteOutputVariables();   
        }

        public override void OnNext(LoadNextCallback callback)
        {
            int variableVal;
            string process;

            if (Controller == null)
                return;

            object blockmodeVal = Controller.GetObject("blockmodeVal");

            EnumDataItem disSourceitem = Controller.GetItem("DO_VAR") as EnumDataItem;
            if (disSourceitem == null || disSourceitem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreteOut :: OnNext : disSourceitem or disSourceitem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            EnumDataItem polarityitem = Controller.GetItem("DO_POLARITY") as EnumDataItem;
            if (polarityitem == null || polarityitem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreteOut :: OnNext : polarityitem or polarityitem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            EnumDataItem faultActionitem = Controller.GetItem("DO_FLT_ACT") as EnumDataItem;
            if (faultActionitem == null || faultActionitem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreteOut :: OnNext : faultActionitem or faultActionitem.UserValue is Null.", LogType.FileOnly);
                return;
            }

           // DO_VAR must parse as an int because the page that follows the write is chosen from
           // it. For example, a user value of "101" parses to 101 and later selects the flow
           // switch page, while "abc" logs an error and stays here without writing anything.
           if (!Int32.TryParse(disSourceitem.UserValue.ToString(), out variableVal))
            {
                _Log.Error("InputsOutputsChanCDiscreteOut :: OnNext : Failed to convert the diSourceitem.UserValue.", LogType.FileOnly);
                return;
            }
           
            // The widget stays disabled from here until the wizard moves on; the write callback
            // does not enable it again.
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ItemValueCollection writeCollection = new ItemValueCollection();
            writeCollection.Add(new ItemValue("DO_VAR", disSourceitem.UserValue));
            writeCollection.Add(new ItemValue("DO_POLARITY", polarityitem.UserValue));
            writeCollection.Add(new ItemValue("DO_FLT_ACT", faultActionitem.UserValue));           

            // The callback reads variableVal, which was captured when OnNext ran, so changes the
            // user makes after pressing Next do not affect which page is chosen.
            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, SessionID = Controller.SessionID, Priority = Priorities.Normal },
             writeCollection,
             delegate(WriteResponse writeResponse)
             {
                 if (Controller == null || Wizard == null)
                     return;

                 if (writeResponse == null || writeResponse.ResultCollection == null)
                 {
                     _Log.Error("InputsOutputsChanCDiscreteOut :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                     return;
                 }

                 if (StatusCode.IsError(writeResponse.Status))
                 {
                     _Log.Error(String.Format("InputsOutputsChanCDiscreteOut :: Enter : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                     Wizard.AddMethodPage("AbortPage");
                     callback.Invoke();
                     return;
                 }

                 // For example, variableVal 101 queues ChannelCDiscreteFlowSwithPage, while 0 or
                 // any other number queues ConfigurationSuccessful. Both branches set a non-empty
                 // name, so the block below runs whenever the write succeeds.
                 if (variableVal == 101)
                     process = "ChannelCDiscreteFlowSwithPage";
                 else
                     process =  "ConfigurationSuccessful";

                 if (!string.IsNullOrEmpty(process))
                 {
                     // Hot items are cleared only on a successful write and before the next page
                     // is queued; the error path leaves them as they are.
                     Controller.ClearAllHotItems();
                     Wizard.AddMethodPage(process);
                     callback.Invoke();
                 }
             }); 
            
        }

        public override void OnBack()
        {
            base.OnBack();
        }
        

        /// <summary>
        /// When the user returns to this page, the values are read from the device again and the
        /// flow switch page is dropped. The next OnNext can then decide afresh whether that page is
        /// needed.
        /// </summary>
        public override void ReEnter()
        {                   
            ReadDiscreteOutputVariables();
            Wizard.RemovePage("ChannelCDiscreteFlowSwithPage");
        }
        #endregion MethodPage Overrides

        #region HelperFunction
        /// <summary>
        /// Reads the three discrete output items online and copies each result onto the controller
        /// data item of the same name via SetDeviceValue; results with no matching data item are
        /// skipped. Both Enter and ReEnter use this method.
        /// </summary>
        private void ReadDiscreteOutputVariables()
        {
            if (Controller == null)
                return;

            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ItemCollection readItems = new ItemCollection();
            readItems.Clear();
            readItems.Add(new Item("DO_VAR"));
            readItems.Add(new Item("DO_POLARITY"));
            readItems.Add(new Item("DO_FLT_ACT"));

            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
                 readItems,
                 delegate(ReadResponse readResponse)
                 {
                     //if it is Cancelled just return
                     if (Controller == null || Wizard == null)
                         return;

                     if (readResponse == null || readResponse.ResultCollection == null)
                     {
                         _Log.Error("ChannelCAssignment :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                         return;
                     }

                     // A failed read logs and returns without enabling the widget, so the page
                     // cannot be edited until it is entered again.
                     if (StatusCode.IsError(readResponse.Status))
                     {
                         _Log.Error(String.Format("ChannelCAssignment :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                         return;
                     }

                     // When ProcessAbort is set, the read values are discarded and the widget
                     // state is left unchanged.
                     object process = Controller.GetObject("ProcessAbort");

                     if (process == null)
                     {
                         foreach (ItemValueResult ivr in readResponse.ResultCollection)
                         {
                             if (ivr != null)
                             {
                                 if (Controller != null)
                                 {
                                     DataItem dataItem = Controller.GetItem(ivr.Name);

                                     if (dataItem != null)
                                         dataItem.SetDeviceValue(ivr);
                                 }                               
                             }
                         }                         
                         Wizard.IsWidgetEnabled = true;
                         Wizard.SetActionButtonState(MethodPageButtonState.Next);
                     }
                 });
        }
        #endregion
    }
}
