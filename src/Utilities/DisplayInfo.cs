namespace Obrotro.Utilities;

using System.Drawing;

// This class is a port of CtxUtils for C#.
// Please maintain parity in functionality with CtxUtils, if any alterations are made in either implementation.

readonly record struct DisplayInfo(int Id, Rectangle Bounds, bool IsPrimary)
{
    /// <summary>
    /// Default value with Id 0, empty bounds and not primary, returned when no display is flagged
    /// primary.
    /// </summary>
    public static readonly DisplayInfo Empty = new DisplayInfo();

    public DisplayInfo(int Id, Rectangle Bounds) : this(Id, Bounds, false)
    {
    }
}
