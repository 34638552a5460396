/*
 * Checks that the device registry and the UI configuration load from the test package and answer
 * lookups, covering the failing cases too: a package without the registry file, use after Dispose,
 * and empty or unknown widget names.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.DeviceRegister;
using Xunit;

namespace SOLRELIO.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DeviceRegistryLoadsTheTransmitterDefinition()
        {
            using (var registry = new DeviceRegistry(TestPackage.Package, TestPackage.Log))
            {
                Assert.True(registry.Load());
                Assert.Single(registry.GetDeviceDefinitions());
                DeviceDefinition definition = registry.GetDeviceDefinition("5700FF");
                Assert.Equal("1000", definition.VendorCode);
                // Only the order of the version range is checked, not its bounds.
                Assert.True(definition.MinVersion <= definition.MaxVersion);
            }
        }

        [Fact]
        public void DeviceRegistryFailsWithoutItsFileAndAfterDispose()
        {
            // This package points at the temp folder, where the registry file is missing, so Load
            // fails and GetDeviceDefinitions returns null.
            var empty = new SOLRELIOPackage(new AssemblyPackageInformation("x", "1", "0", System.IO.Path.GetTempPath()), TestPackage.Log);
            var registry = new DeviceRegistry(empty, TestPackage.Log);
            Assert.False(registry.Load());
            Assert.Null(registry.GetDeviceDefinitions());
            registry.Dispose();
            // Load also returns false once the registry has been disposed.
            Assert.False(registry.Load());
        }

        [Fact]
        public void UIConfigurationFindsWidgetsAndMenuGroup()
        {
            var ui = new UIConfiguration(new TypeLoader(TestPackage.Package, TestPackage.Log), TestPackage.Log);
            Assert.True(ui.Load("UIConfiguration.xml"));
            Assert.Equal("AboutView", ui.GetWidgetDefinition("AboutView").Name);
            // An empty name and an unknown name both return null.
            Assert.Null(ui.GetWidgetDefinition(""));
            Assert.Null(ui.GetWidgetDefinition("NoSuchWidget"));
            Assert.Equal("MainMenuGroup", ui.GetMenuGroupDefinition().Name);
        }
    }
}
