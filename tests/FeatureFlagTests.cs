/*
 * Tests for FeatureFlags and FeatureFlag: a production flag takes machine policy first, then user
 * policy, then the feature-flag service's answer, and a development flag reads the user's feature
 * key or falls back to its default. Each instance uses a random policy key name in both hives,
 * handed to the registry scope that Dispose disposes.
 */
using System;
using Microsoft.Win32;
using Obrotro.Settings.Library;
using Xunit;

namespace Tests
{
    public class FeatureFlagTests : IDisposable
    {
        /// <summary>
        /// The trailing backslash lets a key name be appended directly.
        /// </summary>
        const string Policies = @"SOFTWARE\Policies\Obrotro\ICA Client\";
        readonly string policyKey = "TestFeature-" + Guid.NewGuid().ToString("N");
        readonly RegistryScope registry = new RegistryScope();

        public FeatureFlagTests()
        {
            registry.RemoveKeyLater(Registry.LocalMachine, Policies + policyKey);
            registry.RemoveKeyLater(Registry.CurrentUser, Policies + policyKey);
        }

        public void Dispose() => registry.Dispose();

        [Fact]
        public void TheFlagsComeFromPolicyElseFromTheFeatureFlagService()
        {
            // In-session reconnect is switched on by user policy and the connection strength
            // indicator through the service's environment variable, so the first two flags come
            // from different sources.
            registry.Set(Registry.CurrentUser, Policies + "DesktopViewer", "InSessionReconnectEnabled", "True");
            Environment.SetEnvironmentVariable("FEATURE_FLAG_CONNECTION_STRENGTH_INDICATOR", "true");
            try
            {
                // FeatureFlags resolves its flags once, when it is first used: only after the setup above.
                Func<bool[]> read = () => new[]
                {
                    FeatureFlags.ConnectionStrengthIndicator.IsEnabled,
                    FeatureFlags.InSessionReconnectEnabled.IsEnabled,
                    FeatureFlags.ConnectionStrengthIndicatorNotification.IsEnabled,
                };
                Assert.Equal(new[] { true, true, true }, read());
            }
            finally
            {
                Environment.SetEnvironmentVariable("FEATURE_FLAG_CONNECTION_STRENGTH_INDICATOR", null);
            }
        }

        [Fact]
        public void MachinePolicyWinsOverUserPolicyWhichWinsOverTheService()
        {
            // Machine 0 beats the user's 1, the user's "False" beats the service's true, the
            // machine's "enabled" is no bool and is passed over, and an unset value leaves the
            // service's answer.
            registry.Set(Registry.LocalMachine, Policies + policyKey, "Machine", 0);
            registry.Set(Registry.CurrentUser, Policies + policyKey, "Machine", 1);
            registry.Set(Registry.CurrentUser, Policies + policyKey, "User", "False");
            registry.Set(Registry.LocalMachine, Policies + policyKey, "Garbled", "enabled");

            Assert.False(new FeatureFlag.Production(policyKey, "Machine", () => true).IsEnabled);
            Assert.False(new FeatureFlag.Production(policyKey, "User", () => true).IsEnabled);
            Assert.True(new FeatureFlag.Production(policyKey, "Garbled", () => true).IsEnabled);
            Assert.True(new FeatureFlag.Production(policyKey, "Unset", () => true).IsEnabled);
        }

        [Fact]
        public void ADevelopmentFlagIsReadFromTheUsersFeatureKeyElseItsDefault()
        {
            string name = "TestFlag-" + Guid.NewGuid().ToString("N");
            // No value under the user's feature key yet, so the default true holds; the 0 written
            // there below turns the flag off.
            Assert.True(new FeatureFlag.DevelopmentOnly(true, name).IsEnabled);

            registry.Set(Registry.CurrentUser, @"SOFTWARE\Obrotro\Receiver\Feature", name, 0);
            Assert.False(new FeatureFlag.DevelopmentOnly(true, name).IsEnabled);
        }
    }
}
