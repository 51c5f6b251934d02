using System;
using System.Diagnostics;
using System.IO;
using BriraTix.Core.Commands;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Restarts the player: through the Blackbox updater when updates are to be installed,
    /// otherwise through the restart helper (Alchemy.RestartPlayerProcess), which ends every copy
    /// of the player and starts it again from the path it is given.
    /// </summary>
    public static class RestartUtils
    {
        public const string RestartHelperFileName = "Alchemy.RestartPlayerProcess.exe";

        /// <summary>
        /// Starts the restart helper beside the player; false when it is not installed.
        /// </summary>
        public static bool RestartPlayer()
        {
            var helperPath = Path.Combine(AppContext.BaseDirectory, RestartHelperFileName);
            var playerPath = Environment.ProcessPath;
            if (!File.Exists(helperPath) || string.IsNullOrEmpty(playerPath))
            {
                return false;
            }

            Process.Start(new ProcessStartInfo(helperPath, "\"" + playerPath + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(helperPath)
            });
            return true;
        }

        /// <summary>
        /// With installUpdates and the updater present, starts the updater (which closes the
        /// player) and passes it restartFlag; otherwise restarts through the helper. False when
        /// nothing could be started, so the caller can undo what it prepared for the restart.
        /// </summary>
        public static bool RestartPlayerWithUpdates(bool installUpdates, bool restartFlag)
        {
            if (installUpdates && File.Exists(LaunchUpdaterCommand.UPDATER_PATH))
            {
                ContainerLocator.Container.Resolve<ILaunchUpdaterCommand>().Execute(restartFlag);
                return true;
            }

            return RestartPlayer();
        }
    }
}
