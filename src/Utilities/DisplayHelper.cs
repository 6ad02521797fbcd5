/*
 * Asks Windows through user32 and shcore for the attached monitors and their screen rectangles.
 * GetDisplayLayout enumerates every monitor into an ordered list with the primary first, and
 * GetPrimaryDisplay and GetDisplaysForSessionRectangle filter that list. The bounds helpers map a
 * point or rectangle to a monitor handle and read its full rectangle through GetDisplayBounds.
 * Overloads that return a Rectangle pick the nearest monitor, and overloads that return bool
 * report false when nothing matches. Every rectangle is the whole monitor area, not the work area.
 */
namespace Obrotro.Utilities;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

// This class is a port of CtxUtils for C#.
// Please maintain parity in functionality with CtxUtils, if any alterations are made in either implementation.

static class DisplayHelper
{
    public static IReadOnlyList<DisplayInfo> GetDisplayLayout()
    {
        List<DisplayInfo> displayInfoList = new List<DisplayInfo>();
        // The local callback below fills this list, which is shared through closure capture.
        var monitors = new List<(Rectangle rect, bool isPrimary)>();

        // EnumDisplayMonitors calls this once per monitor, synchronously, before the call returns.
        bool EnumDisplayMonitorsCallback(IntPtr hMonitor, IntPtr hdcMonitor, ref PInvoke.RECT pRcMonitor, IntPtr dwData)
        {
            PInvoke.MONITORINFO monitorInfo;
            unsafe
            {
                monitorInfo = new PInvoke.MONITORINFO()
                {
                    cbSize = (uint)sizeof(PInvoke.MONITORINFO)
                };
            }
            // The primary monitor is inserted at index 0 and the others are appended in
            // enumeration order. When GetMonitorInfo fails, the monitor is treated as non-primary
            // and its rectangle comes from the callback argument.
            if (PInvoke.GetMonitorInfo(hMonitor, ref monitorInfo) && (monitorInfo.dwFlags & (uint)PInvoke.MONITOR_INFO_FLAGS.MONITORINFOF_PRIMARY) != 0)
                monitors.Insert(0, (new Rectangle(monitorInfo.rcMonitor.X, monitorInfo.rcMonitor.Y, monitorInfo.rcMonitor.Width, monitorInfo.rcMonitor.Height), true));
            else
                monitors.Add((new Rectangle(pRcMonitor.X, pRcMonitor.Y, pRcMonitor.Width, pRcMonitor.Height), false));
            // Returning true tells Windows to continue with the next monitor.
            return true;
        }

        // The result is discarded, so a failed enumeration yields an empty or partial list rather
        // than an error.
        _ = PInvoke.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, EnumDisplayMonitorsCallback, IntPtr.Zero);

        // the first monitor will be the default (primary) one
        for (int i = 0; i < monitors.Count; i++)
        {
            (Rectangle rect, bool isPrimary) = monitors[i];
            // Ids start at 1. For example, three monitors with the primary enumerated second give
            // [primary, first, third] with Ids 1, 2, 3. A lone monitor is marked primary even if
            // its flag was not read.
            displayInfoList.Add(new DisplayInfo()
            {
                Id = i + 1,
                Bounds = rect,
                IsPrimary = isPrimary || monitors.Count == 1,
            });
        }

        return displayInfoList.AsReadOnly();
    }

    public static int GetDisplayCount()
    {
        int count = 0;
        // The callback only counts monitors and never queries their info.
        bool EnumDisplayMonitorsCallback(IntPtr hMonitor, IntPtr hdcMonitor, ref PInvoke.RECT lprcMonitor, IntPtr dwData)
        {
            count++;
            return true;
        }

        PInvoke.MonitorEnumProc monitorEnumProcDelegate = EnumDisplayMonitorsCallback;

        _ = PInvoke.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, monitorEnumProcDelegate, IntPtr.Zero);

        return count;
    }

    public static DisplayInfo GetPrimaryDisplay()
    {
        // GetDisplayLayout never returns null, so the fallback here never takes effect.
        var monitors = GetDisplayLayout() ?? Array.Empty<DisplayInfo>();
        for (int i = 0; i < monitors.Count; i++)
            if (monitors[i].IsPrimary)
                return monitors[i];

        // Reached with no monitors, or with several monitors of which none was flagged primary.
        // Empty has Id 0 and empty bounds.
        return DisplayInfo.Empty;
    }

    public static Rectangle GetDisplayBoundsFromRectangle(Rectangle rectangle)
    {
        var rc = new PInvoke.RECT(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
        // NEAREST always yields a monitor, even for a rectangle off every screen, so the bounds
        // are empty only if GetMonitorInfo fails.
        var hMonitor = PInvoke.MonitorFromRect(ref rc, PInvoke.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);

        GetDisplayBounds(hMonitor, out Rectangle bounds);

        return bounds;
    }

    public static bool GetDisplayBoundsFromRectangle(Rectangle rectangle, out Rectangle bounds)
    {
        var rc = new PInvoke.RECT(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
        // NULL gives no handle when the rectangle touches no monitor, so the method returns false
        // with Rectangle.Empty.
        var hMonitor = PInvoke.MonitorFromRect(ref rc, PInvoke.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);

        return GetDisplayBounds(hMonitor, out bounds);
    }

    public static Rectangle GetDisplayBoundsFromPoint(int x, int y) => GetDisplayBoundsFromPoint(new Point(x, y));

    public static Rectangle GetDisplayBoundsFromPoint(Point point)
    {
        var hMonitor = PInvoke.MonitorFromPoint(point, PInvoke.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);

        GetDisplayBounds(hMonitor, out Rectangle bounds);

        return bounds;
    }

    public static bool GetDisplayBoundsFromPoint(int x, int y, out Rectangle bounds)
    {
        var hMonitor = PInvoke.MonitorFromPoint(new PInvoke.POINT(x, y), PInvoke.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);

        return GetDisplayBounds(hMonitor, out bounds);
    }

    /// <summary>
    /// Reads rcMonitor, the full monitor area including any taskbar, and never rcWork.
    /// </summary>
    private static unsafe bool GetDisplayBounds(IntPtr hMonitor, out Rectangle bounds)
    {
        bounds = Rectangle.Empty;

        if (hMonitor != IntPtr.Zero)
        {
            // GetMonitorInfo requires cbSize to be set to the struct size before the call.
            var monitorInfo = new PInvoke.MONITORINFO() { cbSize = (uint)sizeof(PInvoke.MONITORINFO) };
            if (PInvoke.GetMonitorInfo(hMonitor, ref monitorInfo))
            {
                bounds = new Rectangle(monitorInfo.rcMonitor.X, monitorInfo.rcMonitor.Y, monitorInfo.rcMonitor.Width, monitorInfo.rcMonitor.Height);

                return true;
            }
        }

        return false;
    }

    public static IReadOnlyList<DisplayInfo> GetDisplaysForSessionRectangle(Rectangle rect)
    {
        var layout = GetDisplayLayout();

        List<DisplayInfo> displays = new List<DisplayInfo>();
        foreach (var display in layout)
        {
            // Only displays lying wholly inside rect are kept. With rect (0,0,1920,1080), a
            // display at (0,0,1920,1080) is kept, and one at (1900,0,1920,1080) is dropped.
            if (rect.Contains(display.Bounds))
                displays.Add(display);
        }

        return displays;
    }

    public static float GetDpiScaleForMonitorWithPoint(int x, int y)
    {
        const float DefaultDpiScale = 1.0f;

        var hMonitor = PInvoke.MonitorFromPoint(new PInvoke.POINT(x, y), PInvoke.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);

        if (hMonitor == IntPtr.Zero)
            return DefaultDpiScale;

        // Only the horizontal DPI is used. For example, 144 effective DPI gives 144/96 = 1.5. A
        // point off every monitor, or a failed HRESULT, gives 1.0.
        var hr = PInvoke.GetDpiForMonitor(hMonitor, PInvoke.MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
        if (hr == (int)PInvoke.HRESULT.S_OK)
            return (float)dpiX / 96.0f;

        return DefaultDpiScale;
    }

    private static class PInvoke
    {
        private const string user32 = "user32.dll";
        private const string shcore = "shcore.dll";

        /// <summary>
        /// Each import loads its DLL only from System32.
        /// </summary>
        [DllImport(user32, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport(shcore, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern int GetDpiForMonitor([In] IntPtr hmonitor, [In] MONITOR_DPI_TYPE dpiType, [Out] out uint dpiX, [Out] out uint dpiY);

        // Technically this function takes a pointer to a RECT, but the contents of the returned callback are always an actually value
        // Platform invoke doesn't allow for passing a struct by reference when it otherwise is a primitive type, hence we won't mark it as [In]
        public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

        [DllImport(user32, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] ref MONITORINFO lpmi);

        [DllImport(user32, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern IntPtr MonitorFromPoint([In] POINT pt, [In] MONITOR_FROM_FLAGS dwFlags);

        [DllImport(user32, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern IntPtr MonitorFromRect([In] ref RECT lprc, [In] MONITOR_FROM_FLAGS dwFlags);

        /// <summary>
        /// These values match the Win32 MONITOR_DEFAULTTO* constants that the bounds helpers pass.
        /// </summary>
        public enum MONITOR_FROM_FLAGS : uint
        {
            MONITOR_DEFAULTTONEAREST = 0x0002,
            MONITOR_DEFAULTTONULL = 0x0000,
            MONITOR_DEFAULTTOPRIMARY = 0x0001,
        }

        public enum MONITOR_INFO_FLAGS : uint
        {
            MONITORINFOF_PRIMARY = 0x00000001,
        }

        public enum MONITOR_DPI_TYPE
        {
            MDT_EFFECTIVE_DPI = 0,
            MDT_ANGULAR_DPI = 1,
            MDT_RAW_DPI = 2,
            MDT_DEFAULT = MDT_EFFECTIVE_DPI
        }

        public enum HRESULT
        {
            S_OK = 0
        }

        /// <summary>
        /// Sequential layout keeps the field order that GetMonitorInfo writes into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public uint cbSize;

            public RECT rcMonitor;
            public RECT rcWork;

            public uint dwFlags;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public readonly int X => this.left;
            public readonly int Y => this.top;
            public readonly int Width => this.right - this.left;
            public readonly int Height => this.bottom - this.top;

            /// <summary>
            /// Converts from System.Drawing edge values (Left, Top, Right, Bottom) into this
            /// struct's fields.
            /// </summary>
            public static implicit operator RECT(Rectangle rect) => new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            /// <summary>
            /// This conversion lets GetDisplayBoundsFromPoint(Point) pass a Point straight to
            /// MonitorFromPoint.
            /// </summary>
            public static implicit operator POINT(Point pt) => new POINT(pt.X, pt.Y);
        }
    }
}
