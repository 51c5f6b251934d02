/*
 * Reports whether any process with a given name is running and can optionally kill every match,
 * waiting for each one to exit.
 */
using System;
using System.Diagnostics;

namespace Alchemy.InstallShield.Helper
{
    public class ProcessCheck
    {
        public bool ProcessRunning(string processName, bool killProcess)
        {
            var processRunning = false;

            try
            {
                var processes = Process.GetProcessesByName(processName);

                if (processes.Length > 0)
                {
                    processRunning = true;

                    if (killProcess)
                    {
                        foreach (var process in processes)
                        {
                            process.Kill();
                            process.WaitForExit();
                            process.Close();
                        }

                        // Once all matches are killed the method reports false; if a kill throws,
                        // the catch returns true because the flag was already set.
                        processRunning = false;
                    }
                }

                return processRunning;
            }
            catch (Exception exception)
            {
                EventLogging.LogException(exception.Message);

                return processRunning;
            }
        }
    }
}
