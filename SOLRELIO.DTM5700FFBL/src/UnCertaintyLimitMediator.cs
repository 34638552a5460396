/*
 * Converts the FRF_STIFFNESS_LIMIT value between its device form and the form shown in the widget
 * by a factor of 100. After a subscription read, AfterSubscribe multiplies the device value by 100
 * and stores it in the widget item. Before a write, BeforeWriteItems takes the widget item's
 * value, divides it by 100 and puts the result into the outgoing write entry. The two methods must
 * stay inverse, so a device value of 0.05 shows as 5 and a shown 5 is written back as 0.05.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    public class UnCertaintyLimitMediator : WidgetMediatorBase, IWidgetMediator
    {
        public UnCertaintyLimitMediator(string name, IWidgetController dataConfiguration, ILogger logger) : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (null == _WidgetController || (null == _WidgetController.Device))
            {
                _Log.Error("UnCertaintyLimitMediator :: AfterSubscribe : _WidgetController is Null");
                return;
            }

            if (null == eventArgs || null == eventArgs.Response || null == eventArgs.Response.ResultCollection)
            {
                _Log.Error("UnCertaintyLimitMediator :: AfterSubscribe : eventArgs or eventArgs.Response is Null");
                return;
            }

            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(string.Format("UnCertaintyLimitMediator :: AfterSubscribe : Read is Failed, Read statuscode value {0} ", eventArgs.Response.Status.Code));
                return;
            }

            // Only a present, non-null result is scaled. If its text does not parse as a double,
            // the widget value is left as it was and nothing is logged.
            if (eventArgs.Response.ResultCollection.Contains("FRF_STIFFNESS_LIMIT")
                && (null != eventArgs.Response.ResultCollection["FRF_STIFFNESS_LIMIT"].Value))
            {
                double variableValue = 0;
                bool bSuccess = Double.TryParse((eventArgs.Response.ResultCollection["FRF_STIFFNESS_LIMIT"].Value).ToString(), out variableValue);

                if (bSuccess)
                {
                    // For example, a read value of 0.25 becomes 25 in the widget.
                    variableValue = variableValue * 100;

                    // The scaled number is written through the controller under the item's name,
                    // and skipped if the widget has no such item.
                    SOLRELIO.Controls.DataItem dataItemForUncertaintyLimit = _WidgetController.GetItem("FRF_STIFFNESS_LIMIT");
                    if (null != dataItemForUncertaintyLimit)
                    {
                        _WidgetController.SetValue(dataItemForUncertaintyLimit.Name, variableValue);
                    }
                }
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            if (null == _WidgetController || (null == _WidgetController.Device))
            {
                _Log.Error("UnCertaintyLimitMediator :: BeforeWriteItems : _WidgetController or _WidgetController.Device is Null");
                return;
            }

            if (null == eventArgs || null == eventArgs.ItemValueCollection)
            {
                _Log.Error("UnCertaintyLimitMediator :: BeforeWriteItems : eventArgs or eventArgs.ItemValueCollection is Null");
                return;
            }

            if (eventArgs.ItemValueCollection.Contains("FRF_STIFFNESS_LIMIT"))
            {
                // This entry is what goes to the device; its own value is overwritten below rather
                // than read.
                ItemValue frfStiffness_Limit = eventArgs.ItemValueCollection["FRF_STIFFNESS_LIMIT"];

                // get the device item, convert, and write.
                SOLRELIO.Controls.DataItem FRF_STIFFNESS_LIMIT = _WidgetController.GetItem("FRF_STIFFNESS_LIMIT");

                if (null != FRF_STIFFNESS_LIMIT && null != FRF_STIFFNESS_LIMIT.Value && null != frfStiffness_Limit)
                {
                    double dValue = 0;
                    // The source value is the widget item's current value, parsed from its text.
                    // On a parse failure the error is logged and the entry is left unchanged.
                    bool bSucc = Double.TryParse(FRF_STIFFNESS_LIMIT.Value.ToString(), out dValue);
                    if (!bSucc)
                    {
                        _Log.Error(String.Format("UnCertaintyLimitMediator::BeforeWriteItems:Failed to convert the parameter value for the parameter {0}", FRF_STIFFNESS_LIMIT.Name));
                        return;
                    }

                    // Undoes the factor applied in AfterSubscribe, so 25 in the widget goes out as
                    // 0.25.
                    dValue = (dValue / 100);
                    frfStiffness_Limit.Value = dValue;
                }
            }
        }
    }
}
