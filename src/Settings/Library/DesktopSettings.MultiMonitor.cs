/*
 * Reads and writes the multi-monitor notification action as a plain string, with no parsing and no
 * default.
 */
using System;
using Obrotro.Settings.Library;
using System.Runtime.CompilerServices;
using Obrotro.Settings;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Provides access to user profile settings for a single desktop session.
    /// </summary>
    public partial class DesktopSettings
    {
        #region Public Properties

        public string MultiMonitor_NotificationAction
        {
            get
            {
                // Null when there is no store or no stored value.
                return (string)_store?.GetSetting("MultiMonitor_NotificationAction");
            }
            set
            {
                // A null value is skipped, so assigning null leaves the stored string as it was.
                if (value != null)
                    _store?.SetSetting(
                            "MultiMonitor_NotificationAction",
                            value,
                            RegistryValueKind.String
                        );
            }
        }

        #endregion
    }
}
