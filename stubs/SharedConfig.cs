// Stand-in for the shared-configuration service's client (LibGacsClientService.Net and CtxGacs.CLI),
// which can't be had here. It answers from a local settings file named by the environment variable
// SHARED_CONFIG_FILE, with a section for each key and a line for each setting:
//   [Toolbar]
//   Usb=false
// No file, no entry or a value that is no bool gives IsSuccess false with an Error text.
using System;
using System.IO;

namespace CtxGacs.CLI
{
    public class GacsGetSettingResultCLI<T> where T : struct
    {
        public bool IsSuccess => Error == null;

        public T? SettingValue { get; set; }

        public string Error { get; set; }
    }
}

namespace LibGacsClientService.Net
{
    using CtxGacs.CLI;

    public class GacsClientService
    {
        private static GacsClientService sharedService;

        public static void Init(object logger, string configuration)
        {
            sharedService = new GacsClientService();
        }

        public static GacsClientService SharedService() => sharedService ?? throw new InvalidOperationException("GacsClientService.Init has not been called");

        public GacsGetSettingResultCLI<bool> GetBoolSetting(string key, string settingName)
        {
            string path = Environment.GetEnvironmentVariable("SHARED_CONFIG_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return new GacsGetSettingResultCLI<bool> { Error = $"No shared configuration file: '{path}'" };
            }

            string section = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2);
                    continue;
                }

                int equals = text.IndexOf('=');
                if (equals > 0 && string.Equals(section, key, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(text.Substring(0, equals).Trim(), settingName, StringComparison.OrdinalIgnoreCase))
                {
                    string value = text.Substring(equals + 1).Trim();
                    return bool.TryParse(value, out bool result)
                        ? new GacsGetSettingResultCLI<bool> { SettingValue = result }
                        : new GacsGetSettingResultCLI<bool> { Error = $"{key}/{settingName} is not a bool: '{value}'" };
                }
            }

            return new GacsGetSettingResultCLI<bool> { Error = $"{key}/{settingName} not found in {path}" };
        }
    }
}
