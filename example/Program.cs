using System;
using System.Drawing;
using Obrotro.Settings.Library;

// A host's part: opens a session's settings, changes two of them, reads the global toolbar options and
// checks a multi-monitor layout against the connected displays.
// Usage: Example.exe UNIQUE_ID [LAYOUT], LAYOUT as "{X,Y,WIDTH,HEIGHT}|{...}".
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: Example.exe UNIQUE_ID [LAYOUT]");
    return 2;
}

var desktop = new DesktopSettings(1, args[0]);
desktop.DesktopMode = DesktopMode.Fullscreen;
desktop.Toolbar_Fullscreen_DockPosition = DockPosition.Bottom;
var reread = new DesktopSettings(1, args[0]);
Console.WriteLine($"Desktop {reread.UniqueId}: DesktopMode={reread.DesktopMode} Toolbar_Fullscreen_DockPosition={reread.Toolbar_Fullscreen_DockPosition}");

var global = new GlobalSettings();
foreach (string option in new[] { ToolbarOptionNames.Usb, ToolbarOptionNames.Connection, ToolbarOptionNames.Lock, ToolbarOptionNames.Disconnect,
                                  ToolbarOptionNames.Fullscreen, ToolbarOptionNames.MultiMonitor, ToolbarOptionNames.Preferences })
{
    Console.WriteLine($"Toolbar option {option}: {(global.Toolbar.IsOptionEnabled(option) ? "shown" : "hidden")}");
}

var layout = MultiMonitorCustomLayout.Parse(args.Length > 1 ? args[1] : "{0,0,1920,1080}|{1920,0,1920,1080}");
bool valid = layout.TryGetIntersectBounds(out Rectangle bounds);
Console.WriteLine($"Layout {layout}: IsValid={layout.IsValid()} bounds={(valid ? bounds.ToString() : "none")}");
return 0;
