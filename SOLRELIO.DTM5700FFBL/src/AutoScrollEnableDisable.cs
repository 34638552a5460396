/*
 * After each subscription update, sets the enabled state of two text controls from device values
 * held by the widget controller. LDO_AUTO_SCROLL_RATE follows LDO_AUTO_SCROLL_EN, and
 * LDO_OFFLINE_PWD is disabled only when LDO_OFFLINE_PWD_EN and LDO_PASSWORD_EN both read 0.
 * AfterSubscribe runs the base handling first, then the two checks in order. Each check reads
 * DeviceValue from items the controller already holds, not from the event's response. Null items,
 * unparsable values, and missing or non-TextControl controls leave the controls unchanged.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    class AutoScrollEnableDisable : WidgetMediatorBase
    {
        public AutoScrollEnableDisable(String name, IWidgetController dataConfiguration, ILogger logger)
            :base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (_WidgetController != null)
            {
                EnableDisableAutoScroll();
                EnableDisableOfflinePasscode();
            }
        }

        /// <summary>
        /// Maps LDO_AUTO_SCROLL_EN through AutoScrollEnableDisableEnum to the Enabled state of
        /// LDO_AUTO_SCROLL_RATE.
        /// </summary>
        private void EnableDisableAutoScroll()
        {
            if (_WidgetController == null)
            {
                _Log.Error("AutoScrollEnableDisable :: Initialize : verification value is NULL", LogType.FileAndUI);
                return;
            }
            int ldoAutoScrollValue;
            var ldoAutoScrollVar = _WidgetController.GetItem("LDO_AUTO_SCROLL_EN");
            if (ldoAutoScrollVar == null || ldoAutoScrollVar.DeviceValue == null)
            {
                _Log.Error("AutoScrollEnableDisable :: Initialize : Item is NULL", LogType.FileAndUI);
                return;
            }
            // If parsing fails, nothing is logged and the rate control keeps its state; a parsed
            // value matching neither enum member logs an error instead.
            var result = Int32.TryParse(ldoAutoScrollVar.DeviceValue.ToString(), out ldoAutoScrollValue);
            if(result)
            switch (ldoAutoScrollValue)
            {
                case (int)AutoScrollEnableDisableEnum.Disable:
                    EnableOrDisableControl("LDO_AUTO_SCROLL_RATE", false);
                    break;
                case (int)AutoScrollEnableDisableEnum.Enable:
                    EnableOrDisableControl("LDO_AUTO_SCROLL_RATE", true);
                    break;
                default:
                    _Log.Error("AutoScrollEnableDisable: Control Not Found", LogType.FileAndUI);
                    break;
            }
        }

        /// <summary>
        /// Keeps the offline passcode field usable whenever either password feature is switched on.
        /// </summary>
        private void EnableDisableOfflinePasscode()
        {
            if (_WidgetController == null)
            {
                _Log.Error("OfflinePasscode :: Initialize : verification value is NULL", LogType.FileAndUI);
                return;
            }
            int ldoOfflinePasswordValue;
            int ldoPasswordValue;
            var ldoOfflinePasswordVar = _WidgetController.GetItem("LDO_OFFLINE_PWD_EN");
            var ldoPasswordVar = _WidgetController.GetItem("LDO_PASSWORD_EN");
            if (ldoOfflinePasswordVar == null || ldoOfflinePasswordVar.DeviceValue == null || ldoPasswordVar == null || ldoPasswordVar.DeviceValue == null)
            {
                _Log.Error("OfflinePasscode :: Initialize : Item is NULL", LogType.FileAndUI);
                return;
            }
            var result = Int32.TryParse(ldoOfflinePasswordVar.DeviceValue.ToString(), out ldoOfflinePasswordValue);
            var result1 = Int32.TryParse(ldoPasswordVar.DeviceValue.ToString(), out ldoPasswordValue);
            // Both values must parse, otherwise neither branch runs. Example: offline 0 and
            // password 0 disables LDO_OFFLINE_PWD, while offline 0 and password 1 enables it.
            if(result && result1)
            if (ldoOfflinePasswordValue == 0 && ldoPasswordValue == 0)
            {
                EnableOrDisableControl("LDO_OFFLINE_PWD", false);
            }
            else
            {
                EnableOrDisableControl("LDO_OFFLINE_PWD", true);
            }
        }

        /// <summary>
        /// Looks the control up by name and sets Enabled only when it is a TextControl; any other
        /// control type is ignored without a log entry.
        /// </summary>
        private void EnableOrDisableControl(string name, bool status)
        {
            if (_WidgetController == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Initialize : verification value is NULL", LogType.FileAndUI);
                return;
            }
            var element = _WidgetController.GetControl(name);
            if (element == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Initialize : Control is NULL", LogType.FileAndUI);
                return;
            }
            var r = element as TextControl;
            if (r != null)
                r.Enabled = status;
        }
    }
}
