using Obrotro.Diagnostics;
using Microsoft.Win32;
using System;

namespace Obrotro.Settings.Library
{
    public class FeatureFlag
    {
        public class Production
        {
            /// <summary>
            /// Gets a value indicating whether the feature should be enabled.
            /// </summary>
            public bool IsEnabled { get; }

            /// <summary>
            /// Creates a new instance of FeatureFlag.Production.
            ///
            /// Policy registry keys can be used to control a feature before StoreFront is rolled out.
            ///
            /// Create a registry DWORD value EnableFeature = {1/0}.
            /// - HKLM\SOFTWARE\Policies\Obrotro\ICA Client\{policyRegistryKey}\{policyRegistryValueName}.
            /// - HKCU\SOFTWARE\Policies\Obrotro\ICA Client\{policyRegistryKey}\{policyRegistryValueName}.
            ///
            /// We have to read the keys using specific names, so that the shared key registry watchers don't react to them.
            /// They will report that the policy keys "don't exist" to StoreFront, while we still use the policy as a safe fallback
            /// during rollout.
            ///
            /// In HKLM take precedence over HKCU.
            ///
            /// If none of the policial keys are set, we will use the value of the featureFlagRetriever function.
            /// </summary>
            /// <param name="policyRegistryKey">The registry key under 'Obrotro/ICA Client/' where the DWORD value should be set.</param>
            /// <param name="policyRegistryValue">The DWORD value key.</param>
            /// <param name="featureFlagRetriever">A function that returns the feature flag value.</param>
            public Production(string policyRegistryKey, string policyRegistryValue, Func<bool> featureFlagRetriever)
            {
                // The flag is resolved once here; later policy changes are not seen by this
                // instance.
                IsEnabled = IsFeatureFlagEnabled(policyRegistryKey, policyRegistryValue, featureFlagRetriever);
                
                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.AoTraceImportantInfo("Feature flag {0}/{1} is set to {2}", policyRegistryKey, policyRegistryValue, IsEnabled);
            }

            private static bool IsFeatureFlagEnabled(string policyRegistryKey, string policyRegistryValue, Func<bool> featureFlagRetriever)
            {
                try
                {
                    // Precedence is machine policy, then user policy, then the retriever; the user
                    // key is read only when the machine value is absent.
                    bool? localMachinePolicyValue = ReadAdminGPOFromRegistry(policyRegistryKey, policyRegistryValue);
                    bool? userMachinePolicyValue = localMachinePolicyValue ?? ReadUserGPOFromRegistry(policyRegistryKey, policyRegistryValue);
                    return userMachinePolicyValue ?? featureFlagRetriever();
                }
                catch (Exception e)
                {
                    Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.AoTraceImportantError("Failed to fetch feature flag: {0}", e.Message);
                    // Any failure while reading policy falls back to the retriever, which is then
                    // called outside the try and may itself throw.
                    return featureFlagRetriever();
                }
            }

            private static bool? ReadAdminGPOFromRegistry(string policyRegistryKey, string policyRegistryValue)
            {
                using RegistryKey? policy = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Policies\\Obrotro\\ICA Client\\" + policyRegistryKey);

                // Null from the helper means the policy does not decide and the next source is
                // used.
                return RegistryHelper.ReadBool(policy, policyRegistryValue);
            }

            private static bool? ReadUserGPOFromRegistry(string policyRegistryKey, string policyRegistryValue)
            {
                using RegistryKey? policy = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Policies\\Obrotro\\ICA Client\\" + policyRegistryKey);

                return RegistryHelper.ReadBool(policy, policyRegistryValue);
            }
        }

        /// <summary>
        /// Used for components that are not part of the desktop or hdx, but require feature flagging in a dev only manner.
        /// </summary>
        public class DevelopmentOnly
        {
            /// <summary>
            /// Gets a value indicating whether the feature should be enabled.
            /// </summary>
            public bool IsEnabled { get; }

            /// <summary>
            /// Creates a new instance of FeatureFlag.DevelopmentOnly.
            /// </summary>
            /// <param name="defaultValue">The default value of the feature flag.</param>
            /// <param name="registryValueName">The name of the registry value to check. This should be a DWORD (for false and true, respectively).</param>
            public DevelopmentOnly(bool defaultValue, string registryValueName)
            {
                try
                {
                    using RegistryKey? policy = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Obrotro\\Receiver\\Feature", writable: false);
                    // Absent key or value gives defaultValue; only this user key is consulted,
                    // never machine policy.
                    IsEnabled = RegistryHelper.ReadBool(policy, registryValueName) ?? defaultValue;
                }
                catch (Exception)
                {
                    Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.AoTraceImportantError("Failed to fetch feature flag: {0}, using defaultValue, {1}", registryValueName, defaultValue);
                    IsEnabled = defaultValue;
                }
            }
        }
    }
}
