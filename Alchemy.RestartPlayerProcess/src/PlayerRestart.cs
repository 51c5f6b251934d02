/*
 * Kills every running process whose name matches a given executable path, then starts that
 * executable again from its own folder, logging each step through log4net. RestartProcess drives
 * the flow, using IsItRunning to decide whether to kill and RunCommand to launch.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;


namespace Alchemy.RestartPlayerProcess
{
    internal class PlayerRestart
    {
        internal static readonly ILog Log = LogManager.GetLogger(typeof(PlayerRestart));

        public static void RestartProcess(string processpath)
        {
            // Process names carry no extension, so a path ending in Player.exe matches processes
            // named Player.
            var processname = Path.GetFileNameWithoutExtension(processpath);

            if (IsItRunning(processname)) //check to see if process is running
            {
                var processes = Process.GetProcessesByName(processname);
                foreach (var process in processes)
                {
                    try
                    {
                        //kill the process and wait for exit
                        process.Kill();
                        // Waiting makes sure the old instance has exited before a new one is
                        // launched below.
                        process.WaitForExit();
                        Log.InfoFormat("Successfully killed {0} process", processname);
                    }
                    catch (Win32Exception exception)
                    {
                        Log.Error("Win32 exception occurred during process kill.", exception);
                        // After a Win32 failure, waits SleepTimeout milliseconds (10000 by
                        // default) and retries the whole kill-and-start sequence, returning so the
                        // launch is not repeated here.
                        Thread.Sleep(Properties.Settings.Default.SleepTimeout);
                        RestartProcess(processpath);
                        return;
                    }
                    catch (Exception exception)
                    {
                        Log.Error("Exception occurred during process kill.", exception);
                        // Any other failure stops here without starting the executable.
                        return;
                    }
                }
            }
            else
            {
                Log.InfoFormat("{0} was not detected", processname);
            }
            // The launch happens even when no instance was running, but only if the file exists.
            if (File.Exists(processpath))
            {
                RunCommand(processpath);
            }
        }

        public static bool IsItRunning(string processName)
        {
            var processes = Process.GetProcessesByName(processName);
            return processes.Any();
        }

        public static void RunCommand(string executableName)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = executableName,
                    WorkingDirectory = Path.GetDirectoryName(executableName)
                });
                Log.InfoFormat("Successfully executed {0}", executableName);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Execepion executing {0}", executableName);
                Log.Error(ex.Message);
            }

        }
    }
}
