/*
 * Persists the desktop mode as an enum name string and tells subscribers when any holder of the
 * same session's named event signals a change. The setter writes the store and then signals that
 * shared event. The first handler added starts a background thread. The thread waits on that event
 * or on this file's cancel handle, and after each wake calls the handlers with a value read fresh
 * through the getter. Removing the last handler sets the cancel handle and forgets the thread, so
 * a later add starts a new one.
 */
using System;
using Obrotro.Settings.Library;
using System.Threading;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Provides access to user profile settings for a single desktop session.
    /// </summary>
    public partial class DesktopSettings
    {
        #region Private Fields

        /// <summary>
        /// Named per session and created in Initialize. It stays null if initialization returns
        /// early; then the setter signals nothing and the listener thread exits at once.
        /// </summary>
        private EventWaitHandle _desktopModeChanged_GlobalEventHandle;
        /// <summary>
        /// Auto-reset, so a Set stays signaled only until a single wait consumes it.
        /// </summary>
        private readonly EventWaitHandle _desktopModeChanged_CancelHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        private SettingsChangedEventHandler<DesktopMode> _desktopModeChanged;
        private Thread _desktopModeChanged_Thread;

        #endregion

        #region Public Properties

        /// <summary>
        /// Provides access to the DesktopMode (i.e.  Windowed or Full Screen Mode
        /// </summary>
        public DesktopMode DesktopMode
        {
            get
            {
                var defaultValue = Obrotro.Settings.Library.DesktopMode.Windowed;
                string stringValue = (string)_store?.GetSetting(
                                "DesktopMode"
                                );

                // A missing store, a missing value or an empty string all give Windowed.
                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                DesktopMode result;
                // Case is ignored, so a stored "windowed" yields Windowed; anything that fails to
                // parse also gives the default.
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            { _store?.SetSetting(
                    "DesktopMode",
                    value.ToString(),
                    RegistryValueKind.String
                );
                // Signaled after the write, so a woken listener reads the new value through the
                // getter.
                _desktopModeChanged_GlobalEventHandle?.Set();
            }
        }

        #endregion

        #region Public Events

        public event SettingsChangedEventHandler<DesktopMode> DesktopModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _desktopModeChanged += value;

                // One listener thread per instance, started by the first add.
                if (_desktopModeChanged_Thread != null) return;
                _desktopModeChanged_Thread = new Thread(() =>
                {
                    while (_desktopModeChanged != null)
                    {
                        if (_desktopModeChanged_GlobalEventHandle == null)
                        {
                            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError("Required handles are null, error!");
                            return;
                        }
                        Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("Waiting for DesktopMode to change.");
                        // Wakes on a change or on this instance's cancel handle, set when the last
                        // handler is removed.
                        WaitHandle.WaitAny(new WaitHandle[] { _desktopModeChanged_GlobalEventHandle, _desktopModeChanged_CancelHandle });
                        Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("DesktopMode has change.");
                        
                        // Sender is null, and Value is read from the store at this moment rather
                        // than taken from the value passed to the setter.
                        _desktopModeChanged?.Invoke(null, new SettingsChangedEventArgs<DesktopMode>()
                        {
                            Name = "DesktopMode",
                            Value = DesktopMode
                        });
                    }
                });
                _desktopModeChanged_Thread.Start();

            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _desktopModeChanged -= value;

                // The cancel handle wakes the thread, and the loop ends as it finds no handlers.
                if (_desktopModeChanged == null)
                {
                    _desktopModeChanged_CancelHandle.Set();
                    _desktopModeChanged_Thread = null;
                }
            }
        }

        #endregion
    }
}
