/*
 * Declares the P/Invoke entry points into CCMSDK.dll for reading a session's ICA profile strings
 * and for starting and stopping the SDK.
 */
namespace Obrotro.Settings.Library
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The profile-string import hands back a native pointer, which CcmHelper.GetIcaProfileString
    /// reads as an ANSI string and then releases with FreeCoTaskMem.
    /// </summary>
    internal static class NativeMethods
    {
        // CCMGetIcaProfileString(ULONG CcmSessionId, const LPCSTR lpSection, const LPCSTR lpKey, CHAR** ppString, _CCM_REQUEST_BLOCK* pRequestBlock);
        [DllImport(CCMSDK, EntryPoint = "CCMGetIcaProfileString")]
        public static extern CCMResult CCMGetIcaProfileString(
            uint ccmSessionId,
            CCMIcaProfileStringOption option,
            out nint ppString);

        #region

        /// <summary>
        /// The connection name may be null.
        /// </summary>
        [DllImport(CCMSDK, EntryPoint = "CCMInitialize")]
        public static extern CCMResult CCMInitialize(
            string? pConnectionName);

        /// <summary>
        /// Counterpart to CCMInitialize; it takes no arguments and reports status as a CCMResult.
        /// </summary>
        [DllImport(CCMSDK, EntryPoint = "CCMUninitialize")]
        public static extern CCMResult CCMUninitialize();

        /////////////////////////////////////////////////////////////////////////////////
        //// PRIVATE CONSTANTS
        /////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// CCMSDK.dll.
        /// </summary>
        private const string CCMSDK = "CCMSDK.dll";

        #endregion
    }
}
