namespace Windows.Win32.Security;

/// <summary>
/// The kind of information that GetTokenInformation retrieves about an access token.
/// </summary>
internal enum TOKEN_INFORMATION_CLASS
{
    TokenElevationType = 18,
}
