/*
 * Attaches the ApmPaoActionEnum2 enumeration definition to the PAO_ACTION item after a
 * subscription, depending on PAO_PRODUCTION_TYPE and EN_EXTR_WATERCUT from the result. With
 * production type 0 it is attached whatever the watercut value is. With production type 1 it is
 * attached only when the watercut value is 1, and other production types change nothing. After
 * attaching, the item's current value is passed back through the widget controller's SetValue
 * under the item's name. Null inputs or an error status are logged to file, while unparsable
 * values return without a log.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;

    public class NetOilActionMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NetOilActionMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="logger">The logger.</param>
        public NetOilActionMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// Afters the subscribe event of subscribe the DD items.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : _WidgetController or _WidgetController.Device is Null", LogType.FileOnly);
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.", LogType.FileOnly);
                return;
            }

            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : Read is Failed.", LogType.FileOnly);
                return;
            }

            // Extract production type value
            short enDisValue = -1;
            if (eventArgs.Response.ResultCollection.Contains("PAO_PRODUCTION_TYPE") && eventArgs.Response.ResultCollection["PAO_PRODUCTION_TYPE"].Value != null)
            {
                // A value whose text is not a 16-bit integer ends the handler silently, before the
                // watercut value is even read.
                if (!short.TryParse(eventArgs.Response.ResultCollection["PAO_PRODUCTION_TYPE"].Value.ToString(), out enDisValue))
                {
                    return;
                }
            }

            // Extract external watercut enable disable value
            short mode = -1;
            if (eventArgs.Response.ResultCollection.Contains("EN_EXTR_WATERCUT") && eventArgs.Response.ResultCollection["EN_EXTR_WATERCUT"].Value != null)
            {
                if (!short.TryParse(eventArgs.Response.ResultCollection["EN_EXTR_WATERCUT"].Value.ToString(), out mode))
                {
                    return;
                }
            }

            // The as-cast gives null when PAO_ACTION is missing or is not an EnumDataItem, and in
            // that case nothing happens.
            EnumDataItem actionControl = _WidgetController.GetItem("PAO_ACTION") as EnumDataItem;
            if (actionControl != null)
            {
                // For example, production type 1 with watercut 1 attaches. Production type 1 with
                // watercut 0 or absent (-1) leaves the item as it is.
                if (enDisValue == 1)
                {
                    if (mode == 1)
                    {
                        // The definition is looked up in the device's FDA configuration. A null
                        // result skips both attaching and writing the value.
                        EnumerationDefinition enumerationDefinition = _WidgetController.Device.FDADeviceConfiguration.GetEnumeration("ApmPaoActionEnum2");
                        if (enumerationDefinition != null)
                        {
                            actionControl.AttachEnumeration(enumerationDefinition);
                            if (!string.IsNullOrEmpty(actionControl.Name) && actionControl.Value != null)
                            {
                                // Runs after AttachEnumeration, so the value handed to the
                                // controller is read with the new enumeration already in place.
                                _WidgetController.SetValue(actionControl.Name, actionControl.Value);
                            }
                        }
                    }
                }
                else if (enDisValue == 0)
                {
                    // Production type 0 attaches without looking at the watercut value.
                    EnumerationDefinition enumerationDefinition = _WidgetController.Device.FDADeviceConfiguration.GetEnumeration("ApmPaoActionEnum2");
                    if (enumerationDefinition != null)
                    {
                        actionControl.AttachEnumeration(enumerationDefinition);
                        if (!string.IsNullOrEmpty(actionControl.Name) && actionControl.Value != null)
                        {
                            _WidgetController.SetValue(actionControl.Name, actionControl.Value);
                        }
                    }
                }
            }
        }
    }
}
