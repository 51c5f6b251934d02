/*
 * Calls kernel32 and user32 through P/Invoke. Disable methods for the screen saver and rotation
 * save the earlier setting in static fields, and their Restore methods write it back. A Restore
 * run without its Disable applies the defaults: screen saver on, no orientation preference.
 */
using System.Runtime.InteropServices;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Keeps the screen on and its orientation fixed while the player runs; each Disable has a
    /// Restore that puts the setting back.
    /// </summary>
    public static class SystemSettings
    {
        /// <summary>
        /// With ES_CONTINUOUS, the flags stay in force until the next call on the same thread;
        /// system and display required keep the machine and screen awake.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint SPI_GETSCREENSAVEACTIVE = 0x0010;
        private const uint SPI_SETSCREENSAVEACTIVE = 0x0011;
        private const uint ORIENTATION_PREFERENCE_NONE = 0x0;
        private const uint ORIENTATION_PREFERENCE_LANDSCAPE = 0x1;

        /// <summary>
        /// Used as they stand when Disable was never called or its read failed.
        /// </summary>
        private static bool _screenSaverWasActive = true;
        private static uint _autoRotationPreference = ORIENTATION_PREFERENCE_NONE;

        public static void DisableSleepMode()
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }

        public static void RestoreSleepMode()
        {
            // ES_CONTINUOUS alone clears the required flags that DisableSleepMode set.
            SetThreadExecutionState(ES_CONTINUOUS);
        }

        public static void DisableScreenSaver()
        {
            var active = false;
            // Only a successful read replaces the saved state.
            if (SystemParametersInfo(SPI_GETSCREENSAVEACTIVE, 0, ref active, 0))
            {
                _screenSaverWasActive = active;
            }

            var off = false;
            // For this action uiParam carries the new state, 0 meaning off; fWinIni 0 leaves the
            // user profile unchanged.
            SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, 0, ref off, 0);
        }

        public static void RestoreScreenSaver()
        {
            var unused = false;
            SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, _screenSaverWasActive ? 1u : 0u, ref unused, 0);
        }

        public static void DisableAutoRotate()
        {
            if (GetDisplayAutoRotationPreferences(out var preference))
            {
                _autoRotationPreference = preference;
            }

            // The preference applies to this process and holds it in landscape.
            SetDisplayAutoRotationPreferences(ORIENTATION_PREFERENCE_LANDSCAPE);
        }

        public static void RestoreAutoRotate()
        {
            SetDisplayAutoRotationPreferences(_autoRotationPreference);
        }

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref bool pvParam, uint fWinIni);

        [DllImport("user32.dll")]
        private static extern bool GetDisplayAutoRotationPreferences(out uint orientation);

        [DllImport("user32.dll")]
        private static extern bool SetDisplayAutoRotationPreferences(uint orientation);
    }
}
