/*
 * Backs settings with the registry. Values are written to a per-id subkey under the current user
 * and read from there first, then from the same subkey under the local machine. The Writing flag
 * makes each instance either read-only or write-only, and Commit or finalization closes both keys.
 */
using System;
using Obrotro.Settings;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
internal class RegistryDataStore : DataStore
{
    public const string GLOBAL_SETTINGS_KEY = @"Software\Obrotro\XenDesktop\DesktopViewer\";
    private readonly RegistryKey userSettingsKey;
    private readonly RegistryKey localSettingsKey;

    public RegistryDataStore(string uniqueId, bool writing) : base(uniqueId, writing)
    {
        this.userSettingsKey = Registry.CurrentUser.CreateSubKey(GLOBAL_SETTINGS_KEY + uniqueId);
        // Opened read-only, and null when the machine has no such subkey, which GetSetting checks.
        this.localSettingsKey = Registry.LocalMachine.OpenSubKey(GLOBAL_SETTINGS_KEY + uniqueId);
    }

    public override void Commit()
    {
        this.userSettingsKey?.Close();
        this.localSettingsKey?.Close();
    }

    ~RegistryDataStore()
    {
        this.userSettingsKey?.Close();
        this.localSettingsKey?.Close();
    }

    public override object GetSetting(string settingName)
    {
        if (Writing)
        {
            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError("DataStore, GetSetting[B], Error - Cannot read, is write only");
            throw new InvalidOperationException("cannot read, is write only");
        }

        var value = this.userSettingsKey.GetValue(settingName);
        // A user value hides the machine value; only a missing user value falls through.
        if (value == null && this.localSettingsKey != null)
        {
            value = this.localSettingsKey.GetValue(settingName);
        }

        return value;
    }

    public override void SetSetting(string settingName, object settingValue, RegistryValueKind regType)
    {
        if (!Writing)
        {
            Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError("DataStore, SetSetting[B], Error - Cannot write, is read only");
            throw new InvalidOperationException("cannot write, is read only");
        }
        // Writes go only to the user key; the machine key is only read.
        this.userSettingsKey.SetValue(settingName, settingValue, regType);
    }

    /**
     * Iterate through Registry Keys passed in "baseKeyList" in order while checking for desired "keyName"
     * in the key hierarchy and the value for given "valueName". The value corresponding to "valueName" in
     * the first match is returned. The first instance of "keyName" & "valueName" match found is returned.
     */
    public static object? registryValueFallback(RegistryKey[] baseKeyList, string keyName, string valueName)
    {
        // The list order is the precedence: the first base key whose subkey holds the value wins,
        // and later keys are not checked. An empty list or no match gives null.
        foreach (var baseKey in baseKeyList)
        {
            var readKey = baseKey.OpenSubKey(keyName, false);
            if (readKey != null)
            {
                var settingVal = readKey.GetValue(valueName);
                // Closes only the opened subkey; the base keys stay with the caller.
                readKey.Close();
                if (settingVal != null)
                {
                    return settingVal;
                }
            }
        }
        return null;
    }
}

}
