/*
 * Starts the self-updater as a separate dotnet process, with TMPDIR pointing at a temp folder and
 * a fake msiexec.exe placed first on PATH. Run returns the updater's single log file and the
 * arguments the fake msiexec recorded, or null if it never ran. The three tests cover an upgrade
 * from a package, an uninstall with no arguments and a package path that does not exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace BriraTix.Tests.Libs
{
    /// <summary>
    /// Runs the self-updater as its own process. Off Windows the service, registry and kernel32
    /// calls fail and are logged; its log goes to the temp folder, and msiexec.exe is a script on
    /// PATH that records its arguments.
    /// </summary>
    public class SelfUpdaterTests
    {
        private static (string log, string msiexecArgs) Run(TempFolder temp, params string[] args)
        {
            // The fake msiexec is a shell script that writes its arguments to msiexec.args next to
            // itself, which the test can read back afterwards.
            var msiexec = temp.Write("bin/msiexec.exe", "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/msiexec.args\"\n");
            // Without the execute bit, the script could not be started through PATH. This call
            // only works on Unix.
            File.SetUnixFileMode(msiexec, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            // DOTNET_HOST_PATH names the dotnet host running the tests, when it is set; otherwise
            // "dotnet" is found on PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Alchemy.Player.SelfUpdater.dll"));
            foreach (var arg in args) start.ArgumentList.Add(arg);
            // On Unix, .NET takes the temp path from TMPDIR, so the updater's log folder ends up
            // inside the test's folder.
            start.Environment["TMPDIR"] = temp.Path;
            start.Environment["PATH"] = temp.Combine("bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");

            using (var process = Process.Start(start))
            {
                // Both output streams are drained before waiting, so the child cannot block on a
                // full pipe while the test waits for it to exit.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
            }

            var logFile = Directory.GetFiles(temp.Combine("Alchemy_PlayerUpdater_Logs"), "LogEvents*.txt").Single();
            var argsFile = temp.Combine("bin", "msiexec.args");
            // A missing args file means msiexec was never started, which the tests report as null.
            return (File.ReadAllText(logFile), File.Exists(argsFile) ? File.ReadAllText(argsFile).Trim() : null);
        }

        [Fact]
        public void With_a_package_it_upgrades_through_msiexec()
        {
            using var temp = new TempFolder();
            var msi = temp.Write("AlchemyPlayerUpdater.msi", "msi");

            var (log, msiexecArgs) = Run(temp, msi);

            // The package is installed quietly and without a restart, using its full path.
            Assert.Equal($"/i {msi} /quiet /norestart", msiexecArgs);
            Assert.Contains("Upgrade started", log);
            Assert.Contains("msiexec exit code 0", log);
            Assert.DoesNotContain("Uninstall started", log);
        }

        [Fact]
        public void Without_arguments_it_uninstalls_and_stops_when_the_product_is_not_registered()
        {
            using var temp = new TempFolder();

            // Without a package the updater takes the uninstall path. When no product code is
            // registered, it logs that and never runs msiexec.
            var (log, msiexecArgs) = Run(temp);

            Assert.Contains("Uninstall started", log);
            Assert.Contains("Product code not found", log);
            Assert.Null(msiexecArgs);
        }

        [Fact]
        public void A_missing_package_fails_without_running_msiexec()
        {
            using var temp = new TempFolder();

            // A package path that does not exist stops the run before either msiexec or the
            // uninstall path is reached.
            var (log, msiexecArgs) = Run(temp, temp.Combine("missing.msi"));

            Assert.Contains("MSI not found", log);
            Assert.DoesNotContain("Uninstall started", log);
            Assert.Null(msiexecArgs);
        }
    }
}
