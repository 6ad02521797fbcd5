using System.Drawing;
using System.Runtime.InteropServices;

using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.HiDpi;
using System.Collections.Generic;

namespace Obrotro.Utility;

/// <summary>
/// Id is a one-based position in enumeration order, not a stable monitor identifier.
/// </summary>
public readonly record struct DisplayInfo(int Id, Rectangle Bounds)
{
    /// <summary>
    /// Default value: Id 0 and an empty rectangle, which no enumerated display can have since ids
    /// start at 1.
    /// </summary>
    public static readonly DisplayInfo Empty;
}


public static class DisplayHelper
{
    /// <summary>
    /// Retrieves display layout.
    /// </summary>
    /// <returns>List of DisplaysInfo.</returns>
    public static unsafe IReadOnlyList<DisplayInfo> GetDisplayLayout()
    {
        List<DisplayInfo> displays = [];

        // Ids follow the order the system reports monitors, e.g. the third monitor reported gets
        // Id 3.
        MONITORENUMPROC callback = (HMONITOR _, HDC _, RECT* lprcMonitor, LPARAM _) =>
        {
            displays.Add(new DisplayInfo()
            {
                Id = displays.Count + 1,
                Bounds = new Rectangle(lprcMonitor->left, lprcMonitor->top, lprcMonitor->Width, lprcMonitor->Height)
            });
            return true;
        };

        // The delegate is a local that stays referenced until the call returns, so it cannot be
        // collected while native code calls it.
        PInvoke.EnumDisplayMonitors(HDC.Null, null, callback, LPARAM.Null);

        return displays.AsReadOnly();
    }

    /// <summary>
    /// Retrieves the number of connected displays.
    /// </summary>
    /// <returns>int The number of connected displays.</returns>
    public static unsafe int GetDisplayCount()
    {
        int count = 0;

        // Returning true keeps enumeration going; false would stop the count early.
        MONITORENUMPROC callback = (HMONITOR _, HDC _, RECT* _, LPARAM _) =>
        {
            count++;
            return true;
        };

        // The result is discarded, so a failed enumeration returns whatever count was reached,
        // possibly zero.
        bool _ = PInvoke.EnumDisplayMonitors(HDC.Null, null, callback, LPARAM.Null);

        return count;
    }

    /// <summary>
    /// Gets position and size of monitor containing the point.
    /// NOTE: null rectangle is returned if the point not in any monitor.
    /// </summary>
    /// <param name="x">Absolute X of the point.</param>
    /// <param name="y">Absolute Y of the point.</param>
    /// <param name="rect">Rectangle of the monitor containing the point.</param>
    /// <returns>Whether the provide point is inside any monitor.</returns>
    public static unsafe bool GetDisplayRectFromPoint(int x, int y, out Rectangle rect)
    {
        rect = Rectangle.Empty;

        // With the null default, a point in the gap between monitors gives no handle instead of
        // the nearest monitor.
        HMONITOR monitor = PInvoke.MonitorFromPoint(new Point(x, y), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);

        if (monitor == HMONITOR.Null)
        {
            return false;
        }

        MONITORINFO monitorInfo = new()
        {
            cbSize = (uint)sizeof(MONITORINFO)
        };

        if (PInvoke.GetMonitorInfo(monitor, &monitorInfo))
        {
            // Bounds are the full monitor area, including any taskbar.
            rect = new Rectangle(monitorInfo.rcMonitor.X, monitorInfo.rcMonitor.Y,
                                   monitorInfo.rcMonitor.Width, monitorInfo.rcMonitor.Height);
            return true;
        }

        // Reached when the monitor exists but its info cannot be read; rect stays empty.
        return false;
    }

    /// <summary>
    /// Retrieves the physical monitors connected to the displays that the session occupies.
    /// </summary>
    /// <param name="rect">The session rectangle</param>
    /// <returns>List of DisplaysInfo.</returns>
    public static IReadOnlyList<DisplayInfo> GetDisplaysForSessionRectangle(Rectangle rect)
    {
        List<DisplayInfo> displaysInUse = [];

        foreach (var display in GetDisplayLayout())
        {
            // Only monitors lying wholly inside the session rectangle count; one that is merely
            // overlapped is left out.
            if (rect.Contains(display.Bounds))
            {
                displaysInUse.Add(display);
            }
        }

        return displaysInUse;
    }


    /// <summary>
    /// Get the DPI scale factor for the monitor that contains/intersects with the given session.
    /// Note: If there is no monitor that contains/intersects with the session, the default value of 1.0 (100% scale) is returned.
    /// </summary>
    /// <param name="x">x coordinate</param>
    /// <param name="y">y coordinate</param>
    /// <returns>Corresponding DPI scale factor.</returns>
    public static float GetDpiScaleForMonitorWithPoint(int x, int y)
    {
        // Stays 1 (100%) when no monitor lies at the point.
        float dpiScale = 1;

        HMONITOR monitor = PInvoke.MonitorFromPoint(new Point(x, y), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);

        if (monitor == HMONITOR.Null)
        {
            return dpiScale;
        }

        PInvoke.GetDpiForMonitor(monitor, MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
        // 96 DPI is 100% scale, so 144 DPI gives 1.5; the result of the call is not checked.
        dpiScale = dpiX / 96f; // DPI X and Y*Scale factor are both the same see https://msdn.microsoft.com/en-us/library/windows/desktop/dn280510(v=vs.85).aspx
        return dpiScale;
    }
}
