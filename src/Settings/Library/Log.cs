/*
 * Declares a tracing module bound to an installer type whose attribute supplies the module's name
 * and two identifiers.
 */
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.Settings.Library
{
    internal sealed class Log : TraceModule<MyTraceModuleInstaller> { }

    [TraceModule("IcaClient_Settings_Library",
        "845E916D-4CCA-445B-B3D7-3CB98F7945F8",
        "D32B8047-FE18-431F-A93C-626375AFDF51")]
    internal sealed class MyTraceModuleInstaller : TraceModuleInstaller { }
}
