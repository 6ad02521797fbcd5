using System;
using System.Drawing;
using System.IO;
using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
	public partial class PerDesktopSettings
	{
		/// <summary>
		/// This is a separate lock from the one in GlobalSettings. It only serializes
		/// PerDesktopSettings writes.
		/// </summary>
		private static object globalConfigFileLock = new object();

		private readonly string uniqueId;
		private readonly string configFilePath;

		private Nullable<FullscreenMode> _multiMonitorFullscreenMode;
		private Nullable<FullscreenMode> _internalFullscreenMode;
		private MultiMonitorCustomLayout _multiMonitorCustomLayout;
		private bool _multiMonitorCustomLayoutChanged = false;

		private object dummyLock = new object();

		/// <summary>
		/// Everything is read once here, and changes stay in memory until Commit.
		/// </summary>
		public PerDesktopSettings(string uniqueId)
		{
			this.uniqueId = uniqueId;

			// Check for an alternate location to look for per desktop settings.  This is used in multi-mode
			// (server mode) to get per desktop settings for the connecting receiver.
			configFilePath = (string)RegistryDataStore.registryValueFallback(new RegistryKey[]  
								 { Registry.CurrentUser, Registry.LocalMachine },
								 @"Software\Obrotro\XenDesktop\DesktopViewer\", "ConfigFilePath");

			// For security reasons, ignore empty ConfigFilePath entries that could allow tampering with the client behavior and setting
			// undesirable customer configurations.
			if (configFilePath != null && configFilePath.Length == 0) {
				configFilePath = null;
			}

			var store = DataStore.Create(uniqueId, configFilePath, false);

			LoadMonitorLayoutFromRegistry();

			WindowedBounds = (Rectangle?)store.GetSetting("WindowedBounds", typeof(Rectangle));
			SessionSize = (Size?)store.GetSetting("SessionSize", typeof(Size));
			
			InternalWindowState = (InternalWindowStates?)EnumValueFromText((string) store.GetSetting("InternalWindowState"), typeof(InternalWindowStates));

			// fte-specific
			ForceFullScreenStartup = (bool?)store.GetSetting("ForceFullscreen", typeof(bool));
			
			// Falls back to the FullscreenMode entry when MultiMonitor_FullscreenMode is missing
			// or can't be parsed. Commit writes only the newer name.
			_multiMonitorFullscreenMode = ((FullscreenMode?) EnumValueFromText((string) store.GetSetting("MultiMonitor_FullscreenMode"), typeof(FullscreenMode))) ??
			                              ((FullscreenMode?) EnumValueFromText((string) store.GetSetting("FullscreenMode"), typeof(FullscreenMode)));
			_internalFullscreenMode = (FullscreenMode?)EnumValueFromText((string)store.GetSetting("InternalFullscreenMode"), typeof(FullscreenMode));
			

			// Read before LoadMultiMonitorCustomLayout: its store's Commit closes the same registry key,
			// and under Mono that also closes the handle that this store holds.
			DPI = (int?)store.GetSetting("DPI", typeof(int));

			LoadMultiMonitorCustomLayout();

			store.Commit();
		}

		/// <summary>
		/// Parsing ignores case. Null text (a missing setting) or an unknown name returns null,
		/// because ArgumentNullException is an ArgumentException.
		/// </summary>
		private object EnumValueFromText(string enumTextValue, Type enumType)
		{
			try
			{
				return Enum.Parse(enumType, enumTextValue, true);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Save in memory changes to the data stores
		/// </summary>
		public void Commit()
		{
			// Lock to prevent multiple threads from writing to the same file.
			lock (configFilePath != null ? globalConfigFileLock : dummyLock)
			{
				DataStore store = DataStore.Create(uniqueId, configFilePath, true);
				// Only non-null values are written, so clearing a property leaves its stored entry
				// as it was.
				if (WindowedBounds != null)
				{
					store.SetSetting("WindowedBounds", WindowedBounds.Value);
				}
				if (SessionSize != null)
				{
					store.SetSetting("SessionSize", SessionSize.Value);
				}
				if (InternalWindowState != null)
				{
					store.SetSetting("InternalWindowState", InternalWindowState.Value.ToString());
				}
				if (_internalFullscreenMode.HasValue)
				{
					store.SetSetting("InternalFullscreenMode", _internalFullscreenMode.Value.ToString());
				}

				if (_multiMonitorFullscreenMode.HasValue)
				{
					store.SetSetting("MultiMonitor_FullscreenMode", _multiMonitorFullscreenMode.Value.ToString());
				}

				if (DPI != null)
				{
					store.SetSetting("DPI", DPI.Value);
				}

				if (_multiMonitorCustomLayoutChanged)
				{
					SaveMultiMonitorCustomLayout(store);
					_multiMonitorCustomLayoutChanged = false;
				}

				store.Commit();
			}

			// The artificial layout goes to the registry, outside the file lock.
			if (artificialMonitorLayout_Changed)
			{
				SaveMonitorLayoutToRegistry();
				artificialMonitorLayout_Changed = false;
			}
		}

		// This is multi-monitor window mode (formerly called Custom Windows mode)
		public FullscreenMode MultiMonitorFullscreenMode
		{
			get
			{
				// Unset reads as FullscreenOnIntersectedDisplays, but nothing is stored unless a
				// value is assigned.
				return _multiMonitorFullscreenMode ?? FullscreenMode.FullscreenOnIntersectedDisplays;
			}
			set
			{
				_multiMonitorFullscreenMode = value;
			}
		}

		//This is from remembering state between connections (from ResolveFullscreenMode())
		public FullscreenMode InternalFullscreenMode
		{
			get { return _internalFullscreenMode ?? FullscreenMode.FullscreenOnIntersectedDisplays; }
			set { _internalFullscreenMode = value; }
		}

		public Rectangle? WindowedBounds { get; set; }
		public Size? SessionSize { get; set; }

		public InternalWindowStates? InternalWindowState { get; set; }

		// fte-specific
		public bool? ForceFullScreenStartup { get; private set; }

		public int? DPI { get; set; }

		/// <summary>
		/// Custom Windows layout.
		/// </summary>
		/// <remarks>
		/// Writing:
		/// <list type="number">
		/// <item><description>perform modifications on the returned MultiMonitorCustomLayout instance</description></item>
		/// <item><description>reassign this property</description></item>
		/// <item><description>call PerDesktopSettings.Commit() method</description></item>
		/// </list>
		/// </remarks>
		public MultiMonitorCustomLayout MultiMonitorCustomLayout
		{
			get
			{
				// Each read reloads from the store unless an assigned layout waits for Commit, so
				// edits to the returned instance are lost unless the property is reassigned before Commit.
				if (!_multiMonitorCustomLayoutChanged)
					LoadMultiMonitorCustomLayout();
				return _multiMonitorCustomLayout;
			}
			set
			{
				_multiMonitorCustomLayout = value;
				_multiMonitorCustomLayoutChanged = true;
			}
		}
		private void SaveMultiMonitorCustomLayout(DataStore store)
		{
			// _multiMonitorCustomLayoutChanged == true
			var layoutText = _multiMonitorCustomLayout != MultiMonitorCustomLayout.Empty ?
								 _multiMonitorCustomLayout.ToString() :
								 string.Empty;
			// whether or not the layout is empty, store the settings text
			//  to enforce loading per-desktop/per-client settings.
			store.SetSetting("MultiMonitor_CustomLayout", layoutText);
		}
		private void LoadMultiMonitorCustomLayout(DataStore store = null)
		{
			// the global cache will be reloaded if null is passed from parameter
			store = store ?? DataStore.Create(uniqueId, configFilePath, false);

			try {
				string layoutText = (string)store.GetSetting("MultiMonitor_CustomLayout");
				// The empty string written by SaveMultiMonitorCustomLayout reads back as Empty.
				_multiMonitorCustomLayout = string.IsNullOrEmpty(layoutText) ?
					MultiMonitorCustomLayout.Empty :
					MultiMonitorCustomLayout.Parse(layoutText);
			}
			catch (Exception e)
			{
				// A parse failure is logged and gives Empty instead of throwing.
				TraceModule<MyTraceModuleInstaller>.TraceError("Error loading multi-monitor custom layout. {0}", e.Message);
				_multiMonitorCustomLayout = MultiMonitorCustomLayout.Empty;
			}
			finally {
				if (store != null)
					store.Commit();
			}
		}
	}
}
