namespace Windows.Win32;

using System;
using System.Runtime.InteropServices;
using Windows.Win32.Security;

/// <summary>
/// The Win32 entry points that the library calls, in the form that the CsWin32 generator gives them.
/// </summary>
internal static partial class PInvoke
{
    /// <summary>
    /// Retrieves a specified type of information about an access token into the given buffer.
    /// </summary>
    internal static unsafe bool GetTokenInformation(SafeHandle TokenHandle, TOKEN_INFORMATION_CLASS TokenInformationClass, Span<byte> TokenInformation, out uint ReturnLength)
    {
        fixed (byte* tokenInformation = TokenInformation)
        {
            return GetTokenInformation(TokenHandle, TokenInformationClass, tokenInformation, (uint)TokenInformation.Length, out ReturnLength);
        }
    }

    [DllImport("ADVAPI32.dll", ExactSpelling = true, SetLastError = true)]
    private static extern unsafe bool GetTokenInformation(SafeHandle TokenHandle, TOKEN_INFORMATION_CLASS TokenInformationClass, void* TokenInformation, uint TokenInformationLength, out uint ReturnLength);
}
