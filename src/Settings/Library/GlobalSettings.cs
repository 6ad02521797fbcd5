/*
 * Loads a fixed set of global viewer options once, in the constructor, from a DataStore whose file
 * path may be redirected by a GlobalConfigFilePath registry value. It keeps them in nullable
 * fields, where null means the option was absent. Each writable property setter stores its value
 * and then calls UpdateDataStore, which reopens the store and writes every option that holds a
 * value, not only the changed one. Desktop lock state, the fullscreen and monitor flags and the
 * two customer setting groups are read-only after construction. IsAdmin is a separate static check
 * of the current Windows token.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;
using Windows.Win32;
using Windows.Win32.Security;

using DesktopLockConfigHelper;

namespace Obrotro.Settings.Library
{

	public class GlobalSettings
	{
		/// <summary>
		/// Shared by all instances, so writes to the same redirected file are serialized across the
		/// whole process; see UpdateDataStore.
		/// </summary>
		private static readonly object globalConfigFileLock = new object();
		private readonly string globalConfigFilePath;

		/// <summary>
		/// A null field means the setting was absent from the store; the getters then supply a
		/// default, and UpdateDataStore skips that key.
		/// </summary>
		private bool? _DisableDisconnectWarning;
		private bool? _DisableICOFocusFix;
		private int? _ExtendConnectScreenMS;
		private bool? _PreventCgpWarnings;
		/// <summary>
		/// Values meant for PreventAlwaysOnTopWindowPopover; an absent setting reads as 0, the
		/// disabled value. The setter does not check that a value is one of these.
		/// </summary>
		public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_DISABLED = 0;
		public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED_ON_WIN7 = 1;
		public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED = 2;
		private int? _PreventAlwaysOnTopWindowPopover;
		private bool? _DesktopLockMode;

		public GlobalSettings()
		{
			// Check for an alternate location to look for global settings.  This is used in multi-mode
			// (server mode) to get global settings for the connecting receiver.
			globalConfigFilePath = (string)RegistryDataStore.registryValueFallback(new RegistryKey[]  
									 { Registry.CurrentUser, Registry.LocalMachine },
									 @"Software\Obrotro\XenDesktop\DesktopViewer\", "GlobalConfigFilePath");

			// For security reasons, ignore empty GlobalConfigFilePath entries that could allow tampering with the client behavior and setting
			// undesirable customer configurations.
			if (globalConfigFilePath != null && globalConfigFilePath.Length == 0) {
				globalConfigFilePath = null;
			}

			// Opened with false as its third argument for reading; UpdateDataStore opens it with
			// true before writing.
			DataStore store = DataStore.Create(null, globalConfigFilePath, false);

			_DisableDisconnectWarning = (bool?)store.GetSetting("DisableDisconnectWarning", typeof(bool));
			_DisableICOFocusFix = (bool?)store.GetSetting("DisableICOFocusFix", typeof(bool));
			_ExtendConnectScreenMS = (int?)store.GetSetting("ExtendConnectScreenMS", typeof(int));
			_PreventCgpWarnings = (bool?)store.GetSetting("PreventCgpWarnings", typeof(bool));
			_PreventAlwaysOnTopWindowPopover = (int?)store.GetSetting("PreventAlwaysOnTopWindowPopover", typeof(int));
			
			string desktopLockInfo;
			// Evaluated once here and never written back, so DesktopLockMode has no setter and
			// keeps this value for the life of the instance.
			_DesktopLockMode = new DesktopLockConfigHelper.DesktopLockConfigHelper().IsDesktopLockEnabled(out desktopLockInfo);
			TraceModule<MyTraceModuleInstaller>.TraceInformation("DesktopLock Info: " + desktopLockInfo);


			// fte-specific
			ForceFullScreenStartup = (bool?)store.GetSetting("ForceFullscreen", typeof(bool));
			AlwaysUseAllMonitorsForMaximize = (bool?)store.GetSetting("UseAllMonitorsWhenMaximizing", typeof(bool));
			// Committed before the two CustomerConfigurableSettings are built; those take their
			// inputs from their own arguments rather than from this store.
			store.Commit();
			
			// Read the hidden toolbar override value from registry.  Used to hide standard items from the toolbar.
			Toolbar = new CustomerConfigurableSettings(true, "Toolbar", ToolbarOptionNames.GetAll(), "Toolbar");

			// Read the hidden override value from registry. Used to enable CSI notifications.
			CSINotification = new CustomerConfigurableSettings(false, "CSI", new[] { "enableCsiNotifications" }, "ICA Client");
		}

		/// <summary>
		/// Rewrites all five persisted options that hold a value in one store session, so a setter
		/// call also rewrites values loaded in the constructor. Options still null are left out
		/// rather than written as defaults.
		/// </summary>
		private void UpdateDataStore()
		{
			// Lock to prevent multiple threads from writing to the same file.
			lock (globalConfigFilePath != null ? globalConfigFileLock : dummyLock)
			{
				DataStore store = DataStore.Create(null, globalConfigFilePath, true);
				if (_DisableDisconnectWarning.HasValue)
				{
					store.SetSetting("DisableDisconnectWarning", _DisableDisconnectWarning.Value);
				}
				if (_DisableICOFocusFix.HasValue)
				{
					store.SetSetting("DisableICOFocusFix", _DisableICOFocusFix.Value);
				}
				if (_ExtendConnectScreenMS.HasValue)
				{
					store.SetSetting("ExtendConnectScreenMS", _ExtendConnectScreenMS.Value);
				}
				if (_PreventCgpWarnings.HasValue)
				{
					store.SetSetting("PreventCgpWarnings", _PreventCgpWarnings.Value);
				}
				if(_PreventAlwaysOnTopWindowPopover.HasValue)
				{
					store.SetSetting("PreventAlwaysOnTopWindowPopover", _PreventAlwaysOnTopWindowPopover.Value);
				}
				store.Commit();
			}
		}
		private readonly object dummyLock = new object();

		public bool DisableDisconnectWarning
		{
			get
			{
				return _DisableDisconnectWarning.GetValueOrDefault();
			}
			set
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("GlobalSetting: DisableDisconnectWarning.Set: Entry. value: {0}.", value.ToString());
				_DisableDisconnectWarning = value; UpdateDataStore();
			}
		}

		public bool DisableICOFocusFix
		{
			get
			{
				// Unlike the other getters, an unset value here reads as true.
				return _DisableICOFocusFix.GetValueOrDefault(true);
			}
			set
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("GlobalSetting: DisableICOFocusFix.Set: Entry. value: {0}.", value.ToString());
				_DisableICOFocusFix = value; UpdateDataStore();
			}
		}

		public int ExtendConnectScreenMS
		{
			get
			{
				return _ExtendConnectScreenMS.GetValueOrDefault();
			}
			set
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("GlobalSetting: ExtendConnectScreenMS.Set: Entry. value: {0}.", value.ToString());
				_ExtendConnectScreenMS = value;
				UpdateDataStore();
			}
		}

		public bool PreventCgpWarnings
		{
			get
			{
				return _PreventCgpWarnings.GetValueOrDefault();
			}
			set
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("GlobalSetting: PreventCgpWarnings.Set: Entry. value: {0}.", value.ToString());
				_PreventCgpWarnings = value;
				UpdateDataStore();
			}
		}
		
		public int PreventAlwaysOnTopWindowPopover
		{
			get
			{
				return _PreventAlwaysOnTopWindowPopover.GetValueOrDefault();
			}
			set
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("GlobalSetting: PreventAlwaysOnTopWindowPopover.Set: Entry. value: {0}.", value.ToString());
				_PreventAlwaysOnTopWindowPopover = value;
				UpdateDataStore();
			}
		}
		public bool DesktopLockMode
		{
			get
			{
				return _DesktopLockMode.GetValueOrDefault();
			}
		}
		/// <summary>
		/// Stays null when the store has no ForceFullscreen value, so callers can tell an absent
		/// setting from false.
		/// </summary>
		public bool? ForceFullScreenStartup { get; private set; }

		public bool? AlwaysUseAllMonitorsForMaximize { get; private set; }

		public CustomerConfigurableSettings Toolbar { get; private set; }

        public CustomerConfigurableSettings CSINotification { get; private set; }

        /// <summary>
        /// Returns true when the current identity is in the built-in Administrators role.
        /// Otherwise, on Windows NT 6.0 and later, it decides from the token's elevation type.
        /// </summary>
        public static bool IsAdmin()
		{
			WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent() ?? throw new InvalidOperationException("Couldn't get the current user identity");
			if (new WindowsPrincipal(currentIdentity).IsInRole(WindowsBuiltInRole.Administrator))
				return true;

			// Token elevation types exist only on Windows NT 6.0 and later, so older or non-NT
			// platforms stop here with false.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6)
			{
				return false;
			}

			// TokenElevationType yields a four-byte TOKEN_ELEVATION_TYPE value, so a four-byte
			// stack buffer receives it.
			const int sizeOfTokElevType = sizeof(uint);
			Span<byte> bytes = stackalloc byte[sizeOfTokElevType];

			// The identity owns this handle and closes it itself.
			var safeAccessTokenHandle = currentIdentity.AccessToken;
			if (!PInvoke.GetTokenInformation(safeAccessTokenHandle, TOKEN_INFORMATION_CLASS.TokenElevationType, bytes, out var retLen))
			{
				// GetTokenInformation reports failure through the last Win32 error, which is
				// turned into an HRESULT and then into an exception kept as the inner exception.
				var exc = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error())!;
				throw new InvalidOperationException("Couldn't get token information", exc);
			}

			// The enumeration values are 1 to 3, so on little-endian Windows the first byte holds
			// the whole value.
			var elevType = (TOKEN_ELEVATION_TYPE)bytes[0];
			// Full and Limited occur for a UAC split token, which belongs to an administrator
			// account, so either counts as admin. Default, meaning no split token, and any other
			// value count as not admin.
			return elevType switch
			{
				TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault => false,
				TOKEN_ELEVATION_TYPE.TokenElevationTypeFull => true,
				TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited => true,
				_ => false
			};

		}

	}
}
