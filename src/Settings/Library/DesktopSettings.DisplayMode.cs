/*
 * Persists the display mode under the store name "DisplaySetting" and raises DisplayModeChanged
 * when any holder of the same session's named event signals it. Reads fall back to
 * ChangingResolution when there is no store, no value or a value that does not parse. The first
 * handler added starts one background thread that loops while handlers exist. It waits on the
 * named event or the class-wide cancel handle, then invokes the handlers with a fresh read of the
 * property. Removing the last handler sets the cancel handle so the loop can see the empty handler
 * list and end.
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
        /// Created in Initialize with a name ending in the session id. It is null when Initialize
        /// returned early, and then the listener thread traces an error and returns.
        /// </summary>
        private EventWaitHandle _displayModeChanged_GlobalEventHandle;
        private SettingsChangedEventHandler<DisplayMode> _displayModeChanged;
        private Thread _displayModeChanged_Thread;

        #endregion

        #region Constants

        /// <summary>
        /// Returned by the getter in every case where no valid stored name is found.
        /// </summary>
        private const DisplayMode DEFAULT_DisplayMode = DisplayMode.ChangingResolution;

        #endregion

        #region Public Properties

        /// <summary>
        /// Provides access to the DisplayMode
        /// </summary>
        public DisplayMode DisplayMode
        {
            get
            {
                // `as` yields null both for a missing store and for a non-string value, and both
                // lead to the default.
                string stringValue = _store?.GetSetting("DisplaySetting") as string;
                if (string.IsNullOrEmpty(stringValue)) return DEFAULT_DisplayMode;

                DisplayMode result;
                // Case-insensitive, so "changingresolution" yields ChangingResolution.
                if (!Enum.TryParse(stringValue, true, out result)) return DEFAULT_DisplayMode;

                return result;
            }
            set
            {
                _store?.SetSetting(
                    "DisplaySetting",
                    value.ToString(),
                    RegistryValueKind.String
                );
                // Signals after writing so the listener's fresh read sees the new value.
                _displayModeChanged_GlobalEventHandle?.Set();
            }
        }

        #endregion

        #region Public Events

        public event SettingsChangedEventHandler<DisplayMode> DisplayModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _displayModeChanged += value;

                // As with DesktopModeChanged, only one listener thread is started per instance
                // while the field is set.
                if (_displayModeChanged_Thread == null)
                {
                    _displayModeChanged_Thread = new Thread(() =>
                        {
                            while (_displayModeChanged != null)
                            {
                                if (_displayModeChanged_GlobalEventHandle == null || _cancelHandle == null)
                                {
                                    Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError("Rquired handles are null, error!");
                                    return;
                                }
                                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("Waiting for DisplayMode to change.");

                                // Wakes on a display change or on this instance's cancel handle;
                                // in both cases handlers run once more if any remain.
                                WaitHandle.WaitAny(new WaitHandle[] { _displayModeChanged_GlobalEventHandle, _cancelHandle });
                                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("DisplayMode has changed.");
                                
                                _displayModeChanged?.Invoke(null, new SettingsChangedEventArgs<DisplayMode>() {
                                    Name = "DisplaySetting",
                                    Value = DisplayMode 
                                });
                            }
                        }
                    );
                    _displayModeChanged_Thread.Start();
                }
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _displayModeChanged -= value;
                if (_displayModeChanged == null)
                {
                    _cancelHandle?.Set();
                    // Clearing the field lets the next add start a new thread.
                    _displayModeChanged_Thread = null;
                }
            }
        }

        #endregion
    }
}
