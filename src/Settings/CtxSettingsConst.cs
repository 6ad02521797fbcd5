/*
 * Holds the shared names, status and option codes, feature-flag keys, registry paths and library
 * file names that the settings code refers to; it runs no logic. The strings from MAX_LENGTH down
 * are public static fields rather than constants, so they are read at run time and can be
 * assigned, and the analyzer attribute on the class silences the rule about such fields. Later
 * members are const, so their values are copied into assemblies that compile against them.
 */
using System;
using System.Linq;
using System.Security;
using Microsoft.Win32;
using Windows.Win32;
using Windows.Win32.Security;

namespace Settings
{
    /// <summary>
    /// Constants used in by CtxGacsCLI library.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA2211:NonConstantFieldsShouldNotBeVisible")]
    public class CtxSettingsConst
    {
        public static int MAX_LENGTH = 10924;
        /// <summary>
        /// Each string here equals its own field name, so keep the two in step when renaming
        /// either.
        /// </summary>
        public static string CtxGetPermission = "CtxGetPermission";
        public static string CtxGetBoolean = "CtxGetBoolean";
        public static string CtxGetNumeric = "CtxGetNumeric";
        public static string CtxGetString = "CtxGetString";
        public static string CtxGetBlock = "CtxGetBlock";
        public static string CtxSetBoolean = "CtxSetBoolean";
        public static string CtxSetNumeric = "CtxSetNumeric";
        public static string CtxSetString = "CtxSetString";
        public static string CtxSetBlock = "CtxSetBlock";
        public static string CtxSetFeatureFlag = "CtxSetFeatureFlag";
        public static string CtxGetFeatureFlag = "CtxGetFeatureFlag";
        public static string CtxAddBlockToList = "CtxAddBlockToList";
        public static string CtxGetBlockFromList = "CtxGetBlockFromList";
        public static string CtxRemoveBlockFromList = "CtxRemoveBlockFromList";
        public static string CtxValidateBlockInList = "CtxValidateBlockInList";
        public static string CtxSetPathMapping = "CtxSetPathMapping";
        public static string CtxGetPathMapping = "CtxGetPathMapping";
        public static string CtxResetPathMapping = "CtxResetPathMapping";
        public static string CtxRemoveBoolean = "CtxRemoveBoolean";
        public static string CtxRemoveNumeric = "CtxRemoveNumeric";
        public static string CtxRemoveString = "CtxRemoveString";
        public static string CtxSetStoragePath = "CtxSetStoragePath";
        public static string CtxGetStoragePath = "CtxGetStoragePath";
        public static string CtxGetSubPathCount = "CtxGetSubPathCount";
        public static string CtxGetSubPath = "CtxGetSubPath";
        public static string CtxGetValueCount = "CtxGetValueCount";
        public static string CtxGetValue = "CtxGetValue";
        public static string CtxSetSignature = "CtxSetSignature";
        public static string CtxGetSignature = "CtxGetSignature";
        public static string CtxResetSignature = "CtxResetSignature";
        public static string CtxSetPublicKey = "CtxSetPublicKey";
        public static string CtxGetPublicKey = "CtxGetPublicKey";
        public static string CtxResetPublicKey = "CtxResetPublicKey";
        public static string CtxResetStorage = "CtxResetStorage";
        public static string CtxRemoveBlocks = "CtxRemoveBlocks";
        public static string CtxVerifyCertChain = "CtxVerifyCertChain";
        public static string CtxVerifyCertChainV2 = "CtxVerifyCertChainV2";
        public static string CtxInitSettingsOrder = "CtxInitSettingsOrder";
        public static string CtxGetFeatureFlagWithoutLD = "CtxGetFeatureFlagWithoutLD";

        /// <summary>
        /// Follows the same rule as the block above: the value matches the field name.
        /// </summary>
        public static string IsCEIPLogCollectionAllowed = "IsCEIPLogCollectionAllowed";

        /// <summary>
        /// Status Types.
        /// </summary>
        public enum StatusTypes
        {
            /// <summary>
            /// Only the first member has an explicit value, so the rest count up from it: FAILURE
            /// is 1, NOT_SUPPORTED 2, up to DATA_INTEGRITY_VIOLATED 10. Inserting a member anywhere
            /// but the end shifts every code after it.
            /// </summary>
            SETTINGS_STATUS_SUCCESS = 0,
            SETTINGS_STATUS_FAILURE,
            SETTINGS_STATUS_NOT_SUPPORTED,
            SETTINGS_STATUS_UNSUPPORTED_BLOCK_FORMAT,
            SETTINGS_STATUS_INVALID_BLOCK_FORMAT,
            SETTINGS_STATUS_INVALID_ARGUMENT,
            SETTINGS_STATUS_READONLY,
            SETTINGS_STATUS_NOT_FOUND,
            SETTINGS_STATUS_NOT_A_LIST,
            SETTINGS_STATUS_FEATURE_DISABLED,
            SETTINGS_STATUS_DATA_INTEGRITY_VIOLATED,
        }

        /// <summary>
        /// Storage Types.
        /// </summary>
        public enum StorageType : uint
        {
            /// <summary>
            /// Numbered from zero with no explicit values: None 0, Application 1, GPO 2, Cloud 3,
            /// User 4, Internal 5.
            /// </summary>
            None,
            Application,
            GPO,
            Cloud,
            User,
            Internal
        }

        /// <summary>
        /// Block Fromat Type.
        /// </summary>
        public enum BlockFormatType : uint
        {
            /// <summary>
            /// The sole member is 1, so the enum's default value of 0 has no name.
            /// </summary>
            SETTINGSBLOCKFORMATJSON = 1,
        }

        /// <summary>
        /// Category Types.
        /// </summary>
        public enum Category : uint
        {
            /// <summary>
            /// Counts from None 0 through PolicyRoot 8.
            /// </summary>
            None,
            Policy,
            Company,
            Automation,
            CompanyRoot,
            CompanyReceiver,
            StoreUrl,
            Workspace,
            PolicyRoot
        }

        /// <summary>
        /// Settings Order.
        /// </summary>
        public enum SettingsOrder : uint
        {
            /// <summary>
            /// All is 1 and OnlyCloud is 2, the same numbers as SETTINGS_FROM_ALL and
            /// SETTINGS_FROM_CLOUD_ONLY below, so a cast between the two enums keeps the meaning;
            /// None (0) has no match there.
            /// </summary>
            None,
            All,
            OnlyCloud
        }

        /// <summary>
        /// Specifies the source from which to retrieve settings.
        /// </summary>
        public enum SettingsFromStorage : uint
        {
            SETTINGS_FROM_ALL = 1,           // Include settings from all available storage locations   
            SETTINGS_FROM_CLOUD_ONLY = 2,    // Retrieve settings exclusively from cloud storage
        }

        public const string SETTINGS_FEATURE_FLAGS_PATH = "GlobalAppConfig";
        public const string SETTINGS_FEATURE_FLAG_NAME = "multiStorageConfigurationEnabled";
        public const string CNFGMGR_FEATURE_FLAG_NAME = "configManagerEnabled";

        public const string CONFIG_MANAGER_FEARURE_FLAG_IN_LAUNCH_DARKLY = "rfwin21475cwaconfigmanagerenable";
        public const string CONFIG_MANAGER_ADS_FEARURE_FLAG_IN_LAUNCH_DARKLY = "rfwin21665configmanageradsenabled";

        public enum Analytics
        {
            /// <summary>
            /// Numbered from zero, CEIP 0 through ThirdPartyData 3.
            /// </summary>
            CEIP,
            GoogleAnalytics,
            Sentry,
            ThirdPartyData
        }

        // CWA Registry Locations
        public const string CWARegistryLocationX64 = @"Software\Wow6432Node\Obrotro\Install\ICA Client";
        /// <summary>
        /// CWARegistryLocationX64 is X64BitRegistryLocation followed by this same tail, where
        /// Wow6432Node is the key that holds 32-bit registry entries on 64-bit Windows, so a change
        /// to the tail must be made in both.
        /// </summary>
        public const string CWARegistryLocationX86 = @"Software\Obrotro\Install\ICA Client";

        /// <summary>
        /// Both prefixes end with a backslash, so a relative path can be appended directly without
        /// adding a separator.
        /// </summary>
        public const string X64BitRegistryLocation = @"Software\Wow6432Node\";
        public const string X86BitRegistryLocation = @"Software\";


        /// <summary>
        /// Unlike the install paths above, these relative paths carry no Software\ root, so they
        /// have to be joined to a prefix or opened under a key that already points there.
        /// </summary>
        public const string CWADazzleRegistryLocation = @"Obrotro\Dazzle";
        // CWA Compliance Registry Location
        public const string CWAPolicyComplaince = @"Policies\Obrotro\ICA Client\Compliance\Disable3rdPartyData";

        // CWA CEIP Registry Location
        public const string CEIPPolicyRegistry = @"Policies\Obrotro\ICA Client\CEIP";
        public const string CEIPRegistryLocation = @"Obrotro\ICA Client\CEIP";
        /// <summary>
        /// These are value names rather than key paths, since none contains a backslash.
        /// </summary>
        public const string EnableCEIP = "Enable_CEIP";
        public const string DisableSend = "DisableSend";
        public const string DisableCrashReporting = "DisableCrashReporting";
        public const string CWALaunchLocation = "InstallFolder";

        // Lib Names
        public const string SettingsLibName = "SettingsInterface.dll";
        /// <summary>
        /// These are bare file names; the Ctx...Path constants below end in the same names under a
        /// Modules key, and the Receiver\ forms put a folder in front of them.
        /// </summary>
        public const string UtilityCppName = "UtilityCpp.dll";
        public const string SslSdkLibName = "cck.dll";

        /// <summary>
        /// Each path ends with one of the three file names above, so renaming a library means
        /// changing the name and both path forms together.
        /// </summary>
        public const string CtxSettingsInterfacePath = @"Software\Obrotro\Receiver\Modules\SettingsInterface.dll";
        public const string CtxUtilityCppPath = @"Software\Obrotro\Receiver\Modules\UtilityCpp.dll";
        public const string CtxSslSdkPath = @"Software\Obrotro\Receiver\Modules\cck.dll";
        public const string SettingsLibNameInReceiver = @"Receiver\SettingsInterface.dll";
        public const string SslSdkLibNameInReceiver = @"Receiver\cck.dll";
        /// <summary>
        /// Uses the same Receiver\ form as the two lines above, even though its field name does not
        /// follow their naming pattern.
        /// </summary>
        public const string CppUtility = @"Receiver\UtilityCpp.dll";
    }
}
