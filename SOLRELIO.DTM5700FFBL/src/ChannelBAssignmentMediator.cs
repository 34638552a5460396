/*
 * Reacts to a subscription update by reading the MAO_SRC_VAR result and, for a fixed set of its
 * integer codes, hiding ChannelBLayout3 and showing ChannelBLayout4. AfterSubscribe checks the
 * controller, the response and its status before it touches the value. It hands the visibility
 * changes to HideOrShowControl, which looks controls up by name on the same widget controller.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChannelBAssignmentMediator : WidgetMediatorBase
    {
        public ChannelBAssignmentMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Each guard logs and returns, so a missing device, an empty response or an error status
        /// leaves the layouts as they were. The item is looked up by name only after Contains
        /// confirms it is in the result collection.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("ChannelBAssignmentMediator :: AfterSubscribe : _WidgetController or _WidgetController.Device is Null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("ChannelBAssignmentMediator :: AfterSubscribe : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.");
                return;
            }

            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("ChannelBAssignmentMediator :: AfterSubscribe : Read is Failed.");
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("MAO_SRC_VAR"))
            {
                SOLRELIO.Data.ItemValueResult itemValuResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "MAO_SRC_VAR").FirstOrDefault();
                if (itemValuResult == null || itemValuResult.Value == null)
                {
                    _Log.Error("ChannelBAssignmentMediator :: AfterSubscribe : itemValuResult or itemValuResult.Value is Null.");
                    return;
                }

                ushort mAOutputValue = 0;
                // The value is parsed from its string form, so text such as "-1", "70000" or "3.5"
                // fails the ushort parse and is logged rather than acted on.
                if (!ushort.TryParse(itemValuResult.Value.ToString(), out mAOutputValue))
                {
                    _Log.Error("ChannelBAssignmentMediator :: AfterSubscribe : Failed to convert the mAOutput Value.");
                    return;
                }

                // Seventeen codes are matched. Any other code changes nothing, so layouts already
                // switched by an earlier update stay switched.
                switch (mAOutputValue)
                {
                    case 1:
                    case 3:
                    case 15:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 47:
                    case 32:
                    case 53:
                    case 55:
                    case 56:
                    case 74:
                    case 79:
                    case 205:
                    case 208:
                    case 228:
                        HideOrShowControl("ChannelBLayout3", false);
                        HideOrShowControl("ChannelBLayout4", true);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Relies on the caller having already checked _WidgetController. Names that resolve to
        /// nothing, or to a control other than StackLayout, are ignored without logging.
        /// </summary>
        public void HideOrShowControl(string name, bool status)
        {
            var control = _WidgetController.GetControl(name);
            if (control != null)
            {
                var stkLayOut = control as StackLayout;
                if (stkLayOut != null)
                {
                    stkLayOut.Visible = status;
                }
            }
        }
    }
}
