/*
 * Exercises per-desktop viewer settings that are stored under a current-user registry key named
 * after a unique desktop, or in an INI-style file when the viewer key holds ConfigFilePath. Each
 * test changes properties, calls Commit, then builds a fresh PerDesktopSettings so that the
 * assertions check stored data rather than the object in memory. The constructor sets a
 * process-wide MONITOR_LAYOUT variable, and RegistryScope deletes every registry value and key the
 * tests register. The cases cover defaults and the older-name fallbacks, saving the custom layout
 * only after reassignment, rewriting this desktop's file section, and saving and loading the
 * artificial monitor table.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Obrotro.Settings.Library;
using Xunit;

namespace Tests
{
    public class PerDesktopSettingsTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID suffix gives each test instance its own key, so values left over from
        /// another test or run can't be read back by mistake.
        /// </summary>
        readonly string desktop = "test-desktop-" + Guid.NewGuid().ToString("N");
        readonly RegistryScope registry = new RegistryScope();

        public PerDesktopSettingsTests()
        {
            // Two side-by-side 100x100 rectangles; the custom layouts used below reuse exactly
            // these rectangles.
            Environment.SetEnvironmentVariable("MONITOR_LAYOUT", "0,0,100,100;100,0,100,100");
            // Registered up front because Commit creates the desktop key only during the test, and
            // it must still be deleted afterwards.
            registry.RemoveKeyLater(Registry.CurrentUser, RegistryScope.Viewer + @"\" + desktop);
        }

        public void Dispose() => registry.Dispose();

        [Fact]
        public void CommittedSettingsAreReadBackFromTheRegistry()
        {
            var settings = new PerDesktopSettings(desktop)
            {
                WindowedBounds = new Rectangle(10, 20, 300, 400),
                SessionSize = new Size(1024, 768),
                InternalWindowState = InternalWindowStates.MinimizedFromMaximized,
                MultiMonitorFullscreenMode = FullscreenMode.CustomLayout,
                InternalFullscreenMode = FullscreenMode.FullscreenOnAllDisplays,
                DPI = 144,
            };
            // Assigned through the setter rather than the initializer; the reassignment test below
            // shows that only an assigned layout gets saved.
            settings.MultiMonitorCustomLayout = MultiMonitorCustomLayout.Parse("{100,0,100,100}");
            settings.Commit();

            // A new instance reads everything back from the registry, so each assertion proves the
            // value was persisted.
            var read = new PerDesktopSettings(desktop);
            Assert.Equal(new Rectangle(10, 20, 300, 400), read.WindowedBounds);
            Assert.Equal(new Size(1024, 768), read.SessionSize);
            Assert.Equal(InternalWindowStates.MinimizedFromMaximized, read.InternalWindowState);
            Assert.Equal(FullscreenMode.CustomLayout, read.MultiMonitorFullscreenMode);
            Assert.Equal(FullscreenMode.FullscreenOnAllDisplays, read.InternalFullscreenMode);
            Assert.Equal(144, read.DPI);
            Assert.Equal("{100,0,100,100}", read.MultiMonitorCustomLayout.ToString());
        }

        [Fact]
        public void UnsetValuesGiveDefaultsAndTheOlderFullscreenModeIsTheFallback()
        {
            var fresh = new PerDesktopSettings(desktop);
            Assert.Null(fresh.WindowedBounds);
            Assert.Null(fresh.DPI);
            Assert.Null(fresh.ForceFullScreenStartup);
            // With nothing stored, the fullscreen mode defaults to FullscreenOnIntersectedDisplays
            // and the custom layout is an empty layout, not null.
            Assert.Equal(FullscreenMode.FullscreenOnIntersectedDisplays, fresh.MultiMonitorFullscreenMode);
            Assert.True(fresh.MultiMonitorCustomLayout.IsEmpty);

            string key = RegistryScope.Viewer + @"\" + desktop;
            // The older "FullscreenMode" name is used when "MultiMonitor_FullscreenMode" is
            // absent. An unknown state name reads as null, the integer 1 reads as true, and
            // unparsable layout text gives an empty layout instead of throwing.
            registry.Set(Registry.CurrentUser, key, "FullscreenMode", "FullscreenOnAllDisplays");
            registry.Set(Registry.CurrentUser, key, "InternalWindowState", "NoSuchState");
            registry.Set(Registry.CurrentUser, key, "ForceFullscreen", 1);
            registry.Set(Registry.CurrentUser, key, "MultiMonitor_CustomLayout", "garbled");

            var legacy = new PerDesktopSettings(desktop);
            Assert.Equal(FullscreenMode.FullscreenOnAllDisplays, legacy.MultiMonitorFullscreenMode);
            Assert.Null(legacy.InternalWindowState);
            Assert.True(legacy.ForceFullScreenStartup);
            Assert.True(legacy.MultiMonitorCustomLayout.IsEmpty);

            // Once the newer value name exists, it takes precedence over the older one set above.
            registry.Set(Registry.CurrentUser, key, "MultiMonitor_FullscreenMode", "CustomLayout");
            Assert.Equal(FullscreenMode.CustomLayout, new PerDesktopSettings(desktop).MultiMonitorFullscreenMode);
        }

        [Fact]
        public void ACustomLayoutIsSavedOnlyWhenReassigned()
        {
            var settings = new PerDesktopSettings(desktop);
            settings.MultiMonitorCustomLayout = MultiMonitorCustomLayout.Parse("{0,0,100,100}");
            Assert.Equal("{0,0,100,100}", settings.MultiMonitorCustomLayout.ToString());
            settings.Commit();
            // A later commit that changes only DPI must leave the saved layout untouched.
            settings.DPI = 96;
            settings.Commit();
            Assert.Equal("{0,0,100,100}", new PerDesktopSettings(desktop).MultiMonitorCustomLayout.ToString());

            // Assigning Empty counts as a reassignment, so this commit clears the stored layout.
            settings.MultiMonitorCustomLayout = MultiMonitorCustomLayout.Empty;
            settings.Commit();
            Assert.True(new PerDesktopSettings(desktop).MultiMonitorCustomLayout.IsEmpty);
        }

        [Fact]
        public void InFileModeThisDesktopsSectionIsRewrittenAndOthersKept()
        {
            // The file holds another desktop's section ahead of this one, to show that only this
            // desktop's section is replaced.
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "[other-desktop]", "DPI=96", "", "[" + desktop + "]", "DPI=120", "ForceFullscreen=1" });
            // Setting ConfigFilePath under the viewer key moves storage for every desktop into the
            // file.
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "ConfigFilePath", file);
            try
            {
                var settings = new PerDesktopSettings(desktop);
                // DPI comes from this desktop's section (120), not the other section's 96.
                Assert.Equal(120, settings.DPI);
                Assert.True(settings.ForceFullScreenStartup);

                settings.WindowedBounds = new Rectangle(1, 2, 3, 4);
                settings.InternalWindowState = InternalWindowStates.Windowed;
                settings.MultiMonitorCustomLayout = MultiMonitorCustomLayout.Parse("{100,0,100,100}|{0,0,100,100}");
                settings.Commit();

                var read = new PerDesktopSettings(desktop);
                Assert.Equal("{100,0,100,100}|{0,0,100,100}", read.MultiMonitorCustomLayout.ToString());
                // This instance commits without reassigning the layout, yet the file must still
                // contain it afterwards.
                read.Commit();
                Assert.Contains("MultiMonitor_CustomLayout={100,0,100,100}|{0,0,100,100}", File.ReadAllText(file));
                Assert.Equal(new Rectangle(1, 2, 3, 4), read.WindowedBounds);
                Assert.Equal(InternalWindowStates.Windowed, read.InternalWindowState);
                Assert.Equal(120, read.DPI);
                string text = File.ReadAllText(file);
                // The rewritten section is expected at the start of the file, with the other
                // desktop's lines kept unchanged after it.
                Assert.StartsWith("[" + desktop + "]", text);
                Assert.Contains("[other-desktop]" + Environment.NewLine + "DPI=96", text);
                // In file mode nothing is written to this desktop's registry key.
                Assert.Null(Registry.CurrentUser.OpenSubKey(RegistryScope.Viewer + @"\" + desktop)?.GetValue("DPI"));
            }
            finally
            {
                // The temporary file is deleted here; the ConfigFilePath value is removed by the
                // registry scope.
                File.Delete(file);
            }
        }

        [Fact]
        public void AnArtificialMonitorLayoutIsSavedAndLoadedBack()
        {
            // The monitor table values live directly under the viewer key, not under the desktop
            // key, so they are registered for removal one by one.
            foreach (string name in new[] { "MonitorTable", "MonitorTable_Monitor[0]", "MonitorTable_Monitor[1]" })
                registry.RemoveValueLater(Registry.CurrentUser, RegistryScope.Viewer, name);

            var settings = new PerDesktopSettings(desktop);
            // Two monitors split the area into left and right halves in 0-to-1 coordinates. The
            // second runs at 144 DPI and is made primary (index 1), with the layout flag set.
            settings.ArtificialMonitorLayout = new ArtificialMonitorLayout(new[]
            {
                new ArtificialMonitor(new RectangleF(0, 0, 0.5f, 1), 96),
                new ArtificialMonitor(new RectangleF(0.5f, 0, 0.5f, 1), 144),
            }, 1, true);
            Assert.Equal(1, settings.ArtificialMonitorLayout.PrimaryMonitor);
            settings.Commit();

            var read = new PerDesktopSettings(desktop).ArtificialMonitorLayout;
            Assert.True(read.SetLayout);
            Assert.Equal(1, read.PrimaryMonitor);
            Assert.Equal(new RectangleF(0.5f, 0, 0.5f, 1), read.ArtificialMonitors[1].LayoutRect);
            Assert.Equal(144, read.ArtificialMonitors[1].DPI);

            // Committing OneMonitor is expected to delete MonitorTable from the registry and leave
            // SetLayout false.
            settings.ArtificialMonitorLayout = ArtificialMonitorLayout.OneMonitor;
            settings.Commit();
            Assert.Null(Registry.CurrentUser.OpenSubKey(RegistryScope.Viewer).GetValue("MonitorTable"));
            Assert.False(settings.ArtificialMonitorLayout.SetLayout);
        }

        [Fact]
        public void AnUnparsableMonitorTableGivesOneMonitor()
        {
            // One non-numeric field in the table is enough to discard the whole layout, even
            // though both monitor entries below are well formed.
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "MonitorTable", "{2,0,x}");
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "MonitorTable_Monitor[0]", "{0,0,50,100}:{0,0,50,100}:{96}");
            registry.Set(Registry.CurrentUser, RegistryScope.Viewer, "MonitorTable_Monitor[1]", "{-50,0,0,100}:{-50,0,0,100}:{96}");

            var layout = new PerDesktopSettings(desktop).ArtificialMonitorLayout;
            Assert.False(layout.SetLayout);
            Assert.Equal(1, layout.ArtificialMonitorCount);
        }
    }
}
