/*
 * Shows or hides license layouts from two values in a subscription result, tb_DEVICE_PERM_LICENSE
 * and tb_DEVICE_TEMP_LICENSE. Each value counts only as zero or non-zero. The permanent value
 * toggles PermanenetLicenceGroup, the temporary value toggles TemporaryLicenceLayout, and when
 * both are zero UploadLicenceApps is also shown. If neither item is in the result, nothing
 * happens. If only one is present, or either value is null or not an unsigned integer, an error is
 * logged to file and visibility is unchanged.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System.Linq;
    using SOLRELIO.Controls;

    internal class NoLicenseMediator : WidgetMediatorBase
    {

        #region Constructor

        public NoLicenseMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        #endregion

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("NoLicenseMediator :: AfterSubscribe : verification value is NULL", LogType.FileOnly);
                return;
            }

            // Both values are assigned only through TryParse below, and only read after both
            // parses succeed.
            uint permanentLicenseValue, temporaryLicenseValue;
            ItemCollection itemList = new ItemCollection();

            itemList.Add(new Item("tb_DEVICE_PERM_LICENSE"));
            itemList.Add(new Item("tb_DEVICE_TEMP_LICENSE"));

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("NoLicenseMediator :: AfterSubscribe : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.", LogType.FileOnly);
                return;
            }

            // Either item being present starts the handling. Both must then have results with
            // values, because the next check returns when either is missing.
            if (eventArgs.Response.ResultCollection.Contains("tb_DEVICE_PERM_LICENSE")
                         || eventArgs.Response.ResultCollection.Contains("tb_DEVICE_TEMP_LICENSE"))
            {
                // FirstOrDefault takes the first result with that name, or null when there is
                // none.
                var permanentLicenseResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "tb_DEVICE_PERM_LICENSE").FirstOrDefault();
                var temporaryLicenseResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == "tb_DEVICE_TEMP_LICENSE").FirstOrDefault();

                if (permanentLicenseResult == null || permanentLicenseResult.Value == null || temporaryLicenseResult == null || temporaryLicenseResult.Value == null)
                {
                    _Log.Error("NoLicenseMediator :: AfterSubscribe : itemValuResult or itemValuResult.Value is Null.", LogType.FileOnly);
                    return;
                }

                // Parsed from text as uint, so "-1" or "1.5" fail and stop the handler. For
                // example, permanent "0" with temporary "3" selects the second branch: the
                // permanent group is hidden and the temporary layout shown.
                if (!uint.TryParse(permanentLicenseResult.Value.ToString(), out permanentLicenseValue))
                {
                    _Log.Error("NoLicenseMediator :: AfterSubscribe : Failed to convert the permanentLicenseValue Value", LogType.FileOnly);
                    return;
                }

                if (!uint.TryParse(temporaryLicenseResult.Value.ToString(), out temporaryLicenseValue))
                {
                    _Log.Error("NoLicenseMediator :: AfterSubscribe : Failed to convert the temporaryLicenseValue Value", LogType.FileOnly);
                    return;
                }

                // Permanent 0 and temporary 0
                if (permanentLicenseValue == 0 && temporaryLicenseValue == 0)
                {
                    HideOrShowControls("PermanenetLicenceGroup", false);

                    HideOrShowControls("TemporaryLicenceLayout", false);

                    // UploadLicenceApps is set only in this branch. The other branches never hide
                    // it and leave its visibility as it was.
                    HideOrShowControls("UploadLicenceApps", true);
                }
                // Permanent 0 and temporary 1
                else if (permanentLicenseValue == 0 && temporaryLicenseValue != 0)
                {
                    HideOrShowControls("PermanenetLicenceGroup", false);

                    HideOrShowControls("TemporaryLicenceLayout", true);
                }
                // Permanetn 1 and temporaryLicencse 0
                else if (permanentLicenseValue != 0 && temporaryLicenseValue == 0)
                {
                    HideOrShowControls("PermanenetLicenceGroup", true);

                    HideOrShowControls("TemporaryLicenceLayout", false);
                }
                else
                {
                    HideOrShowControls("PermanenetLicenceGroup", true);

                    HideOrShowControls("TemporaryLicenceLayout", true);
                }
            }
        }

        /// <summary>
        /// Sets Visible on the named control only when it is a StackLayout. A missing control and a
        /// control of another type produce the same file-only log entry.
        /// </summary>
        private void HideOrShowControls(string name, bool value)
        {
            if (_WidgetController == null)
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL", LogType.FileOnly);
                return;
            }

            IControl control = _WidgetController.GetControl(name);

            StackLayout stackLayout = control as StackLayout;

            if (stackLayout != null)
            {
                // Visible is set through the IControl reference; the StackLayout cast serves only
                // as a type check.
                control.Visible = value;
            }
            else
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL ", LogType.FileOnly);
            }
        }
    }
}
