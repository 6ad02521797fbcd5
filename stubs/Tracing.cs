// Stand-in for Obrotro.Diagnostics.Tracing, the product's tracing library, which can't be had here.
// It writes each message, formatted with its arguments, and its level to standard error.
using System;

namespace Obrotro.Diagnostics.Tracing
{
    public abstract class TraceModuleInstaller
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TraceModuleAttribute : Attribute
    {
        public TraceModuleAttribute(string name, string providerGuid, string moduleGuid)
        {
        }
    }

    /// <summary>
    /// The trace context: where in the source a trace call stands.
    /// </summary>
    public class TC
    {
        private readonly string where;

        public TC()
        {
        }

        public TC(int line, string method, string file)
        {
            where = $"{method} ({System.IO.Path.GetFileName(file.Replace('\\', '/'))}:{line})";
        }

        public override string ToString() => where;
    }

    public class TraceModule<T> where T : TraceModuleInstaller
    {
        public static void TraceError(string format, params object[] args) => Write("Error", null, format, args);

        public static void TraceError(TC tc, string format, params object[] args) => Write("Error", tc, format, args);

        public static void TraceWarning(string format, params object[] args) => Write("Warning", null, format, args);

        public static void TraceInformation(string format, params object[] args) => Write("Information", null, format, args);

        public static void AoTraceImportantInfo(string format, params object[] args) => Write("Info", null, format, args);

        public static void AoTraceImportantInfo(TC tc, string format, params object[] args) => Write("Info", tc, format, args);

        public static void AoTraceImportantWarning(TC tc, string format, params object[] args) => Write("Warning", tc, format, args);

        public static void AoTraceImportantError(string format, params object[] args) => Write("Error", null, format, args);

        public static void AoTraceImportantError(TC tc, string format, params object[] args) => Write("Error", tc, format, args);

        public static void AoTraceImportantStartEnd(TC tc, string format, params object[] args) => Write("StartEnd", tc, format, args);

        private static void Write(string level, TC tc, string format, object[] args)
        {
            // A message without arguments is written as it is, since it may hold braces.
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            string where = tc?.ToString();
            Console.Error.WriteLine(string.IsNullOrEmpty(where) ? $"[{level}] {message}" : $"[{level}] {where}: {message}");
        }
    }
}
