// Stand-in for the remote feature-flag service's client (FeatureFlagDotNetHelper), which can't be had
// here. Each flag is read from an environment variable, "true" (any case) for on; unset means false:
//   FEATURE_FLAG_CONNECTION_STRENGTH_INDICATOR, FEATURE_FLAG_IN_SESSION_RECONNECT
using System;

namespace FeatureFlagDotNetHelper
{
    public class FeatureFlagDotNetHelper
    {
        public static FeatureFlagDotNetHelper GetFeatureFlagHelper() => new FeatureFlagDotNetHelper();

        public bool isConnectionStrengthIndicatorEnabled() => IsEnabled("FEATURE_FLAG_CONNECTION_STRENGTH_INDICATOR");

        public bool isInSessionReconnectEnabled() => IsEnabled("FEATURE_FLAG_IN_SESSION_RECONNECT");

        private static bool IsEnabled(string variable) => bool.TryParse(Environment.GetEnvironmentVariable(variable), out bool enabled) && enabled;
    }
}
