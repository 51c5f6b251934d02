/*
 * Runs a one-time check at host start. It reads the install directory from the registry, and if no
 * directory is recorded or the shell executable is missing there, it starts the updater executable
 * from a fixed path. ExecuteAsync has no await, so it finishes during host start and nothing
 * repeats; the other hosted services keep running. LaunchUpdater does nothing when the updater
 * file is absent, and it does not wait for the process it starts.
 */
using Alchemy.Player.UpdaterShared.Interfaces;
using System.Diagnostics;

namespace Alchemy.Player.UpdaterService.Workers
{
    public sealed class PlayerWatcherWorker : BackgroundService
    {
        /// <summary>
        /// The install directory is read from the ApplicationPath value under this key.
        /// </summary>
        private static readonly string DirectoryKey =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO";

        
        private const string UpdaterExePath =
        @"C:\Program Files (x86)\Alchemy Systems\Player Updater\Alchemy.Player.SelfUpdater.exe";

        private readonly IRegistryWrapper _registry;
        private readonly ICustomLogger _logger;

        // extensible state
        private string? _installDirectory;

        public PlayerWatcherWorker(
            IRegistryWrapper registry,
            ICustomLogger logger)
        {
            _registry = registry;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.Log("PlayerWatcherWorker starting", Category.Application, Priority.Important);

            // When no path is found, LocateInstallation launches the updater itself, so the early
            // return below still performs remediation.
            LocateInstallation();

            if (string.IsNullOrWhiteSpace(_installDirectory))
            {
                return;
            }

            // Path.Combine joins the directory and file name; the directory comes only from the
            // registry value.
            var shellPath = Path.Combine(_installDirectory, "BriraTix.Shell.exe");

            // EXISTENCE VERIFICATION (fail safe)
            if (File.Exists(shellPath))
            {
                // Player already installed – stay silent
                return;
            }

            // REMEDIATION – attempt launching the updater
            _logger.Log(
                "Shell executable missing at startup — launching updater",
                Category.Application,
                Priority.Important);

            // Reached only when a directory is recorded but the shell executable is not in it.
            LaunchUpdater();
        }

        // -------------------------------------------------
        // Bootstrap steps (deliberately small for extension)
        // -------------------------------------------------

        private void LocateInstallation()
        {
            // The null default plus ?. gives null when the value is absent; other value types are
            // converted with ToString.
            _installDirectory =
                _registry.GetValue(DirectoryKey, "ApplicationPath", null)?.ToString();

            _logger.Log(
                $"Resolved Player install path: {_installDirectory ?? "NULL"}",
                Category.Application,
                Priority.Important);

            if (string.IsNullOrWhiteSpace(_installDirectory))
            {
                LaunchUpdater();
            }
        }

        

        private static void LaunchUpdater()
        {
            if (!File.Exists(UpdaterExePath))
            {
                return;
            }

            // Disposing this Process object when the method ends releases only the handle; the
            // started updater keeps running. With UseShellExecute off and CreateNoWindow set, no
            // console window appears.
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = UpdaterExePath,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.Log("PlayerWatcherWorker stopping", Category.Application, Priority.Important);
            return base.StopAsync(cancellationToken);
        }
    }
}
