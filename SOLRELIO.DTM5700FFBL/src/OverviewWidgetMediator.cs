/*
 * Toggles the simulation indicator area of an overview widget from the device's FD_SIMULATE value.
 * During subscription setup it reads FD_SIMULATE asynchronously at high priority and applies
 * visibility in the read callback. Whenever DeviceValueChanged fires, for any item, it applies
 * visibility again from the device's FD_SIMULATE variable. A value of 2 shows FDsimulate and hides
 * dummySimulateSpace, any other value does the reverse, and DeviceModeStatus is shown in both
 * cases. A missing device, controller, control or value makes it return quietly without logging.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;

    internal class OverviewWidgetMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OverviewWidgetMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="logger">The logger.</param>
        public OverviewWidgetMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        #endregion

        public override void InitializeSubscription()
        {
            // The base setup runs first, and _Device is checked only after it returns.
            base.InitializeSubscription();

            if (_Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("FD_SIMULATE"));

            // The callback runs when the read completes, so visibility is applied after
            // InitializeSubscription has returned. A null response or result collection leaves
            // everything unchanged.
            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items, delegate (ReadResponse readResponse)
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    return;
                }

                if (readResponse.ResultCollection.Contains("FD_SIMULATE") && readResponse.ResultCollection["FD_SIMULATE"].Value != null)
                {
                    // Convert.ToInt16 accepts numeric types and numeric strings, so a value of 2
                    // or "2" selects the simulate branch. It throws for text that is not a number.
                    int fdSimulateValue = Convert.ToInt16(readResponse.ResultCollection["FD_SIMULATE"].Value);

                    if (fdSimulateValue == 2)
                    {
                        HideOrShowControl("FDsimulate", true);
                        // In this callback dummySimulateSpace goes through HideOrShowControl,
                        // which changes it only if it is a StackLayout. DeviceValueChanged handles
                        // the same control with HideOrShowSpaceControl, which expects a
                        // SpaceControl.
                        HideOrShowControl("dummySimulateSpace", false);
                        HideOrShowControl("DeviceModeStatus", true);
                    }
                    else
                    {
                        HideOrShowControl("FDsimulate", false);
                        HideOrShowControl("dummySimulateSpace", true);
                        HideOrShowControl("DeviceModeStatus", true);
                    }
                }
            });
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (_Device == null)
            {
                return;
            }

            // The value is taken from the device variable rather than from the event arguments. A
            // change to any item therefore re-evaluates FD_SIMULATE, not only a change to that
            // item.
            IVariable variable = _Device.GetOrCreateVariable("FD_SIMULATE");

            if (variable != null && variable.Value != null)
            {
                int fdSimulateValue = Convert.ToInt16(variable.Value);

                if (fdSimulateValue == 2)
                {
                    HideOrShowControl("FDsimulate", true);
                    HideOrShowSpaceControl("dummySimulateSpace", false);
                    HideOrShowControl("DeviceModeStatus", true);
                }
                else
                {
                    HideOrShowControl("FDsimulate", false);
                    HideOrShowSpaceControl("dummySimulateSpace", true);
                    HideOrShowControl("DeviceModeStatus", true);
                }
            }
        }

        /// <summary>
        /// Changes visibility only for StackLayout controls. A missing control or one of another
        /// type is ignored without logging.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            if (_WidgetController == null)
            {
                return;
            }

            IControl control = _WidgetController.GetControl(name);
            if (control != null)
            {
                StackLayout stackLayout = control as StackLayout;

                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }

        /// <summary>
        /// Same lookup as HideOrShowControl, but acts only on SpaceControl instances. Other control
        /// types are ignored silently.
        /// </summary>
        private void HideOrShowSpaceControl(string name, bool status)
        {
            if (_WidgetController == null)
            {
                return;
            }

            IControl control = _WidgetController.GetControl(name);
            if (control != null)
            {
                SpaceControl spaceControl = control as SpaceControl;

                if (spaceControl != null)
                {
                    spaceControl.Visible = status;
                }
            }
        }
    }
}
