/*
 * Wraps a native display-monitor pointer in its own struct, with equality, hashing and text all
 * based on the raw pointer. Its default value is Null, the zero pointer. MonitorFromPoint returns
 * it under MONITOR_DEFAULTTONULL when no monitor holds the point, so DisplayHelper checks for it
 * before asking for monitor info or DPI.
 */
namespace Windows.Win32.Graphics.Gdi;

/// <summary>
/// Represents a handle (pointer) to a display monitor.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{Value}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal readonly unsafe struct HMONITOR : System.IEquatable<HMONITOR>
{
    internal readonly void* Value;

    internal HMONITOR(void* value)
    {
        this.Value = value;
    }

    internal HMONITOR(nint value)
        : this((void*)value)
    {
    }

    internal static HMONITOR Null => default;

    /// <summary>
    /// Gives the same answer as comparing with Null.
    /// </summary>
    internal bool IsNull => (nint)this.Value == 0;

    public static implicit operator void*(HMONITOR value) => value.Value;

    public static explicit operator HMONITOR(void* value) => new HMONITOR(value);

    public static bool operator ==(HMONITOR left, HMONITOR right) => left.Value == right.Value;

    public static bool operator !=(HMONITOR left, HMONITOR right) => !(left == right);

    public bool Equals(HMONITOR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HMONITOR target && this.Equals(target);

    /// <summary>
    /// The unchecked cast keeps only the low 32 bits of a 64-bit pointer, so hashing never throws
    /// on overflow.
    /// </summary>
    public override int GetHashCode() => unchecked((int)this.Value);

    public override string ToString() => $"0x{((nint)this.Value):x}";

    public static implicit operator nint(HMONITOR value) => (nint)value.Value;

    public static explicit operator HMONITOR(nint value) => new HMONITOR((void*)value);

    public static explicit operator HMONITOR(nuint value) => new HMONITOR((void*)value);
}
