/*
 * Checks that LD optimization reads its current state on the first page and shows the matching
 * description. With the transmitter's default it shows the enable text, and with
 * EN_LD_OPTIMIZATION seeded to 1 it shows the disable text. Choosing Enable then writes 1.
 */
using System;
using System.Threading;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>The device settings methods: LD optimization.</summary>
    public partial class ApplicationMethodTests
    {
        [Fact]
        public void LDOptimizationIsEnabledWhenTheUserChoosesEnable()
        {
            MethodWizard wizard = Launch("LDOptimizationMethod");
            WaitFor(wizard, "LD_InitialDescriptionPage");
            // Waits up to 10 s for the please-wait text to hide before checking which description
            // the read selected.
            for (int i = 0; i < 500 && ((StaticTextBlock)wizard.Controller.GetControl("PleaseWaitMessage")).Visible; i++) Thread.Sleep(20);
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("EnableDescriptionMessage")).Visible);
            Assert.False(((StaticTextBlock)wizard.Controller.GetControl("DisableDescriptionMessage")).Visible);
            Next(wizard, "LD_SelectOptionPage");
            wizard.Controller.GetOrCreateBindableDataItem("EnableBtn").Value = true;
            Next(wizard, "LD_EnableDescriptionPage");
            Finish(wizard);
            Assert.Equal(1, Convert.ToInt32(DeviceValue("EN_LD_OPTIMIZATION")));
        }

        [Fact]
        public void LDOptimizationThatIsEnabledShowsTheDisableDescription()
        {
            // Only this seed differs from the test above, and it flips which description the first
            // page shows.
            _Transmitter.SetValue("EN_LD_OPTIMIZATION", "1");
            MethodWizard wizard = Launch("LDOptimizationMethod");
            WaitFor(wizard, "LD_InitialDescriptionPage");
            for (int i = 0; i < 500 && ((StaticTextBlock)wizard.Controller.GetControl("PleaseWaitMessage")).Visible; i++) Thread.Sleep(20);
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("DisableDescriptionMessage")).Visible);
            Assert.False(((StaticTextBlock)wizard.Controller.GetControl("EnableDescriptionMessage")).Visible);
        }
    }
}
