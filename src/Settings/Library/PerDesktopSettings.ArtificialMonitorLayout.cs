/*
 * Describes an artificial monitor layout as rectangles in a unit space plus DPI values, and stores
 * it as a set of MonitorTable string values under the viewer's HKCU registry key. The
 * PerDesktopSettings property reloads the layout from the registry on every read until a value is
 * assigned. That assignment sets a changed flag; Commit in PerDesktopSettings then calls
 * SaveMonitorLayoutToRegistry and clears the flag. Saving multiplies coordinates by 100 and
 * loading divides by 100, so positions keep two decimal places.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
	/// <summary>
	/// LayoutRect uses the same unit space as OneMonitor's (0,0,1,1), and saving stores it in
	/// hundredths.
	/// </summary>
	public struct ArtificialMonitor
	{
		public RectangleF LayoutRect;
		public float DPI;

		public ArtificialMonitor(RectangleF layoutRect, float dpi)
		{
			LayoutRect = layoutRect;
			DPI = dpi;
		}
	}

	public struct ArtificialMonitorLayout
	{
		private int primaryMonitor;
		/// <summary>
		/// When false, saving only removes the stored table. Layouts loaded from the registry have
		/// it set to true; OneMonitor has it false.
		/// </summary>
		private bool setLayout;

		public ArtificialMonitor[] ArtificialMonitors;

		public static ArtificialMonitorLayout OneMonitor
		{
			get
			{
				// Also the fallback whenever loading fails or no table is stored; its DPI is 100
				// and its primary index is 0.
				return new ArtificialMonitorLayout(new ArtificialMonitor[] { new ArtificialMonitor(new RectangleF(0, 0, 1, 1), 100) }, 0, false);
			}
		}

		public ArtificialMonitorLayout(ArtificialMonitor[] artificialMonitors, int primaryMonitor, bool setLayout)
		{
			ArtificialMonitors = artificialMonitors;
			this.primaryMonitor = primaryMonitor;
			this.setLayout = setLayout;
		}

		public readonly int PrimaryMonitor
		{
			get
			{
				return primaryMonitor;
			}
		}

		public readonly int ArtificialMonitorCount
		{
			get
			{
				return ArtificialMonitors.Length;
			}
		}

		public readonly bool SetLayout
		{
			get
			{
				return setLayout;
			}
		}
	}

	public partial class PerDesktopSettings
	{
		private bool artificialMonitorLayout_Changed = false;
		private ArtificialMonitorLayout _artificialMonitorLayout;
		public ArtificialMonitorLayout ArtificialMonitorLayout
		{
			// Each read reloads from the registry unless an assigned value waits for Commit.
			get
			{
				if (!artificialMonitorLayout_Changed)
					LoadMonitorLayoutFromRegistry();
				return _artificialMonitorLayout;
			}
			set
			{
				_artificialMonitorLayout = value;
				artificialMonitorLayout_Changed = true;
			}
		}

		/// <summary>
		/// Removes every value whose name contains MonitorTable before writing, so entries for
		/// monitors beyond the new count do not survive from an earlier save. Nothing happens if
		/// the key does not exist.
		/// </summary>
		private void SaveMonitorLayoutToRegistry()
		{
			using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Obrotro\\XenDesktop\\DesktopViewer", true))
			{
				if (key != null)
				{
					foreach (var valueName in key.GetValueNames())
					{
						if (valueName.Contains("MonitorTable"))
						{
							key.DeleteValue(valueName);
						}
					}

					if (_artificialMonitorLayout.SetLayout)
					{
						int artificialMonitorCount = _artificialMonitorLayout.ArtificialMonitorCount;
						int primaryMonitor = _artificialMonitorLayout.PrimaryMonitor;
						// The header format is {count,primary,text}. The loader's pattern skips
						// the third field with .*, so only the first two fields matter on read.
						key.SetValue("MonitorTable", $"{{{artificialMonitorCount},{primaryMonitor},junkdatatotrickbuginreceiver}}", RegistryValueKind.String);

						for (int i = 0; i < artificialMonitorCount; i++)
						{
							var monitor = _artificialMonitorLayout.ArtificialMonitors[i];

							var monitorRect = monitor.LayoutRect;

							// Example: a LayoutRect of (0.5, 0, 0.5, 1) gives left 50, top 0,
							// right 100 and bottom 100; with DPI 96 the value is
							// {50,0,100,100}:{50,0,100,100}:{96}. The cast drops any fractional
							// part of the DPI.
							int layoutLeft = (int)Math.Round(monitorRect.Left * 100);
							int layoutTop = (int)Math.Round(monitorRect.Top * 100);
							int layoutRight = (int)Math.Round(monitorRect.Right * 100);
							int layoutBottom = (int)Math.Round(monitorRect.Bottom * 100);
							int dpi = (int)monitor.DPI;
							// The same rectangle is written twice; the loader reads only the first
							// group of four and the DPI group.
							key.SetValue($"MonitorTable_Monitor[{i}]", $"{{{layoutLeft},{layoutTop},{layoutRight},{layoutBottom}}}:{{{layoutLeft},{layoutTop},{layoutRight},{layoutBottom}}}:{{{dpi}}}", RegistryValueKind.String);
						}
					}
				}
			}
		}

		private void LoadMonitorLayoutFromRegistry()
		{
			try
			{
				using var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Obrotro\\XenDesktop\\DesktopViewer");

				string monitorTable = (string)key.GetValue("MonitorTable");
				if (monitorTable == null)
				{
					TraceModule<MyTraceModuleInstaller>.TraceInformation("Monitor layout table not found in the registry.  Using default value.");
					_artificialMonitorLayout = ArtificialMonitorLayout.OneMonitor;
				}
				else
				{
					// Count must be a single digit from 1 to 8 and primary from 0 to 7. A header
					// that does not match leaves the groups empty, so int.Parse throws and the
					// catch falls back to OneMonitor.
					var tableRe = new Regex(Regex.Escape("{") + "([1-8]),([0-7]),.*" + Regex.Escape("}"));
					var tableMatch = tableRe.Match(monitorTable);
					int artificialMonitorCount = int.Parse(tableMatch.Groups[1].Value);
					int primaryMonitor = int.Parse(tableMatch.Groups[2].Value);
					bool setLayout = true;

					List<ArtificialMonitor> monitors = new List<ArtificialMonitor>();

					// A missing or non-matching monitor entry, or a missing key, also throws
					// inside the try and replaces the whole layout with OneMonitor. The pattern
					// accepts only non-negative digits.
					for (int i = 0; i < artificialMonitorCount; i++)
					{
						var monitorString = (string)key.GetValue($"MonitorTable_Monitor[{i}]");
						var re = new Regex(Regex.Escape("{") + "(\\d+),(\\d+),(\\d+),(\\d+)" + Regex.Escape("}") + ":" +
									   Regex.Escape("{") + "(\\d+),(\\d+),(\\d+),(\\d+)" + Regex.Escape("}") + ":" +
									   Regex.Escape("{") + "(\\d+)" + Regex.Escape("}"));
						var match = re.Match(monitorString);

						int monitorLeft = int.Parse(match.Groups[1].Value);
						int monitorTop = int.Parse(match.Groups[2].Value);
						int monitorRight = int.Parse(match.Groups[3].Value);
						int monitorBottom = int.Parse(match.Groups[4].Value);
						int dpi = int.Parse(match.Groups[9].Value);

						// Reverses the save: from {50,0,100,100} the rectangle gets left 0.5, top
						// 0, width (100-50)/100 = 0.5 and height 1.
						float virtualLeft = monitorLeft / 100.0f;
						float virtualTop = monitorTop / 100.0f;
						float virtualWidth = (monitorRight - monitorLeft) / 100.0f;
						float virtualHeight = (monitorBottom - monitorTop) / 100.0f;

						RectangleF layoutRect = new RectangleF(virtualLeft, virtualTop, virtualWidth, virtualHeight);
						ArtificialMonitor monitor = new ArtificialMonitor(layoutRect, dpi);
						monitors.Add(monitor);
					}

					_artificialMonitorLayout = new ArtificialMonitorLayout(monitors.ToArray(), primaryMonitor, setLayout);
				}
			}
			catch (Exception e)
			{
				// Only the message is traced; the exception does not reach the caller of the
				// getter or the constructor.
				TraceModule<MyTraceModuleInstaller>.TraceError("Error loading monitor layout settings from registry. {0}", e.Message);
				TraceModule<MyTraceModuleInstaller>.TraceInformation("Using default monitor layout value.");

				_artificialMonitorLayout = ArtificialMonitorLayout.OneMonitor;
			}
		}
	}
}
