/*
 * Reads a fixed set of on/off options from Windows policy registry keys and, when a key is given,
 * from a shared configuration service, and then answers lookups by option name. The constructor
 * resolves every option once through FetchSetting, which tries the sources in turn and asks
 * ReadBoolFromSharedConfig for the shared value, so later lookups do not touch the registry or the
 * service. If building the table fails, every listed option takes the default value.
 */
namespace Obrotro.Settings.Library
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CtxGacs.CLI;

    using LibGacsClientService.Net;

    using Obrotro.Diagnostics.Tracing;
    using Microsoft.Win32;

    public class CustomerConfigurableSettings
    {
        private readonly Dictionary<string, bool> options;

        /// <summary>
        /// Both registry keys stay open only while the table is built, because each value is read
        /// here and never again later.
        /// </summary>
        public CustomerConfigurableSettings(bool defaultValue, string registrySubKey, IEnumerable<string> registryKeys, string gacsKey = "")
        {
            TraceModule<MyTraceModuleInstaller>.AoTraceImportantStartEnd(new TC(), "CustomerConfigurableSettings:Fetch: Entry");
            try
            {
                // OpenSubKey returns null when the key is absent, and the using blocks accept
                // that, so a machine with no policy key still gets one entry per option.
                var key = @"SOFTWARE\Policies\Obrotro\ICA Client\" + registrySubKey;
                using (var machinePolicyRegKey = Registry.LocalMachine.OpenSubKey(key, false))
                using (var userPolicyRegKey = Registry.CurrentUser.OpenSubKey(key, false))
                {
                    // Lookups ignore case, so "Foo" and "FOO" find the same entry. Two listed
                    // names that differ only in case make ToDictionary throw, and control then
                    // goes to the catch below.
                    options = registryKeys.ToDictionary(
                        x => x, 
                        x => FetchSetting(
                            x, 
                            defaultValue, 
                            machinePolicyRegKey, 
                            userPolicyRegKey, 
                            gacsKey),
                        StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (Exception exception)
            {
                TraceModule<MyTraceModuleInstaller>.AoTraceImportantError(new TC(), "Could not fetch Customer Configurable Settings: {0}", exception.Message);

                // This fallback table uses the default comparer, so lookups become case-sensitive
                // and every option holds defaultValue.
                options = registryKeys.ToDictionary(x => x, x => defaultValue);
            }
        }

        public bool IsOptionEnabled(string optionName)
        {
            // A name that was not passed to the constructor gives false even when defaultValue was
            // true.
            return this.options.TryGetValue(optionName, out bool result) && result;
        }

        /// <summary>
        /// Precedence is machine policy, then shared config, then the user's policy key, then
        /// defaultValue. An exception affects only this option, which gets the default.
        /// </summary>
        private static bool FetchSetting(string name, bool defaultValue, RegistryKey machinePolicyRegKey, RegistryKey userPolicyRegKey, string gacsKey)
        {
            try
            {
                var result = RegistryHelper.ReadBool(machinePolicyRegKey, name);
                if (result == null)
                {
                    // Check if the setting is available in shared config
                    result = ReadBoolFromSharedConfig(gacsKey, name);
                    if (result == null)
                    {
                        result = RegistryHelper.ReadBool(userPolicyRegKey, name);
                    }
                }

                // For example, if the machine policy and shared config have no value and the user
                // policy holds false, the result is false even with defaultValue true.
                return result ?? defaultValue;
            }
            catch (Exception exception)
            {
                TraceModule<MyTraceModuleInstaller>.AoTraceImportantError(new TC(), "Failed to fetch setting: {0}, returning default value", exception.Message);
                return defaultValue;
            }
        }


        /// <summary>
        /// Returns null to mean that shared config has no usable value, so the caller falls through
        /// to the user policy.
        /// </summary>
        public static bool? ReadBoolFromSharedConfig(string gacsKey, string settingName)
        {
            // An empty key skips the service call entirely. A null key is not equal to "" and goes
            // on to the service.
            if (gacsKey == "")
            {
                return null;
            }
            // The client service is initialised on every call, once for each option that reaches
            // this point.
            try
            {
                // Initialize client service with empty custom logger
                GacsClientService.Init(null, "");
                // Create a client connection to shared configuration service
                GacsGetSettingResultCLI<bool> result = GacsClientService.SharedService().GetBoolSetting(
                    gacsKey,
                    settingName
                );
                if (result.IsSuccess)
                {
                    var settingValue = result.SettingValue.Value;
                    TraceModule<MyTraceModuleInstaller>.AoTraceImportantInfo(new TC(), "{0} setting '{1}' found in Shared Config [value: {2}]", gacsKey, settingName, settingValue);
                    return settingValue;
                }
                TraceModule<MyTraceModuleInstaller>.AoTraceImportantInfo(new TC(), "{0} setting '{1}' not found or error: {2}", gacsKey, settingName, result.Error);
            }
            catch (Exception exception)
            {
                TraceModule<MyTraceModuleInstaller>.AoTraceImportantError(new TC(), "Failed to get setting from GacsClientService: {0}", exception.Message);
            }
            // Failed lookups and exceptions both arrive here, so neither one stops the caller from
            // checking the user policy.
            return null;
        }
    }
}
