/*
 * Refreshes visibility and enumeration values of widget controls after an offline read completes.
 * AfterReadItems first parses the MAO_SRC_VAR and DO_VAR selections from the response. It then
 * walks every returned item: controls whose IncludeIf mentions IsChannelBmAOutput,
 * IsChannelCFrequencyOutput or IsChannelCDiscreteOutput are shown or hidden from the CH_SEL_B or
 * CH_SEL_C value in the same response. Items backed by an enumeration then get the device
 * enumeration reattached and the read value pushed back through the widget controller.
 */
using SOLRELIO.Controls;
using System;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class RefreshOfflineEnumVariablesMediator : WidgetMediatorBase, IWidgetMediator, System.IDisposable
    {
        private bool valuesRead;
        public RefreshOfflineEnumVariablesMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            // Keeps the logger in _Log, which AfterReadItems uses for every error it reports.
            _Log = logger;

        }

        /// <summary>
        ///     Refresh the enum variables
        /// </summary>
        /// <param name="source">
        ///     The sender of this event.
        /// </param>
        /// <param name="eventArgs">
        ///     The result values.
        /// </param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("RefreshOfflineEnumVariablesMediator :: AfterReadItems : _WidgetController or _WidgetController.Device is Null", LogType.Application);
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("RefreshOfflineEnumVariablesMediator :: AfterReadItems : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.", LogType.Application);
                return;
            }

            // Both selections default to 0 when their item is absent or null. With that default,
            // MAO_DIR stays visible because case 0 is listed, and the three flow-rate switch
            // controls are hidden because 0 is not 101.
            ushort currentSelectedMao = 0;
            ushort currentSelectedDo = 0;
            // A value that is present but does not parse as ushort, such as "-1" or "70000",
            // abandons the whole handler, so no control visibility or enumeration is refreshed.
            if (eventArgs.Response.ResultCollection.Contains("MAO_SRC_VAR") && eventArgs.Response.ResultCollection["MAO_SRC_VAR"].Value != null &&
                !ushort.TryParse(eventArgs.Response.ResultCollection["MAO_SRC_VAR"].Value.ToString(), out currentSelectedMao))
            {
                _Log.Error("RefreshOfflineEnumVariablesMediator :: Enter : Failed to TryParse the object ", LogType.Application);
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("DO_VAR") && eventArgs.Response.ResultCollection["DO_VAR"].Value != null &&
              !ushort.TryParse(eventArgs.Response.ResultCollection["DO_VAR"].Value.ToString(), out currentSelectedDo))
            {
                _Log.Error("RefreshOfflineEnumVariablesMediator :: Enter : Failed to TryParse the object ", LogType.Application);
                return;
            }

            // Each item is checked for visibility rules first and then for an enumeration refresh.
            // A continue in the visibility part skips that item's enumeration refresh.
            foreach (ItemValueResult rc in eventArgs.Response.ResultCollection)
            {
                // A controller cleared while the loop runs stops all remaining items.
                if (_WidgetController == null)
                {
                    break;
                }

                // Controls are looked up by the same name as the result item, so items with no
                // matching control only go through the enumeration step.
                IControl control = _WidgetController.GetControl(rc.Name);
                if (control != null && control.Definition != null && !string.IsNullOrEmpty(control.Definition.IncludeIf))
                {
                    if (control.Definition.IncludeIf.Contains("IsChannelBmAOutput"))
                    {
                        // Searches the whole response again for each gated item, and the first
                        // CH_SEL_B entry wins. If that entry is missing or null, the item is
                        // skipped entirely, including its enumeration refresh.
                        ItemValueResult itemValueResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "CH_SEL_B").FirstOrDefault();
                        if (itemValueResult == null || itemValueResult.Value == null)
                        {
                            continue;
                        }

                        // The comparison uses the value's string form, so a CH_SEL_B value whose
                        // ToString() is "3" matches regardless of its boxed type.
                        if (rc.Name == "MAO_DIR" && itemValueResult.Value.ToString() == "3")
                        {
                            // Allow-list: for example, a MAO selection of 16 shows MAO_DIR and 17
                            // hides it.
                            switch (currentSelectedMao)
                            {
                                case 0:
                                case 5:
                                case 62:
                                case 16:
                                case 23:
                                case 26:
                                case 29:
                                case 73:
                                case 75:
                                case 78:
                                case 81:
                                    control.Visible = true;
                                    break;
                                default:
                                    control.Visible = false;
                                    break;
                            }
                            continue;
                        }
                        else if (rc.Name == "MAO_FLOW_CUTOFF" && itemValueResult.Value.ToString() == "3")
                        {
                            // Deny-list, the inverse of the MAO_DIR rule: a selection of 205 hides
                            // MAO_FLOW_CUTOFF while 0 shows it.
                            switch (currentSelectedMao)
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
                                    control.Visible = false;
                                    break;
                                default:
                                    control.Visible = true;
                                    break;
                            }
                            continue;
                        }
                        else if (itemValueResult.Value.ToString() == "3")
                        {
                            control.Visible = true;
                        }
                    }
                    else if (control.Definition.IncludeIf.Contains("IsChannelCFrequencyOutput"))
                    {
                        ItemValueResult itemValueResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "CH_SEL_C").FirstOrDefault();
                        // This rule only makes controls visible and never hides them.
                        if (itemValueResult != null && itemValueResult.Value != null && itemValueResult.Value.ToString() == "1")
                        {
                            control.Visible = true;
                        }
                    }
                    else if (control.Definition.IncludeIf.Contains("IsChannelCDiscreteOutput"))
                    {
                        ItemValueResult itemValueResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "CH_SEL_C").FirstOrDefault();
                        if (itemValueResult == null || itemValueResult.Value == null)
                        {
                            continue;
                        }

                        // These three switch controls show only when CH_SEL_C is "11" and DO_VAR
                        // parsed to 101. When CH_SEL_C is not "11", they fall through with their
                        // visibility unchanged.
                        if ((rc.Name == "FLW_RATE_SW_SOURCE" || rc.Name == "FLW_RATE_SW_SETPOINT" || rc.Name == "FLW_RATE_SW_HYS"))
                        {
                            if (itemValueResult.Value.ToString() == "11")
                            {
                                control.Visible = currentSelectedDo == 101 ? true : false;
                                continue;
                            }
                        }
                        else if (itemValueResult.Value.ToString() == "11")
                        {
                            control.Visible = true;
                        }
                    }
                }

                // The as cast yields null for items that are not EnumDataItem, so those items are
                // skipped.
                EnumDataItem enumDataItem = _WidgetController.GetItem(rc.Name) as EnumDataItem;
                if (enumDataItem != null && enumDataItem.Definition.Enum != null)
                {
                    // The value is found by name again, which returns the first entry with that
                    // name.
                    ItemValueResult itemValuResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == rc.Name).FirstOrDefault();
                    if (itemValuResult != null && itemValuResult.Value != null)
                    {
                        // The enumeration named in the item's definition is attached before the
                        // value is set, so the item holds the current enumeration when it receives
                        // the value.
                        enumDataItem.AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(enumDataItem.Definition.Enum));
                        _WidgetController.SetValue(enumDataItem.Name, itemValuResult.Value);
                    }
                    else
                    {
                        // Only this item is logged; the loop goes on with the next one.
                        _Log.Error(String.Format("RefreshOfflineEnumVariablesMediator :: AfterReadItems : itemValuResult or itemValuResult.Value is Null , Name = {0}.", rc.Name), LogType.Application);
                    }
                }

            }
            return;
        }

        /// <summary>
        /// Explicit interface member that returns the inherited Name.
        /// </summary>
        string SOLRELIO.UI.IWidgetMediator.Name
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the inherited Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
        }
    }
}
