using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// Values a test sets in the registry, each written through a key that is closed at once (Mono's
    /// registry shares one handle per key path), and removed again on Dispose.
    /// </summary>
    sealed class RegistryScope : IDisposable
    {
        public const string Viewer = @"Software\Obrotro\XenDesktop\DesktopViewer";
        private readonly List<Action> cleanups = new List<Action>();

        public void Set(RegistryKey hive, string path, string name, object value)
        {
            using (var key = hive.CreateSubKey(path))
                key.SetValue(name, value);
            RemoveValueLater(hive, path, name);
        }

        public void RemoveValueLater(RegistryKey hive, string path, string name) =>
            cleanups.Add(() => { using (var key = hive.OpenSubKey(path, true)) key?.DeleteValue(name, false); });

        public void RemoveKeyLater(RegistryKey hive, string path) => cleanups.Add(() => hive.DeleteSubKeyTree(path, false));

        public void Dispose() => cleanups.ForEach(cleanup => cleanup());
    }
}
