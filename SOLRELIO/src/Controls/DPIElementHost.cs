using System;
using System.Windows;
using System.Windows.Forms.Integration;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A host for a WPF element within a Windows Form.
    /// </summary>
    public class DPIElementHost : ElementHost
    {
        /// <summary>
        /// Overrides ElementHost.Dispose
        /// </summary>
        /// <param name="disposing">True when called from Dispose rather than the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // Only touch the managed child during explicit disposal, not from the finalizer.
            if (disposing)
            {
                // Remove the SizeChanged event handler.
                FrameworkElement element = Child as FrameworkElement;
                if (element != null)
                {
                    // The handler is named by string, so this delegate targets a method on this
                    // instance and must equal the one subscribed for removal to work;
                    // CreateDelegate throws if no matching method exists.
                    SizeChangedEventHandler eventHandler =
                        (SizeChangedEventHandler)Delegate.CreateDelegate(
                        typeof(SizeChangedEventHandler), this, "childFrameworkElement_SizeChanged");

                    element.SizeChanged -= eventHandler;
                }
            }
            // Called after the handler is removed, while Child is still reachable.
            base.Dispose(disposing);
        }

    }
}
