using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Contains helpers that can be used to access registry data in a safe manner
    /// </summary>
    internal static class RegistryHelper
    {
        const string s_c_filename = @"C:\jenkins\workspace\d6ca93bd46ead60544190bd055ee7872\ObrotroReceiver\src\Settings\Obrotro.Settings.Library\Legacy\RegistryHelper.cs";

        /// <summary>
        /// Attempts to read a boolean value from the given registry key.
        /// </summary>
        /// <param name="key">The registry key from which to read the value.</param>
        /// <param name="name">The name of the registry value to read.</param>
        /// <returns>The boolean value if successfully read; otherwise, null.</returns>
        public static bool? ReadBool(RegistryKey? key, string name)
        {
            // Returns null without reading when the key is null or the name is empty.
            if (key == null || name == "")
            {
                return null;
            }

            object? value = key.GetValue(name, null);
            if (value == null)
            {
                return null;
            }

            TraceModule<MyTraceModuleInstaller>.AoTraceImportantInfo(new TC(21, nameof(ReadBool), s_c_filename), "Found setting '{0}' under registry key '{1}'", new object[] { name, key.Name });

            // Two types the registry value could be
            // 1) string: taken from the installer, we control that ("True" "False"), and use TryParse on it.
            // 2) If set using regedit, may be a DWORD type; 0 and 1 mean false and true
            if (value.GetType() == typeof(string) && bool.TryParse(value as string, out var boolResult))
            {
                // bool.TryParse ignores case and surrounding whitespace, so "true" and " FALSE "
                // are accepted.
                return boolResult;
            }
            else if (typeof(int).IsAssignableFrom(value.GetType()))
            {
                // A DWORD comes back as int. Values other than 0 or 1, and QWORDs (long), fall
                // through to the warning.
                var intValue = (int)value;
                if (intValue == 0 || intValue == 1)
                {
                    return intValue == 1;
                }
            }

            TraceModule<MyTraceModuleInstaller>.AoTraceImportantWarning(new TC(37, nameof(ReadBool), s_c_filename), "Failed to parse setting '{0}' under registry key '{1}' [value: {2}]", new object[] { name, key.Name, value });

            // An unparseable value gives the same null as an absent one. Only the trace tells the
            // two apart.
            return null;
        }
    }
}
