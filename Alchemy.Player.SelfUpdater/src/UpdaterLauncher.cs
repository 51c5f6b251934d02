/*
 * Stops the updater Windows service, then either uninstalls the product through msiexec when no
 * argument is given or installs the MSI named by the first argument. Both paths go through
 * RunMsiWithRetry, which checks the Windows Installer mutex and reruns msiexec up to ten times
 * with 30-second pauses. Any exception that escapes reaches Main, which logs it and returns 1, and
 * on the upgrade path tries to start the service again. Uninstall finds the product code by
 * scanning the 32-bit uninstall registry entries for a matching display name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Util;
using Microsoft.Win32;

namespace Alchemy.Player.SelfUpdater
{
    internal static class UpdaterLauncher
    {
        private static readonly CustomLogger _logger = new CustomLogger();

        /// <summary>
        /// Shared by TryStopService and TryStartService, so it must match the installed service's
        /// name.
        /// </summary>
        private const string ServiceName = "Alchemy Player Updater Service";
        /// <summary>
        /// Compared case-insensitively with each uninstall entry's DisplayName value, and the first
        /// matching subkey name becomes the product code.
        /// </summary>
        private const string DisplayName = "Alchemy Player Updater";
        private const string UninstallKeyPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Bounds both the stop wait and the start wait.
        /// </summary>
        private const int ServiceTimeoutSeconds = 30;
        /// <summary>
        /// With 10 attempts and 30-second sleeps, an installer that stays busy holds this process
        /// about 10 × 30 s = 300 s before it fails.
        /// </summary>
        private const int MsiRetryCount = 10;
        private const int MsiRetryDelayMs = 30000; // 30 sekund

        private static int Main(string[] args)
        {
            try
            {
                // Runs before either branch so msiexec does not run while the service is active;
                // its errors are logged and swallowed, so the MSI step still runs.
                TryStopService();

                // Only args[0] is read; any further arguments are ignored.
                return args.Length == 0
                    ? HandleUninstall()
                    : HandleUpgrade(args[0]);
            }
            catch (Exception ex)
            {
                _logger.Log($"SelfUpdater failed: {ex}", Category.Error, Priority.High);

                // Only the upgrade path restarts the service; after a failed uninstall it stays
                // stopped.
                if (args.Length > 0)
                {
                    TryStartService(); // Próbuj ożywić usługę przy błędzie instalacji
                }

                return 1;
            }
            finally
            {
                _logger.Log("SelfUpdater finished", Category.Debug, Priority.High);
            }
        }

        // =========================
        // UNINSTALL
        // =========================

        private static int HandleUninstall()
        {
            _logger.Log("Uninstall started", Category.Debug, Priority.High);

            var productCode = GetProductCode();
            // GetProductCode returns empty for a missing key, no match or a registry error, so all
            // three end here with exit code 1.
            if (string.IsNullOrWhiteSpace(productCode))
            {
                _logger.Log("Product code not found", Category.Debug, Priority.High);
                return 1;
            }

            // The verbose log switch is written straight into the argument string, so RunMsi's
            // logPath parameter stays null on this path.
            const string logPath = @"C:\Windows\Temp\AlchemyPlayer-Uninstall.log";
            RunMsiWithRetry($"/x \"{productCode}\" /quiet /norestart /L*v \"{logPath}\"");

            // Reached only when RunMsiWithRetry returns without throwing.
            return 0;
        }

        // =========================
        // UPGRADE
        // =========================

        private static int HandleUpgrade(string msiPath)
        {
            // Throwing sends a missing file to Main's catch, which logs it and tries to restart
            // the service.
            if (!File.Exists(msiPath))
            {
                throw new FileNotFoundException("MSI not found", msiPath);
            }

            _logger.Log($"Upgrade started: {msiPath}", Category.Debug, Priority.High);
            RunMsiWithRetry($"/i \"{msiPath}\" /quiet /norestart");

            // Runs only after msiexec exited with 0; the file stays in place now and is left for
            // the scheduler to remove at reboot.
            DeleteFileScheduler.ScheduleDeleteOnReboot(msiPath);

            _logger.Log("Upgrade completed successfully", Category.Debug, Priority.High);
            return 0;
        }

        // =========================
        // MSI HELPERS
        // =========================

        private static bool IsMsiBusy()
        {
            try
            {
                // Windows Installer holds this global mutex while an installation runs;
                // OpenExisting throws when it does not exist.
                using var mutex = Mutex.OpenExisting("Global\\_MSIExecute");
                // Zero timeout: acquiring at once means no one holds it, so it is released
                // immediately and reported idle; failing to acquire means busy.
                if (mutex.WaitOne(0))
                {
                    mutex.ReleaseMutex();
                    return false;
                }
                return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false; // Mutex nie istnieje - MSI nieaktywny
            }
            catch (Exception ex)
            {
                _logger.Log($"Error checking MSI mutex: {ex}", Category.Error, Priority.High);
                return false;
            }
        }

        /// <summary>
        /// Busy-mutex and 1618 outcomes sleep and retry without rethrowing, so if every attempt
        /// hits them the loop falls through to the final exception; other failures rethrow the
        /// original exception on attempt 10. Even the tenth attempt sleeps 30 s before giving up on
        /// a busy installer.
        /// </summary>
        private static void RunMsiWithRetry(string arguments, string? logPath = null)
        {
            for (int attempt = 1; attempt <= MsiRetryCount; attempt++)
            {
                if (IsMsiBusy())
                {
                    _logger.Log($"MSI busy, attempt {attempt}/{MsiRetryCount}, waiting {ServiceTimeoutSeconds} sec...", Category.Debug, Priority.High);
                    Thread.Sleep(MsiRetryDelayMs);
                    continue;
                }

                try
                {
                    RunMsi(arguments, logPath);
                    return;
                }
                catch (InvalidOperationException ex) when (ex.Message.Contains("1618"))
                {
                    _logger.Log($"Attempt {attempt}/{MsiRetryCount}: MSI busy (1618). Retrying in {ServiceTimeoutSeconds} sec...", Category.Debug, Priority.High);
                    Thread.Sleep(MsiRetryDelayMs);
                }
                catch (Exception ex)
                {
                    _logger.Log($"MSI attempt {attempt}/{MsiRetryCount} failed: {ex}", Category.Error, Priority.High);
                    if (attempt == MsiRetryCount)
                        throw;

                    Thread.Sleep(MsiRetryDelayMs);
                }
            }

            throw new InvalidOperationException("MSI could not complete after all retries.");
        }

        /// <summary>
        /// Starts msiexec hidden and without the shell, then blocks until it exits with no timeout.
        /// </summary>
        private static void RunMsi(string arguments, string? logPath = null)
        {
            if (!string.IsNullOrEmpty(logPath))
            {
                arguments += $" /L*v \"{logPath}\"";
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // A null from Process.Start becomes an exception, which the retry loop treats as a
            // general failure.
            using var process = Process.Start(startInfo)
                ?? throw new InvalidOperationException("Failed to start msiexec.exe");

            process.WaitForExit();
            _logger.Log($"msiexec exit code {process.ExitCode}", Category.Debug, Priority.High);

            // Checked before the general nonzero test so the retry loop can tell this code apart
            // by its message.
            if (process.ExitCode == 1618)
            {
                throw new InvalidOperationException("Another MSI install is already in progress (1618)");
            }

            // Any other nonzero exit code counts as failure.
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"msiexec failed with exit code {process.ExitCode}");
            }
        }

        // =========================
        // SERVICE HELPERS
        // =========================

        private static void TryStopService()
        {
            try
            {
                using var controller = new ServiceController(ServiceName);

                // Only Stopped returns early; StopPending is only waited on, and every other state
                // gets Stop.
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    _logger.Log("Service already stopped", Category.Debug, Priority.High);
                    return;
                }

                if (controller.Status == ServiceControllerStatus.StopPending)
                {
                    _logger.Log("Service already stopping – waiting", Category.Debug, Priority.High);
                }
                else
                {
                    _logger.Log("Stopping service", Category.Debug, Priority.High);
                    controller.Stop();
                }

                // After 30 s this throws a timeout exception, which the generic catch logs; Main
                // continues with the MSI step regardless.
                controller.WaitForStatus(
                    ServiceControllerStatus.Stopped,
                    TimeSpan.FromSeconds(ServiceTimeoutSeconds));
            }
            catch (InvalidOperationException)
            {
                _logger.Log("Service not found", Category.Error, Priority.High);
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to stop service: {ex}", Category.Error, Priority.High);
            }
        }

        private static void TryStartService()
        {
            try
            {
                using var controller = new ServiceController(ServiceName);

                // Only a Stopped service is started; any other state is left unchanged.
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    _logger.Log("Restarting service", Category.Debug, Priority.High);
                    controller.Start();
                    controller.WaitForStatus(
                        ServiceControllerStatus.Running,
                        TimeSpan.FromSeconds(ServiceTimeoutSeconds));
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to restart service: {ex}", Category.Error, Priority.High);
            }
        }

        // =========================
        // PRODUCT CODE
        // =========================

        private static string GetProductCode()
        {
            try
            {
                using var uninstallKey = Registry.LocalMachine.OpenSubKey(UninstallKeyPath);
                // OpenSubKey returns null when the path is absent, giving the same empty result as
                // no match.
                if (uninstallKey == null)
                    return string.Empty;

                foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                {
                    using var subKey = uninstallKey.OpenSubKey(subKeyName);
                    // A subkey that cannot be opened gives a null name, which fails the
                    // comparison, so the loop moves on.
                    var name = subKey?.GetValue("DisplayName") as string;

                    if (string.Equals(name, DisplayName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The subkey name itself is passed to msiexec /x as the product code.
                        return subKeyName;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to retrieve product code: {ex}", Category.Error, Priority.High);
            }

            return string.Empty;
        }
    }
}
