using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Implements property extension wrapper around the settings registry impl
    /// </summary>
    internal class RegistryDataStore2
    {
        /// <summary>
        /// The base of the registry key subtree
        /// </summary>
        const string _baseRegistryKeyPath = @"SOFTWARE\Obrotro\XenDesktop\DesktopViewer\";
        readonly RegistryKey? _userSettingsKey;
        readonly RegistryKey? _machineSettingsKey;
        public int UniqueIdHash { get; private set; }

        public RegistryDataStore2(string uniqueId)
        {
            if (string.IsNullOrWhiteSpace(uniqueId))
            {
                // Empty or whitespace-only ids are also rejected with ArgumentNullException.
                throw new ArgumentNullException(nameof(uniqueId));
            }
            // The per-user key is created if missing and opened writable. The machine key is
            // opened read-only and is null when absent.
            _userSettingsKey = Registry.CurrentUser.CreateSubKey(_baseRegistryKeyPath + uniqueId);
            _machineSettingsKey = Registry.LocalMachine.OpenSubKey(_baseRegistryKeyPath + uniqueId);
            // string.GetHashCode is randomized per process, so this value differs between runs and
            // must not be persisted.
            UniqueIdHash = uniqueId.GetHashCode();
        }

        public object? GetSetting(string name)
        {
            // A per-user value always wins, and the machine value is read only when no user value
            // exists.
            object? setting = _userSettingsKey?.GetValue(name);
            if (setting == null)
            {
                setting = _machineSettingsKey?.GetValue(name);
            }
            return setting;
        }

        public void SetSetting(string name, object value, RegistryValueKind valueKind)
        {
            // A value of String kind is stored as its text, as Windows does; Mono's registry rejects an enum.
            _userSettingsKey?.SetValue(name, valueKind == RegistryValueKind.String ? value.ToString() : value, valueKind);
        }

        public void DeleteSetting(string name)
        {
            // A missing value is not an error. Deleting the user value exposes any machine value
            // again.
            _userSettingsKey?.DeleteValue(name, false);
        }
    }
}
