// Plain stand-in for the process-wide settings of the commercial browser (EO.WebBrowser.Runtime,
// EO.Base.Runtime, EO.WebEngine options). The settings are kept and nothing acts on them: no worker
// process is started, no port is opened, and no licence key is checked or made.
using System;

namespace EO.WebBrowser
{
    public static class Runtime
    {
        /// <summary>Takes a licence key; the stand-in has nothing to unlock and ignores it.</summary>
        public static void AddLicense(string license)
        {
        }

        public static void AllowProprietaryMediaFormats()
        {
        }

        public static EO.WebEngine.EngineOptions DefaultEngineOptions => EO.WebEngine.EngineOptions.Default;
    }
}

namespace EO.WebEngine
{
    public class EngineOptions
    {
        public static EngineOptions Default { get; } = new EngineOptions();

        public int RemoteDebugPort { get; set; }
        public bool DisableGPU { get; set; }
        public string ExtraCommandLineArgs { get; set; }
        public BrowserOptions DefaultBrowserOptions { get; private set; }

        public void SetDefaultBrowserOptions(BrowserOptions options) => DefaultBrowserOptions = options;
    }

    public class BrowserOptions
    {
        public bool EnableWebSecurity { get; set; }
    }
}

namespace EO.Base
{
    public delegate void Action();

    public static class Runtime
    {
        public static bool EnableEOWP { get; set; }
        public static bool EnableCrashReport { get; set; }
        public static string ApplicationID { get; set; }
        public static string WorkerProcessExecutable { get; private set; }

        public static event EventHandler<ExceptionEventArgs> Exception;
        public static event EventHandler<CrashDataEventArgs> CrashDataAvailable;

        public static void InitWorkerProcessExecutable(string path) => WorkerProcessExecutable = path;
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }

        public Exception ErrorException { get; }
    }

    public class CrashDataEventArgs : EventArgs
    {
        private readonly byte[] _data;

        public CrashDataEventArgs(byte[] data)
        {
            _data = data;
        }

        /// <summary>The crash report's bytes (the name is the one the bridge calls).</summary>
        public byte[] a() => _data;
    }
}
