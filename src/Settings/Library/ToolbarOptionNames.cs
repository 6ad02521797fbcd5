using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Defines a set of constant strings for standard toolbar option names.
    /// <para> - Valid values from downlabelled ini file </para>
    /// <para> - Valid values (same values as above) for group policy setting "Configure toolbar option" for HDX VDA </para>
    /// </summary>
    public static class ToolbarOptionNames
    {
        /// <summary>
        /// USB device management option.
        /// </summary>
        public const string Usb = nameof(Usb);

        /// <summary>
        /// VDA connection info toolbar item.
        /// </summary>
        public const string Connection = nameof(Connection);

        /// <summary>
        /// Remote desktop lock option.
        /// </summary>
        public const string Lock = nameof(Lock);

        /// <summary>
        /// Remote desktop disconnect option.
        /// </summary>
        public const string Disconnect = nameof(Disconnect);

        /// <summary>
        /// Remote desktop fullscreen display option.
        /// </summary>
        public const string Fullscreen = nameof(Fullscreen);

        /// <summary>
        /// Multi-monitor selector option.
        /// </summary>
        public const string MultiMonitor = nameof(MultiMonitor);

        /// <summary>
        /// Remote desktop preferences option.
        /// </summary>
        public const string Preferences = nameof(Preferences);

        /// <summary>
        /// Built by reflection from the public fields, so any public const added to this class
        /// becomes a valid option. This private set is itself excluded. Matching ignores case, so
        /// names differing only by case count as one.
        /// </summary>
        static readonly HashSet<string> OptionSet = new HashSet<string>(typeof(ToolbarOptionNames).GetFields().Select(p => p.GetValue(null)?.ToString() ?? string.Empty), StringComparer.OrdinalIgnoreCase);

        internal static IEnumerable<string> GetAll()
        {
            // HashSet order is not defined, so callers must not rely on the order of the options.
            foreach (string option in OptionSet)
            {
                yield return option;
            }
        }
    }
}
