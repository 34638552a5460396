/*
 * Lets the user choose between the totalizer and inventory configuration pages. Enter turns on the
 * page widgets and the Next button. OnNext reads the Totalizer_Btn and Inventory_Btn items from
 * the controller's bindable collection and queues the totalizer page, the inventory page or the
 * cancelled page. It then calls the load-next callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using System;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Defines the <see cref="ConfigureTotalizersAndInventoriesSelectOption" />.
    /// </summary>
    internal class ConfigureTotalizersAndInventoriesSelectOption : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesSelectOption"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesSelectOption(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The Enter.
        /// </summary>
        public override void Enter()
        {
            // Only Wizard is checked here, since Enter does not use the controller.
            if (Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesSelectOption:Enter:: Controller is Null.");
                return;
            }
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// The OnNext.
        /// </summary>
        /// <param name="callback">The <see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // A null Controller, Device or Wizard returns without invoking the callback, so the
            // wizard stays on this page.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesSelectOption:OnNext ::Controller is Null.");
                return;
            }

            var bindableCollection = Controller.BindableItemCollection;

            // A null bindable collection likewise logs and returns without queuing a page or
            // advancing.
            if (bindableCollection == null)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesSelectOption:OnNext:Failed to navigate, BindableItemCollection is null");
                return;
            }
                // A button counts as selected only if it exists, has a user value and that value's
                // text is "True", which is how a boolean true prints. The totalizer button is
                // tested first, so if both read "True" the totalizer page wins.
                if (bindableCollection.Contains("Totalizer_Btn") && bindableCollection["Totalizer_Btn"].UserValue != null
                    && bindableCollection["Totalizer_Btn"].UserValue.ToString() == "True")
                {
                    Wizard.AddMethodPage("ConfigureTotalizerAndInventoryTotalizerPage");
                    callback.Invoke();
                }
                else if (bindableCollection.Contains("Inventory_Btn") && bindableCollection["Inventory_Btn"].UserValue != null
                    && bindableCollection["Inventory_Btn"].UserValue.ToString() == "True")
                {
                    Wizard.AddMethodPage("ConfigureTotalizerAndInventoryInventoryPage");
                    callback.Invoke();
                }
                else
                {
                    // With neither button selected, or neither present in the collection, the
                    // method is cancelled instead of staying on this page.
                    _Log.Error("ConfigureTotalizersAndInventoriesSelectOption::OnNext:Cannot find controls.");
                    Wizard.AddMethodPage(DTM5700FFBLPages.MethodCancelledPage.ToString());
                    callback.Invoke();
                }
        }
    }
}
