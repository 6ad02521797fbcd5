using System;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Carries the name and new value of a changed setting.
    /// </summary>
    public class SettingsChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Name is the registry value name that changed, not the property name; for DisplayMode it
        /// is "DisplaySetting".
        /// </summary>
        public required string Name;

        public required T Value;
    }
}
