using System;
using Obrotro.Settings.Library;
using System.Runtime.CompilerServices;
using System.Drawing;
using Microsoft.Win32;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Provides access to user profile settings for a single desktop session.
    /// </summary>
    public partial class DesktopSettings
    {
        #region Public Properties

        /// <summary>
        /// The fullscreen toolbar layout
        /// </summary>
        public Orientation Toolbar_Fullscreen_Orientation
        {
            get
            {
                // Default Value
                var defaultValue = Orientation.Horizontal;

                // Missing, empty or unparsable text gives Horizontal.
                string stringValue = (string)_store?.GetSetting("Toolbar_Fullscreen_Orientation");

                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                Orientation result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // The enum is passed as an object with String kind, so it is stored as its name,
                // matching what the getter parses.
                _store?.SetSetting("Toolbar_Fullscreen_Orientation", value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Provides access to the dock position (i.e. Left, Right, Top, Bottom) of the fulscreen toolbar.
        /// </summary>
        public DockPosition Toolbar_Fullscreen_DockPosition
        {
            get
            {
                // Default Value
                var defaultValue = DockPosition.Top;

                // Read stored value
                string stringValue = (string)_store?.GetSetting("Toolbar_Fullscreen_DockPosition");

                // Missing, empty or unparsable text gives Top.
                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                DockPosition result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // Persist value
                _store?.SetSetting("Toolbar_Fullscreen_DockPosition", value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// The position of the fullscreen toolbar. This value is specified when
        /// the toolbar is undocked. This value should be ignored when the toolbar
        /// is docked.
        /// </summary>
        public Point? Toolbar_Fullscreen_Position
        {
            // Both coordinates must be present; a stored X without Y gives null. Values stored
            // other than as DWORD would fail the cast.
            get
            {
                // Read stored value
                int? dFullscreenToolbarX = (int?)_store?.GetSetting("Toolbar_Fullscreen_Position_X");
                int? dFullscreenToolbarY = (int?)_store?.GetSetting("Toolbar_Fullscreen_Position_Y");

                // Default Value
                Point? result = null;

                if (dFullscreenToolbarX != null && dFullscreenToolbarY != null)
                    result = new Point((int)dFullscreenToolbarX, (int)dFullscreenToolbarY);

                return result;
            }
            set
            {
                // Null removes both coordinates so the getter reports no position.
                if (value != null)
                {
                    _store?.SetSetting("Toolbar_Fullscreen_Position_X", ((Point)value).X, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Fullscreen_Position_Y", ((Point)value).Y, RegistryValueKind.DWord);
                }
                else
                {
                    _store?.DeleteSetting("Toolbar_Fullscreen_Position_X");
                    _store?.DeleteSetting("Toolbar_Fullscreen_Position_Y");
                }
            }
        }

        /// <summary>
        /// Provides a rectangle which specifies the screen regions that the
        /// fullscreen toolbar can be moved around. The size and location is
        /// based on the client area of the client window
        /// </summary>
        public Rectangle? Toolbar_Fullscreen_Container
        {
            // All four values must be present to build a rectangle; any missing one gives null.
            get
            {
                int? dFullscreenContainerX = (int?)_store?.GetSetting("Toolbar_Fullscreen_Container_X");
                int? dFullscreenContainerY = (int?)_store?.GetSetting("Toolbar_Fullscreen_Container_Y");
                int? dFullscreenContainerW = (int?)_store?.GetSetting("Toolbar_Fullscreen_Container_W");
                int? dFullscreenContainerH = (int?)_store?.GetSetting("Toolbar_Fullscreen_Container_H");

                Rectangle? result = null;

                if (dFullscreenContainerX != null && dFullscreenContainerY != null && dFullscreenContainerW != null && dFullscreenContainerH != null)
                {
                    result = new Rectangle((int)dFullscreenContainerX, (int)dFullscreenContainerY, (int)dFullscreenContainerW, (int)dFullscreenContainerH);
                }

                return result;
            }
            set
            {
                // Each component is a separate DWORD; null deletes all four so a partial rectangle
                // is never read back.
                if (value != null)
                {
                    _store?.SetSetting("Toolbar_Fullscreen_Container_X", ((Rectangle)value).X, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Fullscreen_Container_Y", ((Rectangle)value).Y, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Fullscreen_Container_W", ((Rectangle)value).Width, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Fullscreen_Container_H", ((Rectangle)value).Height, RegistryValueKind.DWord);
                }
                else
                {
                    _store?.DeleteSetting("Toolbar_Fullscreen_Container_X");
                    _store?.DeleteSetting("Toolbar_Fullscreen_Container_Y");
                    _store?.DeleteSetting("Toolbar_Fullscreen_Container_W");
                    _store?.DeleteSetting("Toolbar_Fullscreen_Container_H");
                }
            }
        }

        /// <summary>
        /// Provides access to the visibility state (e.g. Auto, AlwaysVisible, OnDemand, etc) of the fullscreen toolbar.
        /// </summary>
        public Visibility Toolbar_Fullscreen_Visibility
        {
            // Missing, empty or unparsable text gives Collapsed.
            get
            {
                // Default Value
                var defaultValue = Visibility.Collapsed;

                string stringValue = (string)_store?.GetSetting("Toolbar_Fullscreen_Visibility");

                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                Visibility result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // Stored as the enum name so the case-insensitive parse in the getter reads it
                // back.
                _store?.SetSetting("Toolbar_Fullscreen_Visibility", value, RegistryValueKind.String);
            }
        }

        #endregion
    }
}
