// Stand-in for the Desktop Lock component's configuration helper, which can't be had here.
// Desktop Lock counts as enabled when the environment variable DESKTOP_LOCK_ENABLED is "true"
// (any case); it is off by default.
using System;

namespace DesktopLockConfigHelper
{
    public class DesktopLockConfigHelper
    {
        public bool IsDesktopLockEnabled(out string info)
        {
            string value = Environment.GetEnvironmentVariable("DESKTOP_LOCK_ENABLED");
            bool enabled = bool.TryParse(value, out bool parsed) && parsed;
            info = $"DESKTOP_LOCK_ENABLED='{value}', Desktop Lock {(enabled ? "enabled" : "disabled")}";
            return enabled;
        }
    }
}
