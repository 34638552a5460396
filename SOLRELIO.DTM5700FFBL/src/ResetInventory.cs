/*
 * Two pages of the reset-inventory method. ResetInvent_GetGlow reads the write-lock feature and
 * picks the next flow: the write-lock flow when it is enabled, the enable flow when it is not, and
 * the bad-status feature page when the feature read fails. ResetInvent_EnablePage enables the
 * widget and Next on entry. On Next it writes 4 to TOT_INV_CON and checks that item's own status
 * in the write result. It continues to the all-totalizers flow on success and to the bad-status
 * abort page otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// ResetInventory_GetGlow method page
    /// </summary>
    class ResetInvent_GetGlow : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public ResetInvent_GetGlow(Util.ILogger logger)
            : base(logger)
        {
        }


        /// <summary>
        /// Determine features enabled/disabled to decide flow
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            /// Reads for Writelock Capability                
            ReadFeatures rd = new ReadFeatures(Controller, _Log);
            List<string> lstFeatures = new List<string>();
            // Only the write-lock feature is requested, since it alone decides this flow.
            lstFeatures.Add(FeaturesEnum.IsWriteLockEnabled.ToString());

            // VerifyFeatureRead reads the listed features asynchronously and reports true when the
            // read succeeded. The feature values are then queried through Controller.Device.
            rd.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback == true)
                {
                    /// Based on Feature do other processing

                    /// WriteLock
                    if (Controller == null || Controller.Device == null) { return; }
                    // An enabled write lock routes to the write-lock flow instead of the page that
                    // performs the write.
                    if (Controller.Device.IsFeatureEnabled(FeaturesEnum.IsWriteLockEnabled.ToString()))
                    {
                        callback(NavigationPage.ResetInvent_WriteLockFlowPage);
                    }
                    else
                    {
                        callback(NavigationPage.ResetInvent_EnableFlowPage);
                    }

                }
                else
                {
                    /// Features not enabled
                    _Log.Error("ResetInvent_GetGlow:OnNext: Features not enabled.", Util.LogType.Application);
                    // A failed feature read leaves the lock state unknown, so the method goes to
                    // the bad-status feature page rather than attempting the write.
                    callback(NavigationPage.BadStatusFeaturePage);
                }
            }, lstFeatures);

        }
    }


    /// <summary>
    /// ResetInvent_EnablePage method
    /// </summary>
    class ResetInvent_EnablePage : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public ResetInvent_EnablePage(Util.ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            if (Wizard == null || Controller == null)
            { return; }
            // Enables the page's widget and the Next button on entry, so the user can go on to the
            // write.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
        }

        /// <summary>
        /// Write TOT_INV_CON
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
            { return; }
            SOLRELIO.Data.ItemValueCollection items = new SOLRELIO.Data.ItemValueCollection();
            // Only TOT_INV_CON is written, with the fixed value 4. The page takes no user input.
            items.Add(new SOLRELIO.Data.ItemValue(DeviceHotItems.TOT_INV_CON.ToString(), 4));
            // WriteAsync sends the listed item directly and does not depend on IsDirty, so the
            // write happens each time Next is pressed.
            Controller.WriteAsync(new SOLRELIO.Common.OperationContext(), items, new SOLRELIO.Delegates.DeviceWriteCallback((SOLRELIO.Client.WriteResponse writeResponse) =>
            {
                if (Wizard == null || Controller == null)
                {
                    return;
                }
                // A missing response or result collection counts as a failed write and ends at the
                // bad-status abort page.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    Wizard.AddMethodPage(NavigationPage.BadStatusAbortPage);
                    callback();
                    return;
                }
                // The item's own status is checked rather than the overall response status. A
                // result collection without TOT_INV_CON also counts as a failure.
                if (writeResponse.ResultCollection.Contains(DeviceHotItems.TOT_INV_CON.ToString()))
                {
                    if (SOLRELIO.Common.StatusCode.IsError(writeResponse.ResultCollection[DeviceHotItems.TOT_INV_CON.ToString()].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Process Inventories target value", Util.LogType.Application);
                        Wizard.AddMethodPage(NavigationPage.BadStatusAbortPage);
                        callback();
                    }
                    else
                    {

                        // On success the all-totalizers flow follows, and Next is set again for
                        // it.
                        Wizard.AddMethodPage(NavigationPage.ResetInvent_AllTotalizersFlowPage);
                        Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                        callback();
                    }
                }
                else
                {
                    Wizard.AddMethodPage(NavigationPage.BadStatusAbortPage);
                    callback();
                }
            }));
        }
    }
}
