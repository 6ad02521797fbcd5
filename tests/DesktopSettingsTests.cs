/*
 * Tests for DesktopSettings, which keeps one desktop's display and toolbar choices in a registry
 * key of the current user named by the desktop's unique id. Each test instance writes a session
 * profile file and points CCMSDK_PROFILE at it: session 41 resolves to a server name and to this
 * test's id, session 42 to a server name only, and sessions 40, 43 and 45 are absent, so those
 * work only through an id passed in. Every instance reads the store anew, so a second instance
 * over the same id sees what another wrote. Dispose disposes the registry scope and deletes the
 * profile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Obrotro.Settings.Library;
using Xunit;

namespace Tests
{
    public class DesktopSettingsTests : IDisposable
    {
        /// <summary>
        /// A new id for each test class instance, which xUnit builds afresh for every test, so no
        /// test reads values that another test stored.
        /// </summary>
        readonly string desktop = "test-session-" + Guid.NewGuid().ToString("N");
        readonly string profile = Path.GetTempFileName();
        readonly RegistryScope registry = new RegistryScope();

        public DesktopSettingsTests()
        {
            // The session profiles that the CCMSDK stand-in answers from.
            File.WriteAllLines(profile, new[] { "41.ServerName=server41.test", "41.UniqueId=" + desktop, "42.ServerName=server42.test" });
            // The variable is process-wide, so it has to be set before any DesktopSettings in the
            // test resolves a session number.
            Environment.SetEnvironmentVariable("CCMSDK_PROFILE", profile);
            // The settings for this desktop are stored under this key, as the garbled-value test
            // shows by writing there directly.
            registry.RemoveKeyLater(Registry.CurrentUser, RegistryScope.Viewer + @"\" + desktop);
        }

        public void Dispose()
        {
            registry.Dispose();
            File.Delete(profile);
        }

        [Fact]
        public void SettingsAreStoredUnderTheUniqueIdAndReadBack()
        {
            // Session 40 has no profile entry, so the unique id given here chooses the key; each
            // assignment in the initializer is written at once.
            var settings = new DesktopSettings(40, desktop)
            {
                DesktopMode = DesktopMode.Fullscreen,
                DisplayMode = DisplayMode.ScaleToFit,
                MultiMonitor_NotificationAction = "Ignore",
            };
            // Writing null is expected to leave the stored "Ignore" in place, unlike the toolbar
            // position and container, where null removes the stored value.
            settings.MultiMonitor_NotificationAction = null;

            var read = new DesktopSettings(40, desktop);
            Assert.Equal(DesktopMode.Fullscreen, read.DesktopMode);
            Assert.Equal(DisplayMode.ScaleToFit, read.DisplayMode);
            Assert.Equal("Ignore", read.MultiMonitor_NotificationAction);
        }

        [Fact]
        public void MissingOrGarbledValuesGiveTheDefaults()
        {
            // Nothing is stored yet, so every getter gives its default, and the nullable placement
            // gives null.
            var fresh = new DesktopSettings(40, desktop);
            Assert.Equal(DesktopMode.Windowed, fresh.DesktopMode);
            Assert.Equal(DisplayMode.ChangingResolution, fresh.DisplayMode);
            Assert.Null(fresh.MultiMonitor_NotificationAction);
            Assert.Equal(Orientation.Horizontal, fresh.Toolbar_Fullscreen_Orientation);
            Assert.Equal(DockPosition.Top, fresh.Toolbar_Windowed_DockPosition);
            Assert.Equal(Visibility.Collapsed, fresh.Toolbar_Windowed_Visibility);
            Assert.Null(fresh.Toolbar_Windowed_Position);

            // DisplayMode is stored under the value name DisplaySetting, the same name that its
            // change event reports.
            string key = RegistryScope.Viewer + @"\" + desktop;
            registry.Set(Registry.CurrentUser, key, "DesktopMode", "Sideways");
            registry.Set(Registry.CurrentUser, key, "DisplaySetting", 2);
            registry.Set(Registry.CurrentUser, key, "Toolbar_Fullscreen_Orientation", "Diagonal");
            // Only the X half of the position is written, and the test expects no position at all
            // rather than a partial one.
            registry.Set(Registry.CurrentUser, key, "Toolbar_Windowed_Position_X", 5);

            var garbled = new DesktopSettings(40, desktop);
            Assert.Equal(DesktopMode.Windowed, garbled.DesktopMode);
            Assert.Equal(DisplayMode.ChangingResolution, garbled.DisplayMode);
            Assert.Equal(Orientation.Horizontal, garbled.Toolbar_Fullscreen_Orientation);
            Assert.Null(garbled.Toolbar_Windowed_Position);
        }

        [Fact]
        public void WithNeitherIdThereIsNoStore()
        {
            // With session 0 and no unique id there is no key: UniqueId stays null, both
            // assignments are dropped and the getters give defaults.
            var settings = new DesktopSettings(0, null) { DesktopMode = DesktopMode.Fullscreen, Toolbar_Windowed_DockPosition = DockPosition.Left };

            Assert.Null(settings.UniqueId);
            Assert.Equal(DesktopMode.Windowed, settings.DesktopMode);
            Assert.Equal(DockPosition.Top, settings.Toolbar_Windowed_DockPosition);

            // With no event to wait on, the DesktopMode listener raises nothing.
            int changes = 0;
            // Interlocked because a handler would run on another thread; the 100 ms sleep gives
            // any listener time to fire.
            DesktopSettings.SettingsChangedEventHandler<DesktopMode> onChange = (sender, args) => Interlocked.Increment(ref changes);
            settings.DesktopModeChanged += onChange;
            Thread.Sleep(100);
            settings.DesktopModeChanged -= onChange;
            Assert.Equal(0, changes);
        }

        [Fact]
        public void TheSessionProfileGivesTheUniqueId()
        {
            // Session 41 takes its unique id from the profile, so this write lands under the
            // desktop's key, where an instance built from session 0 and the id reads it.
            new DesktopSettings(41).DisplayMode = DisplayMode.ActualSize;

            Assert.Equal(desktop, new DesktopSettings(41).UniqueId);
            Assert.Equal(DisplayMode.ActualSize, new DesktopSettings(0, desktop).DisplayMode);

            // Session 42 has a profile entry without a UniqueId line, so there is no store: the
            // write is dropped and the default comes back.
            var unknown = new DesktopSettings(42) { DisplayMode = DisplayMode.ActualSize };
            Assert.Null(unknown.UniqueId);
            Assert.Equal(DisplayMode.ChangingResolution, unknown.DisplayMode);
        }

        [Fact]
        public void ToolbarSettingsAreStoredAndNullDeletesThePlacement()
        {
            var settings = new DesktopSettings(40, desktop)
            {
                Toolbar_Fullscreen_Orientation = Orientation.Vertical,
                Toolbar_Fullscreen_DockPosition = DockPosition.Bottom,
                Toolbar_Fullscreen_Position = new Point(5, 6),
                Toolbar_Fullscreen_Container = new Rectangle(1, 2, 3, 4),
                Toolbar_Fullscreen_Visibility = Visibility.Visible,
                Toolbar_Windowed_Orientation = Orientation.Vertical,
                Toolbar_Windowed_DockPosition = DockPosition.Right,
                Toolbar_Windowed_Position = new Point(-7, 8),
                Toolbar_Windowed_Container = new Rectangle(10, 20, 30, 40),
                Toolbar_Windowed_Visibility = Visibility.Visible,
            };

            // Built before the nulls below are written and still expected to see them, so the
            // getters read the store on each access.
            var read = new DesktopSettings(40, desktop);
            Assert.Equal((Orientation.Vertical, DockPosition.Bottom, new Point(5, 6), new Rectangle(1, 2, 3, 4), Visibility.Visible),
                (read.Toolbar_Fullscreen_Orientation, read.Toolbar_Fullscreen_DockPosition, read.Toolbar_Fullscreen_Position.Value, read.Toolbar_Fullscreen_Container.Value, read.Toolbar_Fullscreen_Visibility));
            Assert.Equal((Orientation.Vertical, DockPosition.Right, new Point(-7, 8), new Rectangle(10, 20, 30, 40), Visibility.Visible),
                (read.Toolbar_Windowed_Orientation, read.Toolbar_Windowed_DockPosition, read.Toolbar_Windowed_Position.Value, read.Toolbar_Windowed_Container.Value, read.Toolbar_Windowed_Visibility));

            settings.Toolbar_Fullscreen_Position = null;
            settings.Toolbar_Fullscreen_Container = null;
            settings.Toolbar_Windowed_Position = null;
            settings.Toolbar_Windowed_Container = null;
            Assert.Null(read.Toolbar_Fullscreen_Position);
            Assert.Null(read.Toolbar_Fullscreen_Container);
            Assert.Null(read.Toolbar_Windowed_Position);
            Assert.Null(read.Toolbar_Windowed_Container);
        }

        [Fact]
        public void AChangeThroughAnotherInstanceOfTheSessionRaisesTheEvents()
        {
            var listener = new DesktopSettings(43, desktop);
            var writer = new DesktopSettings(43, desktop);
            var bystander = new DesktopSettings(45, desktop);
            // The blocking collections let the test thread wait up to 5000 ms in TryTake for
            // handlers that run on other threads.
            var desktopModes = new System.Collections.Concurrent.BlockingCollection<SettingsChangedEventArgs<DesktopMode>>();
            var displayModes = new System.Collections.Concurrent.BlockingCollection<SettingsChangedEventArgs<DisplayMode>>();
            Thread desktopModeListener = null, displayModeListener = null;
            // Each handler records the thread it ran on, so the test can join that thread later
            // and see it end.
            DesktopSettings.SettingsChangedEventHandler<DesktopMode> onDesktopMode = (sender, args) => { desktopModeListener = Thread.CurrentThread; desktopModes.Add(args); };
            DesktopSettings.SettingsChangedEventHandler<DisplayMode> onDisplayMode = (sender, args) => { displayModeListener = Thread.CurrentThread; displayModes.Add(args); };
            DesktopSettings.SettingsChangedEventHandler<DisplayMode> onBystander = (sender, args) => displayModes.Add(args);

            listener.DesktopModeChanged += onDesktopMode;
            // The same handler is added twice, so two removals are needed before this event has no
            // handler left.
            listener.DesktopModeChanged += onDesktopMode;
            listener.DisplayModeChanged += onDisplayMode;
            bystander.DisplayModeChanged += onBystander;
            try
            {
                writer.DesktopMode = DesktopMode.Fullscreen;
                Assert.True(desktopModes.TryTake(out var desktopMode, 5000));
                Assert.Equal(("DesktopMode", DesktopMode.Fullscreen), (desktopMode.Name, desktopMode.Value));

                writer.DisplayMode = DisplayMode.ActualSize;
                Assert.True(displayModes.TryTake(out var displayMode, 5000));
                // The args carry the stored value name, DisplaySetting, rather than the property
                // name.
                Assert.Equal(("DisplaySetting", DisplayMode.ActualSize), (displayMode.Name, displayMode.Value));

                // Removing the last handler ends this instance's listeners, and wakes no other.
                listener.DisplayModeChanged -= onDisplayMode;
                listener.DesktopModeChanged -= onDesktopMode;
                listener.DesktopModeChanged -= onDesktopMode;
                // With the last handler of each event gone, the thread that ran it is expected to
                // finish within 5 seconds.
                Assert.True(desktopModeListener.Join(5000));
                Assert.True(displayModeListener.Join(5000));
                // Still empty after the joins: the bystander, under session 45, got no DisplayMode
                // change, and no second one reached the listener.
                Assert.Empty(displayModes);
            }
            finally
            {
                // Repeats the removals so that a failed assertion does not leave handlers on
                // listener or bystander.
                listener.DisplayModeChanged -= onDisplayMode;
                listener.DesktopModeChanged -= onDesktopMode;
                listener.DesktopModeChanged -= onDesktopMode;
                bystander.DisplayModeChanged -= onBystander;
                // Wakes listeners that a failed assertion leaves waiting.
                writer.DesktopMode = DesktopMode.Windowed;
                writer.DisplayMode = DisplayMode.ChangingResolution;
            }
        }

        [Fact]
        public void TheConnectionNameIsTheSessionsServerName()
        {
            // The connection name is the ServerName line of the session's profile entry; session
            // 44 has no entry, so the result is null.
            Assert.Equal("server41.test", CcmHelper.GetConnectionName(41));
            Assert.Null(CcmHelper.GetConnectionName(44));
        }
    }
}
