using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
    public class FeatureFlags
    {
        /// <summary>
        /// Created during static initialisation, before the flags below, which pass its methods as
        /// retrievers.
        /// </summary>
        public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper featureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();

        /// <summary>
        /// Controls whether the VDA should send Connection Strength Indicator updates over - or somehow "next to"
        /// - the the Ica (The CCM thing it basically always has allocated for us).
        /// </summary>
        public static FeatureFlag.Production ConnectionStrengthIndicator = new FeatureFlag.Production(
            "Toolbar",
            "Connection",
            featureFlagHelper.isConnectionStrengthIndicatorEnabled);

        /// <summary>
        /// Controls whether the Connection Strength Indicator should require the user to acknowledge it (which informs
        /// the VDA about whether the User has seen it).
        /// Because this feature is network related, this is might be useful not only on the developer machine but in the
        /// production environment as well.
        ///
        /// This feature flag has no influence on whether Receiver talks to LLA over the network.
        /// </summary>
        public static FeatureFlag.DevelopmentOnly ConnectionStrengthIndicatorNotification = new FeatureFlag.DevelopmentOnly(
            defaultValue: true,
            registryValueName: "ConnectionStrengthIndicator_EnableNotifications");

        /// <summary>
        /// Controls whether DesktopViewer remains on the VDA desktop when trying to reconnect in-session.
        /// It also enables retargeting to the Victim SWC if the remote ADC Client is deployed.
        /// </summary>
        public static FeatureFlag.Production InSessionReconnectEnabled = new FeatureFlag.Production(
            "DesktopViewer",
            "InSessionReconnectEnabled",
            featureFlagHelper.isInSessionReconnectEnabled);

    }
}
