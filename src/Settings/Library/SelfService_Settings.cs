/*
 * Defines the enums used for desktop, display, fullscreen, window and toolbar state, plus a static
 * class of string keys for settings. The enums carry no logic. Each key string matches its
 * constant's name.
 */
using System;
using Microsoft.Win32;

#pragma warning disable 1591
namespace Obrotro.Settings.Library
{
    #region Enum Types
    /// <summary>
    /// The explicit values 0 and 1 tie each member to a fixed number, so reordering members keeps
    /// stored numbers unchanged.
    /// </summary>
    public enum DesktopMode
    {
        Windowed = 0,
        Fullscreen = 1,
    }

    /// <summary>
    /// Unknown is 0, the value of an unset field. MAX comes after the four real members and so
    /// equals 4, their count.
    /// </summary>
    public enum DisplayMode
    {
        Unknown,
        ScaleToFit,
        ActualSize,
        ChangingResolution,
        MAX
    }

    /// <summary>
    /// Each member is its own bit, so members combine with bitwise OR. For example, 0x1 | 0x4 = 0x5
    /// means intersected displays plus a custom layout. No member is 0, so an empty value has no
    /// name.
    /// </summary>
    [Flags]
    public enum FullscreenMode : uint
    {
        FullscreenOnIntersectedDisplays = 0x1,
        FullscreenOnAllDisplays = 0x2,
        CustomLayout = 0x4
    }

    /// <summary>
    /// Maximized is 0, so an unset field reads as Maximized.
    /// </summary>
    public enum InternalWindowStates
    {
        Maximized,
        Windowed,
        MinimizedFromMaximized,
        MinimizedFromWindowed,
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Top is 0 and the default. None is last, with value 5.
    /// </summary>
    public enum DockPosition
    {
        Top,
        Left,
        Bottom,
        Right,
        Fill,
        None
    }
    #endregion Enum Types

    /// <summary>
    /// No access modifier is given, so the class is internal. Changing a constant's name does not
    /// change its stored key string.
    /// </summary>
    static class SettingName
    {
        public const string GlobalConfigFilePath = "GlobalConfigFilePath";

        public const string DisableDisconnectWarning = "DisableDisconnectWarning";
        public const string DisableICOFocusFix = "DisableICOFocusFix";
        public const string ExtendConnectScreenMS = "ExtendConnectScreenMS";
        public const string PreventCgpWarnings = "PreventCgpWarnings";
        public const string PreventAlwaysOnTopWindowPopover = "PreventAlwaysOnTopWindowPopover";
        public const string ForceFullscreen = "ForceFullscreen";
        public const string UseAllMonitorsWhenMaximizing = "UseAllMonitorsWhenMaximizing";

        public const string ConfigFilePath = "ConfigFilePath";
        public const string DisplaySetting = "DisplaySetting";
        public const string WindowedBounds = "WindowedBounds";
        public const string SessionSize = "SessionSize";
        public const string InternalWindowState = "InternalWindowState";
        public const string FullscreenMode = "FullscreenMode";
        public const string InternalFullscreenMode = "InternalFullscreenMode";
        public const string DPI = "DPI";
        public const string DesktopMode = "DesktopMode";

        public const string MultiMonitor_FullscreenMode = "MultiMonitor_FullscreenMode";
        public const string MultiMonitor_CustomLayout = "MultiMonitor_CustomLayout";
        public const string MultiMonitor_NotificationAction = "MultiMonitor_NotificationAction";

        /// <summary>
        /// The fullscreen and windowed toolbar groups use the same five suffixes, each under its
        /// own prefix.
        /// </summary>
        public const string Toolbar_Fullscreen_Container = "Toolbar_Fullscreen_Container";
        public const string Toolbar_Fullscreen_DockPosition = "Toolbar_Fullscreen_DockPosition";
        public const string Toolbar_Fullscreen_Orientation = "Toolbar_Fullscreen_Orientation";
        public const string Toolbar_Fullscreen_Position = "Toolbar_Fullscreen_Position";
        public const string Toolbar_Fullscreen_Visibility = "Toolbar_Fullscreen_Visibility";

        public const string Toolbar_Windowed_Container = "Toolbar_Windowed_Container";
        public const string Toolbar_Windowed_DockPosition = "Toolbar_Windowed_DockPosition";
        public const string Toolbar_Windowed_Orientation = "Toolbar_Windowed_Orientation";
        public const string Toolbar_Windowed_Position = "Toolbar_Windowed_Position";
        public const string Toolbar_Windowed_Visibility = "Toolbar_Windowed_Visibility";
    }

}
#pragma warning restore 1591
