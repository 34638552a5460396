/*
 * Shows or hides the FlowSwitchGroup group box according to the DO_VAR value returned by a
 * subscription read. After the same controller, response and status checks used by the other
 * mediators, the value is parsed as an unsigned 16-bit number, and the group is made visible only
 * when it equals 101.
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
    public class VariablesInputsOutputsMediator : WidgetMediatorBase, IWidgetMediator
    {
        public VariablesInputsOutputsMediator(string name, IWidgetController dataConfiguration, ILogger logger) : base(name, dataConfiguration, logger)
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

            // Nothing changes if DO_VAR is missing, null, or not a whole number from 0 to 65535;
            // the group then keeps its previous visibility.
            if (eventArgs.Response.ResultCollection.Contains("DO_VAR") && (null != eventArgs.Response.ResultCollection["DO_VAR"].Value))
            {
                UInt16 variableValue = 0;
                bool bSuccess = UInt16.TryParse((eventArgs.Response.ResultCollection["DO_VAR"].Value).ToString(), out variableValue);
                if (bSuccess)
                {
                    IControl uiControl = _WidgetController.GetControl("FlowSwitchGroup");
                    if (uiControl != null)
                    {
                        // A missing control, or one that is not a GroupBoxLayout, is skipped
                        // without logging.
                        if (uiControl is GroupBoxLayout)
                        {
                            GroupBoxLayout flowSwitchGroup = uiControl as GroupBoxLayout;
                            if (null != flowSwitchGroup)
                            {
                                // Any other parsed value, such as 100 or 0, hides the group, so a
                                // later read can hide it again after showing it.
                                flowSwitchGroup.Visible = (variableValue == 101) ? true : false;
                            }
                        }
                    }
                }
            }
        }
    }
}
