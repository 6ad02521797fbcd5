namespace Obrotro.Settings.Library
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using Obrotro.Diagnostics.Tracing;
    using Microsoft.Win32;
    using Obrotro.Utilities;

    /// <summary>
    /// This class is used to handle data persistence in both file and registry modes.
    /// </summary>
    internal abstract class DataStore
    {
        /// <summary>
        //  Private members.
        /// </summary>
        private readonly bool writing;
        private readonly string uniqueId;

        /// <summary>
        //  Abstract members. These methods must be implemented in derived classes for respective persistence mode.
        /// </summary>
        public abstract void Commit();

        public abstract object GetSetting(string settingName);

        public abstract void SetSetting(string settingName, object settingValue, RegistryValueKind regType);

        /// <summary>
        //  This is a factory method and serves as an entry point for this helper class.
        /// </summary>
        public static DataStore Create(string uniqueId, string configFilePath, bool writing)
        {
            // Only a null path selects registry mode. Any other path, even an empty one, selects
            // the file.
            return configFilePath != null ? new FileDataStore(uniqueId, configFilePath, writing) : new RegistryDataStore(uniqueId, writing);
        }

        protected DataStore(string uniqueId, bool writing)
        {
            // A null id is stored as an empty string, but a zero-length id passed in is rejected.
            if (uniqueId == null)
                uniqueId = "";
            else if (uniqueId.Length == 0)
                throw new ArgumentException("Desktop identifier must not be empty", "uniqueId");

            this.uniqueId = uniqueId;
            this.writing = writing;
        }
        protected string UniqueId
        {
            get { return this.uniqueId; }
        }

        protected bool Writing
        {
            get { return this.writing; }
        }

        /// <summary>
        /// Composite types are stored as separate int values. For a Rectangle named "Win" they are
        /// WinLocationX, WinLocationY, WinSizeWidth and WinSizeHeight. If any part is missing the
        /// result is null. A bool is an int where nonzero means true.
        /// </summary>
        public object GetSetting(string settingName, Type returnType)
        {
            if (returnType == typeof(Point))
            {
                // "as int?" yields null for a value stored as text, so a non-numeric part counts
                // as missing.
                int? x = GetSetting(settingName + "X") as int?;
                int? y = GetSetting(settingName + "Y") as int?;

                if (x == null || y == null)
                    return null;

                return new Point(x.Value, y.Value);
            }
            else if (returnType == typeof(Size))
            {
                int? width = GetSetting(settingName + "Width") as int?;
                int? height = GetSetting(settingName + "Height") as int?;

                if (width == null || height == null)
                    return null;

                return new Size(width.Value, height.Value);
            }
            else if (returnType == typeof(Rectangle))
            {
                Point? location = GetSetting(settingName + "Location", typeof(Point)) as Point?;
                Size? size = GetSetting(settingName + "Size", typeof(Size)) as Size?;

                if (location == null || size == null)
                    return null;

                return new Rectangle(location.Value, size.Value);
            }
            else if (returnType == typeof(bool))
            {
                int? value = GetSetting(settingName) as int?;

                if (value == null)
                    return null;

                return (value.Value != 0);
            }
            else
            {
                return GetSetting(settingName);
            }
        }

        public void SetSetting(string settingName, string settingValue)
        {
            SetSetting(settingName, settingValue, RegistryValueKind.String);
        }

        public void SetSetting(string settingName, int settingValue)
        {
            SetSetting(settingName, settingValue, RegistryValueKind.DWord);
        }

        public void SetSetting(string settingName, bool settingValue)
        {
            SetSetting(settingName, settingValue ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// The suffixes must match those read back in GetSetting(string, Type).
        /// </summary>
        public void SetSetting(string settingName, Point settingValue)
        {
            // This logic/implementation must not be different from that in CtxUtils->CCtxRegParams.cpp and used by RemoteDesktop plugin.
            SetSetting(settingName + "X", settingValue.X);
            SetSetting(settingName + "Y", settingValue.Y);
        }

        public void SetSetting(string settingName, Size settingValue)
        {
            // This logic/implementation must not be different from that in CtxUtils->CCtxRegParams.cpp and used by RemoteDesktop plugin.
            SetSetting(settingName + "Width", settingValue.Width);
            SetSetting(settingName + "Height", settingValue.Height);
        }

        public void SetSetting(string settingName, Rectangle settingValue)
        {
            // This logic/implementation must not be different from that in CtxUtils->CCtxRegParams.cpp and used by RemoteDesktop plugin.
            SetSetting(settingName + "Location", settingValue.Location);
            SetSetting(settingName + "Size", settingValue.Size);
        }
    }

    internal class FileDataStore : DataStore
    {
        /// <summary>
        //  Private members.
        /// </summary>
        private readonly string configFilePath;
        /// <summary>
        /// Kept verbatim and written back after this desktop's section.
        /// </summary>
        private readonly List<string> configDataNotForThisDesktop = new List<string>(); //  These are data other desktops.
        /// <summary>
        /// Lines before the first section header, kept verbatim and written back before this
        /// desktop's section.
        /// </summary>
        private readonly List<string> configDataBeforeFirstSection = new List<string>();
        private readonly Dictionary<string, string> configData = new Dictionary<string, string>();

        public FileDataStore(string uniqueId, string configFilePath, bool writing)
            : base(uniqueId, writing)
        {
            this.configFilePath = configFilePath;
            try
            {
                // A missing file gives an empty store. Other I/O errors propagate to the caller.
                parseConfigFile(File.ReadAllLines(configFilePath, Encoding.UTF8), UniqueId);
            }
            catch (FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// A "[id]" header toggles which section is current. Only key=value lines whose value is
        /// empty or made of word characters, hyphens, braces, commas and bars (as in a custom
        /// layout) are kept, and other lines in this desktop's section are dropped. Repeated keys
        /// or repeated sections for this id merge, with the last value winning.
        /// </summary>
        private void parseConfigFile(IEnumerable<string> allConfigData, string uniqueId)
        {
            bool thisDesktop = false;
            var linesNotForThisDesktop = configDataBeforeFirstSection;

            foreach (var line in allConfigData)
            {
                var matchDesktop = Regex.Match(line, @"^\[(?<desktop>.*)\]\s*$");
                if (matchDesktop.Success)
                {
                    thisDesktop = uniqueId == matchDesktop.Groups["desktop"].Value;
                    linesNotForThisDesktop = configDataNotForThisDesktop;
                }
                else if (thisDesktop)
                {
                    var matchData = Regex.Match(line, @"^\s*(?<key>\w+)\s*=\s*(?<val>[\w{},|-]*)\s*$");
                    if (matchData.Success)
                    {
                        var key = matchData.Groups["key"].Value;
                        var val = matchData.Groups["val"].Value;
                        configData[key] = val;
                    }
                }

                // This desktop's header and lines are not kept here, because Commit writes the
                // section afresh.
                if (!thisDesktop)
                    linesNotForThisDesktop.Add(line);
            }
        }

        /// <summary>
        /// Does nothing unless the store was opened for writing. The whole file is rewritten with
        /// the lines before the first section header first, then this desktop's section, then a
        /// blank line, then the other desktops' lines. Values
        /// loaded from the file but not set again are written back unchanged.
        /// </summary>
        public override void Commit()
        {
            if (Writing)
            {
                var w = new StreamWriter(configFilePath);
                foreach (var dataBeforeFirstSection in configDataBeforeFirstSection)
                {
                    w.WriteLine(dataBeforeFirstSection);
                }
                w.WriteLine("[" + UniqueId + "]");
                foreach (var kvp in configData)
                {
                    w.WriteLine(kvp.Key + "=" + kvp.Value);
                }
                w.WriteLine();
                foreach (var dataNotForThisDesktop in configDataNotForThisDesktop)
                {
                    w.WriteLine(dataNotForThisDesktop);
                }
                w.Close();
            }
        }

        /// <summary>
        /// A store opened for writing cannot be read.
        /// </summary>
        public override object GetSetting(string settingName)
        {
            if (Writing)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError(new TC(),
                    "DataStore, GetSetting[A], Error - Cannot read, is write only");

                throw new InvalidOperationException("cannot read, is write only");
            }
            if (configData.TryGetValue(settingName, out var strValue))
            {
                try
                {
                    // Values that parse as int are returned as int, e.g. "-5" gives -5 and "007"
                    // gives 7. Anything else is returned as the raw string.
                    return int.Parse(strValue);
                }
                catch (Exception)
                {
                    return strValue;
                }
            }
            return null;
        }

        public override void SetSetting(string settingName, object settingValue, RegistryValueKind regType)
        {
            if (!Writing)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError(new TC(),
                    "DataStore, SetSetting[A], Error - Cannot write, is read only");

                throw new InvalidOperationException("cannot write, is read only");
            }

            // regType is not used in file mode. A value containing spaces or symbols other than
            // those of a custom layout is written, but it is dropped by the parser on the next load.
            configData[settingName] = settingValue.ToString();
        }
    }
}
