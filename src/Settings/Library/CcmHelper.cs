namespace Obrotro.Settings.Library
{
    using System;
    using System.Runtime.InteropServices;
    using Obrotro.Diagnostics.Tracing;

    /// <summary>
    /// Wrapper class for the CCMSDK
    /// </summary>
    internal static class CcmHelper
    {
        /// <summary>
        /// Returns the Connection Name for the given ccmSessionId.
        /// </summary>
        /// <param name="ccmSessionId">ccmSessionId.</param>
        /// <returns>Connection Name.</returns>
        public static string GetConnectionName(uint ccmSessionId)
        {
            // Stays null when the SDK call fails, so callers must handle a null connection name.
            var ccmResult = GetIcaProfileString(ccmSessionId, CCMIcaProfileStringOption.ApplicationServersSection_ServerName, out string connectionName);

            if (ccmResult != CCMResult.CCM_OK)
            {
                Log.TraceError("Failed to get ConnectionName: [CcmSessionId: {0}, Error: {1}]", ccmSessionId, ccmResult);
            }

            return connectionName;
        }

        /// <summary>
        /// Reads one ICA profile string of the session; the value stays null when the SDK call fails.
        /// </summary>
        public static CCMResult GetIcaProfileString(uint ccmSessionId, CCMIcaProfileStringOption option, out string value)
        {
            value = null;
            var pointerValue = IntPtr.Zero;

            try
            {
                // The out pointer is set by the native call; it is freed in the finally block even
                // if marshalling throws.
                var ccmResult = NativeMethods.CCMGetIcaProfileString(ccmSessionId, option, out pointerValue);

                if (ccmResult == CCMResult.CCM_OK)
                {
                    value = Marshal.PtrToStringAnsi(pointerValue);
                }

                return ccmResult;
            }
            finally
            {
                // Zero means the SDK handed back no buffer, so there is nothing to release.
                if (pointerValue != IntPtr.Zero)
                {
                    // The string is read as ANSI and the buffer is released with the COM task
                    // allocator, so the SDK must allocate it that way.
                    Marshal.FreeCoTaskMem(pointerValue);
                }
            }
        }
    }
}
