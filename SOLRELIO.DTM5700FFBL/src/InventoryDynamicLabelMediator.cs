//Base Name Space
using System;

//SOLRELIO DLLS
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.UI;
using SOLRELIO.Util;

//Widget Class Name Space


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Mediator that, once a subscription read completes, sets the labels of the seven text
    /// controls CFG_INV1 through CFG_INV7 from device names, preferring each slot's user name over
    /// its plain name.
    /// </summary>
    public class InventoryDynamicLabelMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Passes the name, controller and logger to the base class and also keeps the logger in
        /// _Log, which every error path in this class writes to.
        /// </summary>
        public InventoryDynamicLabelMediator(string name, IWidgetController dataConfiguration, ILogger logger) : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Runs after a subscription read returns. It acts only on a successful response and leaves
        /// the label unchanged for any slot whose names are missing, null or blank.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The controller must exist and have a device, because SetDynamicLabel looks controls
            // up through it; otherwise the error is logged and no label is set.
            if (null == _WidgetController || (null == _WidgetController.Device))
            {
                _Log.Error("InventoryDynamicLabelMediator :: AfterSubscribe : _WidgetController is Null");
                return;
            }

            // Every later lookup indexes Response.ResultCollection, so a missing event, response
            // or collection ends the method here after logging.
            if (null == eventArgs || null == eventArgs.Response || null == eventArgs.Response.ResultCollection)
            {
                _Log.Error("InventoryDynamicLabelMediator :: AfterSubscribe : eventArgs or eventArgs.Response is Null");
                return;
            }

            // A failed read is logged with its status code and no label is touched, so labels from
            // an earlier read stay as they were.
            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(string.Format("InventoryDynamicLabelMediator :: AfterSubscribe : Read is Failed, Read statuscode value {0} ", eventArgs.Response.Status.Code));
                return;
            }
            // Odd-numbered values hold the user names and even-numbered ones the plain names, one
            // pair per slot. They start empty, so a name missing from the response counts as blank
            // when its pair is checked.
            string value1 = string.Empty, value2 = string.Empty, value3 = string.Empty, value4 = string.Empty,
                value5 = string.Empty, value6 = string.Empty, value7 = string.Empty, value8 = string.Empty,
                value9 = string.Empty, value10 = string.Empty, value11 = string.Empty, value12 = string.Empty,
                value13 = string.Empty, value14 = string.Empty;
            // The order matters: each slot's USER_NAME comes before its NAME, so when the NAME
            // case runs, the matching user-name variable already shows whether a user name was
            // applied.
            string[] itemNames = new string[] { "CFG_INV1_USER_NAME", "CFG_INV1_NAME", "CFG_INV2_USER_NAME",
               "CFG_INV2_NAME", "CFG_INV3_USER_NAME", "CFG_INV3_NAME", "CFG_INV4_USER_NAME",
               "CFG_INV4_NAME", "CFG_INV5_USER_NAME", "CFG_INV5_NAME", "CFG_INV6_USER_NAME",
               "CFG_INV6_NAME", "CFG_INV7_USER_NAME", "CFG_INV7_NAME"};

            // Looping over this fixed array rather than over the response means slots are handled
            // in the order above, whatever order the results arrive in.
            foreach (string item in itemNames)
            {
                switch (item)
                {
                    // Contains is checked before indexing and Value is checked for null before
                    // ToString. Trimming means a value of only spaces is treated as empty and does
                    // not replace the label.
                    case "CFG_INV1_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value1 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value1))
                                SetDynamicLabel(value1, "CFG_INV1");
                        }
                        break;

                    case "CFG_INV1_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value2 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            // The plain name is a fallback, applied only if it is non-blank and
                            // this slot's user name was blank or absent. For example, user name "
                            // " and name "Pump" give the label "Pump", while user name "Tank A"
                            // with the same name keeps "Tank A".
                            if (!String.IsNullOrEmpty(value2) && String.IsNullOrEmpty(value1))
                                SetDynamicLabel(value2, "CFG_INV1");
                        }
                        break;
                    // Slots 2 to 7 repeat the slot 1 pattern with their own value pair and control
                    // name. If both names of a slot are blank, SetDynamicLabel is not called and
                    // the control keeps its current label.
                    case "CFG_INV2_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value3 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value3))
                                SetDynamicLabel(value3, "CFG_INV2");
                        }
                        break;

                    case "CFG_INV2_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value4 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value4) && String.IsNullOrEmpty(value3))
                                SetDynamicLabel(value4, "CFG_INV2");
                        }
                        break;
                    case "CFG_INV3_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value5 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value5))
                                SetDynamicLabel(value5, "CFG_INV3");
                        }
                        break;

                    case "CFG_INV3_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value6 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value6) && String.IsNullOrEmpty(value5))
                                SetDynamicLabel(value6, "CFG_INV3");
                        }
                        break;
                    case "CFG_INV4_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value7 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value7))
                                SetDynamicLabel(value7, "CFG_INV4");
                        }

                        break;

                    case "CFG_INV4_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value8 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value8) && String.IsNullOrEmpty(value7))
                                SetDynamicLabel(value8, "CFG_INV4");
                        }
                        break;
                    case "CFG_INV5_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value9 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value9))
                                SetDynamicLabel(value9, "CFG_INV5");
                        }
                        break;

                    case "CFG_INV5_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value10 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value10) && String.IsNullOrEmpty(value9))
                                SetDynamicLabel(value10, "CFG_INV5");
                        }
                        break;
                    case "CFG_INV6_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value11 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value11))
                                SetDynamicLabel(value11, "CFG_INV6");

                        }
                        break;

                    case "CFG_INV6_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value12 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value12) && String.IsNullOrEmpty(value11))
                                SetDynamicLabel(value12, "CFG_INV6");
                        }
                        break;
                    case "CFG_INV7_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value13 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value13))
                                SetDynamicLabel(value13, "CFG_INV7");
                        }
                        break;

                    case "CFG_INV7_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(item) && (null != eventArgs.Response.ResultCollection[item].Value))
                        {
                            value14 = eventArgs.Response.ResultCollection[item].Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(value14) && String.IsNullOrEmpty(value13))
                                SetDynamicLabel(value14, "CFG_INV7");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up the control by name in the widget controller and sets its label. It logs and
        /// returns without change if the control is absent or is not a TextControl.
        /// </summary>
        public void SetDynamicLabel(string label, string controlName)
        {
            // Callers must ensure _WidgetController is set, since it is used here without a check;
            // AfterSubscribe verifies it before any call.
            IControl item = _WidgetController.GetControl(controlName);
            if (item == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: SetDynamicLabel : Failed to get the control");
                return;
            }
            // The as cast yields null for any other control type, which is logged as a failed cast
            // rather than throwing.
            TextControl uITrimValueTextControlDataItem = item as TextControl;
            if (uITrimValueTextControlDataItem == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: SetDynamicLabel : Failed to TypeCast the control");
                return;
            }
            // The label text is passed as given; AfterSubscribe has already trimmed it and
            // rejected empty values.
            uITrimValueTextControlDataItem.SetLabel(label);
        }
    }
}
