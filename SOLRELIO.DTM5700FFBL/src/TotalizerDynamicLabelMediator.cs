/*
 * Relabels up to seven totalizer text controls from name parameters returned in a subscription
 * response. AfterSubscribe first checks the controller, device, response and status. It then walks
 * a fixed list of parameter names, in which each user-defined name comes just before its initial
 * name, and passes each non-empty trimmed value to SetDynamicLabel. SetDynamicLabel finds the
 * control by name through the widget controller and sets the label only when that control is a
 * TextControl. A user-defined name wins over the initial name, because the initial name is applied
 * only when the user name for that totalizer came back empty. Name and Dispose simply forward to
 * the base class.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Dynamic label for totalizers
    /// </summary>
    public class TotalizerDynamicLabelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        /// <summary>
        /// Constructor for the TotalizerDynamicLabelMediator.
        /// </summary>
        /// <param name="name">Mediator name.</param>
        /// <param name="dataConfiguration">IWidgetController </param>
        /// <param name="logger">ILogger</param>
        public TotalizerDynamicLabelMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            // Keeps the logger in _Log, which every error path in this class writes to before
            // returning.
            _Log = logger;
        }

        // Called after the client subscribes to data
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Exits when the controller or its Device is null. This guard is what lets
            // SetDynamicLabel dereference _WidgetController without its own check for calls made
            // from here.
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe : _WidgetController is Null");
                return;
            }

            // ResultCollection is checked too, so the Contains and indexer calls in every case
            // below cannot hit a null collection.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: AfterSubscribe : eventArgs or eventArgs.Response is Null");
                return;
            }
            // On an error status no label is touched, so the controls keep whatever labels they
            // already had.
            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(string.Format("TotalizerDynamicLabelMediator :: AfterSubscribe : Read is Failed, Read statuscode value {0} ", eventArgs.Response.Status.Code));
                return;
            }
            // The trimmed values for each totalizer are kept here. Each initial-name case reads
            // the user-name local of the same totalizer, and starting from string.Empty means a
            // missing or null user name counts as absent.
            String totalizer1LabelUserDefinedName = string.Empty;
            String totalizer1LabelInitialName = string.Empty;
            String totalizer2LabelUserDefinedName = string.Empty;
            String totalizer2LabelInitialName = string.Empty;
            String totalizer3LabelUserDefinedName = string.Empty;
            String totalizer3LabelInitialName = string.Empty;
            String totalizer4LabelUserDefinedName = string.Empty;
            String totalizer4LabelInitialName = string.Empty;
            String totalizer5LabelUserDefinedName = string.Empty;
            String totalizer5LabelInitialName = string.Empty;
            String totalizer6LabelUserDefinedName = string.Empty;
            String totalizer6LabelInitialName = string.Empty;
            String totalizer7LabelUserDefinedName = string.Empty;
            String totalizer7LabelInitialName = string.Empty;
            // Arrays of names
            string[] controlNamesTot = new string[]{ "CFG_TOT1_USER_NAME","CFG_TOT1_NAME","CFG_TOT2_USER_NAME", "CFG_TOT2_NAME",
                                                    "CFG_TOT3_USER_NAME","CFG_TOT3_NAME","CFG_TOT4_USER_NAME","CFG_TOT4_NAME",
                                                    "CFG_TOT5_USER_NAME","CFG_TOT5_NAME","CFG_TOT6_USER_NAME","CFG_TOT6_NAME",
                                                    "CFG_TOT7_USER_NAME","CFG_TOT7_NAME"};
            // The array order matters: each USER_NAME entry runs before its NAME entry. This makes
            // the emptiness test in the NAME case meaningful, so each control receives at most one
            // SetLabel call per subscription. If the order were reversed, both calls could happen
            // and the last one would win.
            foreach (string controlName in controlNamesTot)
            {
                // Every case follows one pattern: read the value if present, trim it, then label
                // the CFG_TOTn control.
                switch (controlName)
                {
                    case "CFG_TOT1_USER_NAME":
                        // A parameter that is absent from the collection or has a null Value is
                        // skipped, and its local stays empty.
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            // Trim makes a whitespace-only name count as empty. For example, "   "
                            // becomes "", so the user-defined label is not set and the
                            // initial-name case can still apply.
                            totalizer1LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer1LabelUserDefinedName))
                                SetDynamicLabel(totalizer1LabelUserDefinedName, "CFG_TOT1");
                            
                        }
                        break;
                    // The initial name is only the fallback for totalizer 1.
                    case "CFG_TOT1_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer1LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            // Example: a user name of " " and an initial name of "Tot A" give the
                            // label "Tot A". A user name of "Flow" gives "Flow", and this branch
                            // is skipped. If both are empty, the control's label is left
                            // unchanged.
                            if (!string.IsNullOrEmpty(totalizer1LabelInitialName) && string.IsNullOrEmpty(totalizer1LabelUserDefinedName))
                                SetDynamicLabel(totalizer1LabelInitialName, "CFG_TOT1");

                        }
                        break;
                    // Totalizers 2 to 7 repeat the totalizer 1 pattern, each with its own locals
                    // and control name. A change to the priority rule has to be made in all seven
                    // pairs.
                    case "CFG_TOT2_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer2LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer2LabelUserDefinedName))
                                SetDynamicLabel(totalizer2LabelUserDefinedName, "CFG_TOT2");

                        }
                        break;
                    case "CFG_TOT2_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer2LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            // Here the fallback depends on totalizer2LabelUserDefinedName, not on
                            // a local of another totalizer. Each pair must check its own user-name
                            // variable.
                            if (!string.IsNullOrEmpty(totalizer2LabelInitialName) && string.IsNullOrEmpty(totalizer2LabelUserDefinedName))
                                SetDynamicLabel(totalizer2LabelInitialName, "CFG_TOT2");

                        }
                        break;
                    case "CFG_TOT3_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer3LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer3LabelUserDefinedName))
                                SetDynamicLabel(totalizer3LabelUserDefinedName, "CFG_TOT3");

                        }
                        break;
                    case "CFG_TOT3_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer3LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer3LabelInitialName) && string.IsNullOrEmpty(totalizer3LabelUserDefinedName))
                                SetDynamicLabel(totalizer3LabelInitialName, "CFG_TOT3");

                        }
                        break;
                    case "CFG_TOT4_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer4LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer4LabelUserDefinedName))
                                SetDynamicLabel(totalizer4LabelUserDefinedName, "CFG_TOT4");

                        }
                        break;
                    case "CFG_TOT4_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer4LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer4LabelInitialName) && string.IsNullOrEmpty(totalizer4LabelUserDefinedName))
                                SetDynamicLabel(totalizer4LabelInitialName, "CFG_TOT4");

                        }
                        break;
                    case "CFG_TOT5_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer5LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer5LabelUserDefinedName))
                                SetDynamicLabel(totalizer5LabelUserDefinedName, "CFG_TOT5");

                        }
                        break;
                    case "CFG_TOT5_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer5LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer5LabelInitialName) && string.IsNullOrEmpty(totalizer5LabelUserDefinedName))
                                SetDynamicLabel(totalizer5LabelInitialName, "CFG_TOT5");

                        }
                        break;
                    case "CFG_TOT6_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer6LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer6LabelUserDefinedName))
                                SetDynamicLabel(totalizer6LabelUserDefinedName, "CFG_TOT6");

                        }
                        break;
                    case "CFG_TOT6_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer6LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer6LabelInitialName) && string.IsNullOrEmpty(totalizer6LabelUserDefinedName))
                                SetDynamicLabel(totalizer6LabelInitialName, "CFG_TOT6");

                        }
                        break;
                    case "CFG_TOT7_USER_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer7LabelUserDefinedName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer7LabelUserDefinedName))
                                SetDynamicLabel(totalizer7LabelUserDefinedName, "CFG_TOT7");

                        }
                        break;
                    // This is the last pair in the array. Parameters in the response that are not
                    // in controlNamesTot are ignored.
                    case "CFG_TOT7_NAME":
                        if (eventArgs.Response.ResultCollection.Contains(controlName) && eventArgs.Response.ResultCollection[controlName].Value != null)
                        {
                            totalizer7LabelInitialName = eventArgs.Response.ResultCollection[controlName].Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(totalizer7LabelInitialName) && string.IsNullOrEmpty(totalizer7LabelUserDefinedName))
                                SetDynamicLabel(totalizer7LabelInitialName, "CFG_TOT7");

                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Applies one label to the control with the given name. When the control is missing or of
        /// another type, the method logs and returns without throwing, so a single bad control does
        /// not stop the loop in AfterSubscribe from labelling the rest.
        /// </summary>
        public void SetDynamicLabel(string label, string controlName)
        {
            // _WidgetController is used here without a null check. Calls from AfterSubscribe are
            // covered by its guard, but any other caller must make sure the controller is set
            // first.
            IControl ctrl = this._WidgetController.GetControl(controlName);
            if (ctrl == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: SetDynamicLabel : Failed to get the control");
                return;
            }

            // The as cast gives null instead of throwing when the control is some other type,
            // which the next check turns into a logged error.
            TextControl txt = ctrl as TextControl;

            if (txt == null)
            {
                _Log.Error("TotalizerDynamicLabelMediator :: SetDynamicLabel : Failed to TypeCast the control");
                return;
            }

            // The label is passed to SetLabel already trimmed and non-empty, as AfterSubscribe
            // only calls here with such values.
            txt.SetLabel(label);
        }


        /// <summary>
        /// Explicit interface implementation that returns base.Name. It can only be reached through
        /// an IWidgetMediator reference.
        /// </summary>
        string IWidgetMediator.Name
        {
            get { return base.Name; }
        }

        /// <summary>
        /// Explicit IDisposable implementation that forwards to base.Dispose. It runs when the
        /// mediator is disposed through an IDisposable reference, such as a using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
