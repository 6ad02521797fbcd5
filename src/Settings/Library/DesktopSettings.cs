/*
 * Sets up the shared state the partial class files rely on: the settings store and the two named
 * change events. Both constructors record the session id and call Initialize. Initialize resolves
 * the unique id from the session when none was given. It stops early, leaving the store and
 * handles null, when neither id can be had.
 */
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
        /// Auto-reset and per instance, so a Set wakes only this instance's DisplayMode listener.
        /// </summary>
        private readonly EventWaitHandle _cancelHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        /// <summary>
        /// Zero counts as no session id in Initialize, and the value also ends up in the event
        /// names.
        /// </summary>
        private uint _ccmSessionId;

        /// <summary>
        /// Null until Initialize succeeds. Every property reaches it through ?., so after a failed
        /// setup reads give defaults and writes are ignored.
        /// </summary>
        private RegistryDataStore2 _store;

        #endregion

        #region Delegates

        public delegate void SettingsChangedEventHandler<T>(object sender, SettingsChangedEventArgs<T> args);

        #endregion

        #region Public Properties

        public string UniqueId { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used when the unique id is already known, so the lookup in Initialize is skipped.
        /// </summary>
        public DesktopSettings(uint ccmSessionid, string uniqueId)
        {
            _ccmSessionId = ccmSessionid;
            UniqueId = uniqueId;
            Initialize();
        }

        public DesktopSettings(uint ccmSessionId)
        {
            _ccmSessionId = ccmSessionId;
            Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            if (_ccmSessionId == 0 && string.IsNullOrEmpty(UniqueId))
            {
                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError("Impossible to initialize settings store.");
                return;
            }

            if (string.IsNullOrEmpty(UniqueId))
            {
                string uniqueId;
                // Only reached with a nonzero session id, since an empty id with session 0
                // returned above.
                CcmHelper.GetIcaProfileString(_ccmSessionId, CCMIcaProfileStringOption.UniqueId, out uniqueId);
                UniqueId = uniqueId;
            }

            if (string.IsNullOrEmpty(UniqueId))
            {
                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceWarning("Unable to initialize settings store: [CcmSessionId: {0}]", _ccmSessionId);
                return;
            }

            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("Initializing settings store: [UniqueId: {0}]", UniqueId);
            _store = new RegistryDataStore2(UniqueId);

            // Named by session id, not unique id, so every instance for session 3 shares
            // "Obrotro.Settings.DesktopMode.3", and a setter on one instance can wake a listener
            // on another.
            string desktopModeEventName = $"Obrotro.Settings.DesktopMode.{_ccmSessionId}";
            _desktopModeChanged_GlobalEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset, desktopModeEventName);
            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("Created global event: {0}", desktopModeEventName);

            string displayModeEventName = $"Obrotro.Settings.DisplaySetting.{_ccmSessionId}";
            _displayModeChanged_GlobalEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset, displayModeEventName);
            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceInformation("Created global event: {0}", displayModeEventName);
        }

        #endregion
    }
}
