/*
 * Tests for GlobalSettings and CustomerConfigurableSettings. Plain options come from the current
 * user's value in the viewer key over the machine's, or from an INI-style file once the user's
 * GlobalConfigFilePath names one; toolbar options go from machine policy to the shared
 * configuration file, then user policy, then a default. Each test instance creates an empty shared
 * configuration file and points SHARED_CONFIG_FILE at it, so a test that writes nothing into it
 * finds no entry there for any lookup. Dispose clears both environment variables it depends on.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Obrotro.Settings.Library;
using Xunit;

namespace Tests
{
    public class GlobalSettingsTests : IDisposable
    {
        const string ToolbarPolicy = @"SOFTWARE\Policies\Obrotro\ICA Client\Toolbar";
        readonly RegistryScope registry = new RegistryScope();
        readonly string sharedConfig = Path.GetTempFileName();

        public GlobalSettingsTests()
        {
            Environment.SetEnvironmentVariable("SHARED_CONFIG_FILE", sharedConfig);
            // Only these five user values are registered with the scope for cleanup.
            foreach (string name in new[] { "DisableDisconnectWarning", "DisableICOFocusFix", "PreventAlwaysOnTopWindowPopover", "ExtendConnectScreenMS", "PreventCgpWarnings" })
                registry.RemoveValueLater(Registry.CurrentUser, RegistryScope.Viewer, name);
        }

        public void Dispose()
        {
            registry.Dispose();
            File.Delete(sharedConfig);
            Environment.SetEnvironmentVariable("SHARED_CONFIG_FILE", null);
            Environment.SetEnvironmentVariable("DESKTOP_LOCK_ENABLED", null);
        }

        [Fact]
        public void OptionsComeFromTheUsersValueOverTheMachinesAndSettersPersist()
        {
            registry.Set(Registry.LocalMachine, RegistryScope.Viewer, "DisableDisconnectWarning", 1);
            registry.Set(Registry.LocalMachine, RegistryScope.Viewer, "ExtendConnectScreenMS", 1500);
            registry.Set(Registry.LocalMachine, RegistryScope.Viewer, "UseAllMonitorsWhenMaximizing", 1);
            // The user's 0 has to beat the machine's 1, which gives false for
            // DisableDisconnectWarning below.
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "DisableDisconnectWarning", 0);
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "PreventCgpWarnings", 1);
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "PreventAlwaysOnTopWindowPopover", 2);
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "ForceFullscreen", 0);
            Environment.SetEnvironmentVariable("DESKTOP_LOCK_ENABLED", "true");

            var settings = new GlobalSettings();
            Assert.False(settings.DisableDisconnectWarning);
            // DisableICOFocusFix has no value in either hive and defaults to true.
            Assert.True(settings.DisableICOFocusFix);
            // Only the machine holds ExtendConnectScreenMS, so its 1500 is used.
            Assert.Equal(1500, settings.ExtendConnectScreenMS);
            Assert.True(settings.PreventCgpWarnings);
            Assert.Equal(GlobalSettings.PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED, settings.PreventAlwaysOnTopWindowPopover);
            Assert.False(settings.ForceFullScreenStartup);
            // UseAllMonitorsWhenMaximizing exists only on the machine side and still reads as
            // true.
            Assert.True(settings.AlwaysUseAllMonitorsForMaximize);
            Assert.True(settings.DesktopLockMode);

            // Each setter writes at once, which the fresh instance below shows by reading the new
            // values.
            settings.DisableDisconnectWarning = true;
            settings.DisableICOFocusFix = false;
            settings.PreventAlwaysOnTopWindowPopover = GlobalSettings.PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED_ON_WIN7;
            settings.ExtendConnectScreenMS = 2500;
            settings.PreventCgpWarnings = false;

            var read = new GlobalSettings();
            Assert.True(read.DisableDisconnectWarning);
            Assert.False(read.DisableICOFocusFix);
            Assert.Equal(GlobalSettings.PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED_ON_WIN7, read.PreventAlwaysOnTopWindowPopover);
            Assert.Equal(2500, read.ExtendConnectScreenMS);
            Assert.False(read.PreventCgpWarnings);
        }

        [Fact]
        public void UnsetOptionsGiveTheirDefaults()
        {
            var settings = new GlobalSettings();

            Assert.False(settings.DisableDisconnectWarning);
            Assert.True(settings.DisableICOFocusFix);
            Assert.Equal(0, settings.ExtendConnectScreenMS);
            Assert.Equal(GlobalSettings.PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_DISABLED, settings.PreventAlwaysOnTopWindowPopover);
            // ForceFullScreenStartup is nullable: with no ForceFullscreen value it is null rather
            // than false.
            Assert.Null(settings.ForceFullScreenStartup);
            Assert.False(settings.DesktopLockMode);
        }

        [Fact]
        public void AGlobalConfigFileHoldsTheOptionsAndWhatTheSettersWrite()
        {
            string file = Path.GetTempFileName();
            // The section with the empty name "[]" holds the global options; the "[some-desktop]"
            // section and the blank line have to survive the writes.
            File.WriteAllLines(file, new[] { "[some-desktop]", "DPI=96", "", "[]", "ExtendConnectScreenMS=700", "ForceFullscreen=1" });
            // Once GlobalConfigFilePath names a file, reads and writes both go to that file
            // instead of the registry.
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "GlobalConfigFilePath", file);
            try
            {
                var settings = new GlobalSettings();
                Assert.Equal(700, settings.ExtendConnectScreenMS);
                Assert.True(settings.ForceFullScreenStartup);

                settings.DisableDisconnectWarning = true;
                settings.PreventAlwaysOnTopWindowPopover = 1;

                var read = new GlobalSettings();
                Assert.True(read.DisableDisconnectWarning);
                Assert.Equal(1, read.PreventAlwaysOnTopWindowPopover);
                Assert.Equal(700, read.ExtendConnectScreenMS);
                // The other section's lines stay together after the setters rewrite the file.
                Assert.Contains("[some-desktop]" + Environment.NewLine + "DPI=96", File.ReadAllText(file));
                // The setter wrote nothing to the user's registry value.
                Assert.Null(Registry.CurrentUser.OpenSubKey(RegistryScope.Viewer)?.GetValue("DisableDisconnectWarning"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AnEmptyGlobalConfigFilePathIsIgnored()
        {
            // An empty path counts as none, so the registry's 300 is read.
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "GlobalConfigFilePath", "");
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "ExtendConnectScreenMS", 300);

            Assert.Equal(300, new GlobalSettings().ExtendConnectScreenMS);
        }

        [Fact]
        public void ToolbarOptionsComeFromPolicyThenSharedConfigThenTheUsersPolicyThenTheDefault()
        {
            // Machine policy "False" beats the shared file's Usb=true, while the user's "True" for
            // Disconnect loses to the file's Disconnect=false.
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Usb", "False");
            registry.Set(Registry.CurrentUser, ToolbarPolicy, "Disconnect", "True");
            registry.Set(Registry.CurrentUser, ToolbarPolicy, "MultiMonitor", 0);
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Lock", 0);
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Fullscreen", 1);
            File.WriteAllLines(sharedConfig, new[] { "[Toolbar]", "Usb=true", "Disconnect=false", "[ICA Client]", "enableCsiNotifications=True" });

            var settings = new GlobalSettings();
            Assert.False(settings.Toolbar.IsOptionEnabled(ToolbarOptionNames.Usb));
            Assert.False(settings.Toolbar.IsOptionEnabled(ToolbarOptionNames.Lock));
            Assert.True(settings.Toolbar.IsOptionEnabled(ToolbarOptionNames.Fullscreen));
            Assert.False(settings.Toolbar.IsOptionEnabled("disconnect"));
            Assert.False(settings.Toolbar.IsOptionEnabled(ToolbarOptionNames.MultiMonitor));
            // Preferences is set in no source and falls to its default, true.
            Assert.True(settings.Toolbar.IsOptionEnabled(ToolbarOptionNames.Preferences));
            // CSINotification reads the "[ICA Client]" section of the same shared file.
            Assert.True(settings.CSINotification.IsOptionEnabled("enableCsiNotifications"));
            // A name outside the option list gives false.
            Assert.False(settings.Toolbar.IsOptionEnabled("NotAnOption"));
        }

        [Fact]
        public void ValuesThatAreNoBoolFallThroughToTheNextSource()
        {
            // Neither 7 nor "yes" counts as a bool, so Usb goes on to the shared file's false, and
            // Lock, finding "off" there too, goes on to its default.
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Usb", 7);
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Lock", "yes");
            registry.Set(Registry.LocalMachine, ToolbarPolicy, "Connection", " TRUE ");
            File.WriteAllLines(sharedConfig, new[] { "[Toolbar]", "Usb=false", "Lock=off" });

            var toolbar = new CustomerConfigurableSettings(true, "Toolbar", ToolbarOptionNames.GetAll(), "Toolbar");
            Assert.False(toolbar.IsOptionEnabled(ToolbarOptionNames.Usb));
            Assert.True(toolbar.IsOptionEnabled(ToolbarOptionNames.Lock));
            Assert.True(toolbar.IsOptionEnabled(ToolbarOptionNames.Connection));

            var withoutSharedConfig = new CustomerConfigurableSettings(false, "Toolbar", new[] { "Usb" });
            Assert.False(withoutSharedConfig.IsOptionEnabled(ToolbarOptionNames.Usb));
        }

        [Fact]
        public void IsAdminHoldsForRootUnderMono()
        {
            // Expected true exactly when the process runs as root.
            Assert.Equal(Environment.UserName == "root", GlobalSettings.IsAdmin());
        }
    }
}
