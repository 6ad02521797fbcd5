/*
 * Selects which ICA profile string CCMGetIcaProfileString reads; values start at zero.
 */
namespace Obrotro.Settings.Library
{
    internal enum CCMIcaProfileStringOption : uint
    {
        ApplicationServersSection_ServerName,
        ServerSection_ConnectionBar,
        ServerSection_InitialProgram,
        UniqueId,
    }
}
