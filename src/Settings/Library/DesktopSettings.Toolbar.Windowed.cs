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
        /// The windowed toolbar layout
        /// </summary>
        public Orientation Toolbar_Windowed_Orientation
        {
            get
            {
                // Default Value
                var defaultValue = Orientation.Horizontal;

                // Missing, empty or unparsable text gives Horizontal.
                string stringValue = (string)_store?.GetSetting("Toolbar_Windowed_Orientation");

                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                Orientation result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // Persist value
                _store?.SetSetting("Toolbar_Windowed_Orientation", value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Provides access to the dock position (i.e. Left, Right, Top, Bottom) of the windowed toolbar.
        /// </summary>
        public DockPosition Toolbar_Windowed_DockPosition
        {
            get
            {
                // Default Value
                var defaultValue = DockPosition.Top;

                // Read stored value
                string stringValue = (string)_store?.GetSetting("Toolbar_Windowed_DockPosition");

                // Missing, empty or unparsable text gives Top.
                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                DockPosition result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // Persist value
                _store?.SetSetting("Toolbar_Windowed_DockPosition", value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// The position of the windowed toolbar. This value is specified when
        /// the toolbar is undocked. This value should be ignored when the toolbar
        /// is docked.
        /// </summary>
        public Point? Toolbar_Windowed_Position
        {
            // Both coordinates must be present; either missing gives null.
            get
            {
                // Read stored value
                int? dWindowedToolbarX = (int?)_store?.GetSetting("Toolbar_Windowed_Position_X");
                int? dWindowedToolbarY = (int?)_store?.GetSetting("Toolbar_Windowed_Position_Y");

                // Default Value
                Point? result = null;

                if (dWindowedToolbarX != null && dWindowedToolbarY != null)
                    result = new Point((int)dWindowedToolbarX, (int)dWindowedToolbarY);

                return result;
            }
            set
            {
                // Null removes both coordinates so the getter reports no position.
                if (value != null)
                {
                    _store?.SetSetting("Toolbar_Windowed_Position_X", ((Point)value).X, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Windowed_Position_Y", ((Point)value).Y, RegistryValueKind.DWord);
                }
                else
                {
                    _store?.DeleteSetting("Toolbar_Windowed_Position_X");
                    _store?.DeleteSetting("Toolbar_Windowed_Position_Y");
                }
            }
        }

        /// <summary>
        /// Provides a rectangle which specifies the screen regions that the
        /// windowed toolbar can be moved around. The size and location is
        /// based on the client area of the client window
        /// </summary>
        public Rectangle? Toolbar_Windowed_Container
        {
            // All four values must be present to build a rectangle; any missing one gives null.
            get
            {
                int? dWindowedContainerX = (int?)_store?.GetSetting("Toolbar_Windowed_Container_X");
                int? dWindowedContainerY = (int?)_store?.GetSetting("Toolbar_Windowed_Container_Y");
                int? dWindowedContainerW = (int?)_store?.GetSetting("Toolbar_Windowed_Container_W");
                int? dWindowedContainerH = (int?)_store?.GetSetting("Toolbar_Windowed_Container_H");

                Rectangle? result = null;

                if (dWindowedContainerX != null && dWindowedContainerY != null && dWindowedContainerW != null && dWindowedContainerH != null)
                {
                    result = new Rectangle((int)dWindowedContainerX, (int)dWindowedContainerY, (int)dWindowedContainerW, (int)dWindowedContainerH);
                }

                return result;
            }
            set
            {
                // Each component is a separate DWORD; null deletes all four.
                if (value != null)
                {
                    _store?.SetSetting("Toolbar_Windowed_Container_X", ((Rectangle)value).X, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Windowed_Container_Y", ((Rectangle)value).Y, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Windowed_Container_W", ((Rectangle)value).Width, RegistryValueKind.DWord);
                    _store?.SetSetting("Toolbar_Windowed_Container_H", ((Rectangle)value).Height, RegistryValueKind.DWord);
                }
                else
                {
                    _store?.DeleteSetting("Toolbar_Windowed_Container_X");
                    _store?.DeleteSetting("Toolbar_Windowed_Container_Y");
                    _store?.DeleteSetting("Toolbar_Windowed_Container_W");
                    _store?.DeleteSetting("Toolbar_Windowed_Container_H");
                }
            }
        }

        /// <summary>
        /// Provides access to the visibility state (e.g. Auto, AlwaysVisible, OnDemand, etc) of the windowed toolbar.
        /// </summary>
        public Visibility Toolbar_Windowed_Visibility
        {
            // Missing, empty or unparsable text gives Collapsed.
            get
            {
                // Default Value
                var defaultValue = Visibility.Collapsed;

                string stringValue = (string)_store?.GetSetting("Toolbar_Windowed_Visibility");

                if (string.IsNullOrEmpty(stringValue)) return defaultValue;

                Visibility result;
                if (!Enum.TryParse(stringValue, true, out result)) return defaultValue;

                return result;
            }
            set
            {
                // Stored as the enum name so the getter's parse reads it back.
                _store?.SetSetting("Toolbar_Windowed_Visibility", value, RegistryValueKind.String);
            }
        }

        #endregion
    }
}
