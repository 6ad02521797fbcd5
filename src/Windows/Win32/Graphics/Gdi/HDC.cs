/*
 * Wraps a native device-context pointer in its own struct so it can't be mixed up with other
 * handle types. Equality, hashing and text all use the raw pointer value. Null is the default zero
 * pointer, which DisplayHelper passes to EnumDisplayMonitors. Conversions out to void* and nint
 * are implicit, and conversions into HDC are explicit.
 */
namespace Windows.Win32.Graphics.Gdi;

/// <summary>
/// Represents a handle (pointer) to a graphics device context (HDC).
/// </summary>
[System.Diagnostics.DebuggerDisplay("{Value}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal readonly unsafe struct HDC : System.IEquatable<HDC>
{
    internal readonly void* Value;

    internal HDC(void* value)
    {
        this.Value = value;
    }

    internal HDC(nint value)
        : this((void*)value)
    {
    }

    internal static HDC Null => default;

    internal bool IsNull => (nint)this.Value == 0;

    public static implicit operator void*(HDC value) => value.Value;

    public static explicit operator HDC(void* value) => new HDC(value);

    public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;

    public static bool operator !=(HDC left, HDC right) => !(left == right);

    public bool Equals(HDC other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HDC target && this.Equals(target);

    /// <summary>
    /// The unchecked cast keeps only the low 32 bits of the pointer, so on 64-bit processes the
    /// cast never throws and distinct handles may share a hash.
    /// </summary>
    public override int GetHashCode() => unchecked((int)this.Value);

    /// <summary>
    /// Prints lowercase hex, e.g. pointer 0x1A2B becomes "0x1a2b".
    /// </summary>
    public override string ToString() => $"0x{((nint)this.Value):x}";

    public static implicit operator nint(HDC value) => (nint)value.Value;

    public static explicit operator HDC(nint value) => new HDC((void*)value);

    public static explicit operator HDC(nuint value) => new HDC((void*)value);
}
