/*
 * Chooses the first page of the SP method from two write-lock features. After VerifyFeatureRead
 * reads "IsWriteLockEnabled" and "IsPhysicalWriteLockEnabled", either one being enabled sends the
 * wizard to "SPWriteLockFlowPage". When neither is enabled it goes to "SPOptionPage". A failed
 * read goes to "BadStatusFeaturePage". A null Controller or Device ends the method without
 * invoking callback.
 */
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class SPGetFlow : MethodPage
    {
        public SPGetFlow(ILogger logger)
              : base(logger)
        {
        }
        public override void GetFlow(GenericCallback callback)
        {
            if (Controller == null)
                return;
            var readFeatures = new ReadFeatures(Controller, _Log);
            // Both features are read in one request, because either one can block the option page.
            var listOfFeatures = new List<string>
                                         {
                                             "IsWriteLockEnabled",
                                             "IsPhysicalWriteLockEnabled"
                                         };
            if (readFeatures == null)
                return;
            // The bool passed to the lambda reports whether the feature read succeeded;
            // IsFeatureEnabled is only meaningful after it.
            readFeatures.VerifyFeatureRead(resultCallback =>
            {
                // Checked again because the controller can go away while the read is pending.
                if (Controller == null || Controller.Device == null)
                    return;
                if (resultCallback)
                {
                    // A lock of either kind, set in software or on the device itself, diverts to
                    // the write-lock page.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled")
                        || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                      callback.Invoke("SPWriteLockFlowPage");
                    }
                    else
                    {
                       callback.Invoke("SPOptionPage");
                    }
                }
                else
                {
                    _Log.Error("SPGetFlow:OnNext: Features not enabled.");
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, listOfFeatures);
        }
    }
}
