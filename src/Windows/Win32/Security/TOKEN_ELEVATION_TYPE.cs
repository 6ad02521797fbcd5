namespace Windows.Win32.Security;

/// <summary>
/// The elevation type of an access token.
/// </summary>
internal enum TOKEN_ELEVATION_TYPE
{
    TokenElevationTypeDefault = 1,
    TokenElevationTypeFull = 2,
    TokenElevationTypeLimited = 3,
}
