using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Alchemy.Player.UpdaterShared.Models;
using Alchemy.SignalRAuthentication;
using Microsoft.AspNetCore.SignalR.Client;
using VendorCloud;
using Xunit;

namespace BriraTix.Tests.Updater;

/// <summary>
/// The updater service as it runs here: its own program (Program/Startup, appsettings.json) started
/// as a process on a free port in a temp working folder (which holds the registry stand-in's
/// registry.ini and the C:\... files the code names), reaching the vendor cloud stand-in through
/// quatetro_specific.xml, PLAYER_AUTO_UPDATE_URL and the Blackbox settings. A hub client listens
/// as the Player does from the start, before the workers' first passes.
/// </summary>
public sealed class UpdaterServiceFixture : IAsyncLifetime
{
    public const string QuatetroKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO";

    private readonly string _commonData = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alchemy Systems");
    private bool _commonDataExisted;
    private Process _service;
    private HubConnection _hub;

    public string Root { get; } = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
    public string WorkDir => Path.Combine(Root, "service");
    public string PlayerDir => Path.Combine(WorkDir, "player");
    public string PlayerFiles => Path.Combine(Root, "cloud", "updates", "Player");
    public string UpdatesDir => Path.Combine(_commonData, "Quatetro", "_Updates");
    public string InstalledMarker => Path.Combine(Root, "installed.txt");
    public string SelfUpdaterMarker => Path.Combine(Root, "selfupdater.txt");
    public StringBuilder Output { get; } = new();
    public VendorCloudServer Cloud { get; private set; }
    public HttpClient Http { get; private set; }
    public SignalRAuthenticationHelper Auth { get; } = new(new QuietLogger());

    public TaskCompletionSource<AuthenticatedMessage<UpdateStatus>> UpdateAvailable { get; } = new();
    public TaskCompletionSource<AuthenticatedMessage<BlackboxReady>> BlackboxUpdateReady { get; } = new();

    /// <summary>Whether the pending Player folder held WhatsNew.xml once the first passes were done.</summary>
    public bool WhatsNewAfterFirstPass { get; private set; }

    public async Task InitializeAsync()
    {
        _commonDataExisted = Directory.Exists(_commonData);
        Directory.CreateDirectory(PlayerDir);
        Directory.CreateDirectory(PlayerFiles);
        Directory.CreateDirectory(Path.Combine(Root, "tmp"));

        Cloud = await VendorCloudServer.StartAsync(Path.Combine(Root, "cloud"));
        WriteCloudData();
        WriteServiceFolder();

        int port = FreePort();
        string service = Path.Combine(AppContext.BaseDirectory, "Alchemy.Player.UpdaterService.dll");
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = WorkDir,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            ArgumentList =
            {
                service, $"--ApiHost:Urls=http://127.0.0.1:{port}",
                $"--BLACKBOX_AUTO_UPDATE_INSTALLER_URL={Cloud.BaseUrl}updates/Blackbox/",
                $"--BLACKBOX_AUTO_UPDATE_VERSION_TXT_URL={Cloud.BaseUrl}updates/Blackbox/Version.txt",
                "--console"
            }
        };
        start.Environment["SSL_CERT_FILE"] = Cloud.CertificatePath;
        start.Environment["TMPDIR"] = Path.Combine(Root, "tmp");
        _service = Process.Start(start)!;
        _service.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
        _service.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
        _service.BeginOutputReadLine();
        _service.BeginErrorReadLine();

        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };

        // Listen on the hub as soon as the service answers, well before the workers' first passes.
        _hub = new HubConnectionBuilder().WithUrl($"http://127.0.0.1:{port}/hub/updates").Build();
        _hub.On<AuthenticatedMessage<UpdateStatus>>("UpdateAvailable", m => UpdateAvailable.TrySetResult(m));
        _hub.On<AuthenticatedMessage<BlackboxReady>>("BlackboxUpdateReady", m => BlackboxUpdateReady.TrySetResult(m));
        await WaitFor(async () => { await _hub.StartAsync(); return true; }, TimeSpan.FromSeconds(60));

        // The Player update workers' first passes (10 s after start), before any test changes state.
        await Task.WhenAny(UpdateAvailable.Task, Task.Delay(TimeSpan.FromSeconds(40)));
        string whatsNew = Path.Combine(UpdatesDir, "Pending", "Player", "WhatsNew.xml");
        WhatsNewAfterFirstPass = await WaitFor(() => Task.FromResult(File.Exists(whatsNew)), TimeSpan.FromSeconds(10));
    }

    public async Task DisposeAsync()
    {
        if (_hub != null) await _hub.DisposeAsync();
        if (_service != null && !_service.HasExited)
        {
            _service.Kill(entireProcessTree: true);
            await _service.WaitForExitAsync();
        }
        Http?.Dispose();
        if (Cloud != null) await Cloud.DisposeAsync();
        Directory.Delete(Root, true);
        if (!_commonDataExisted && Directory.Exists(_commonData)) Directory.Delete(_commonData, true);
    }

    public static async Task<bool> WaitFor(Func<Task<bool>> condition, TimeSpan timeout)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < timeout)
        {
            try { if (await condition()) return true; } catch (HttpRequestException) { }
            await Task.Delay(250);
        }
        return false;
    }

    public static string Md5(string file) => Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();

    public void WriteConfigs(bool withUpdateUrl) => File.WriteAllText(Path.Combine(Cloud.DataFolder, "configs.json"), withUpdateUrl
        ? $"[{{\"id\":\"PLAYER_AUTO_UPDATE_URL\",\"category\":\"player\",\"value\":\"{Cloud.BaseUrl}updates/Player/\"}}]"
        : "[]");

    /// <summary>What the vendor's host serves: the Player package (its installer is a script), its
    /// notes, a package whose .md5 does not match, and the Blackbox package.</summary>
    private void WriteCloudData()
    {
        WriteConfigs(true);
        File.WriteAllText(Path.Combine(PlayerFiles, "Version.txt"), "8.4.0\n");

        string installer = Path.Combine(Root, "package", "setup.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(installer)!);
        File.WriteAllText(installer,
            "#!/bin/sh\nstate=exited\n" +
            "for c in /proc/[0-9]*/comm; do [ \"$(cat \"$c\" 2>/dev/null)\" = BriraTix.Shell ] && state=running; done\n" +
            $"echo \"$* $state\" > '{InstalledMarker}'\n");
        File.SetUnixFileMode(installer, (UnixFileMode)0b111_101_101);
        ZipFile.CreateFromDirectory(Path.GetDirectoryName(installer)!, Path.Combine(PlayerFiles, "PlayerSetup.exe"));
        WriteMd5(Path.Combine(PlayerFiles, "PlayerSetup.exe"));

        File.WriteAllText(Path.Combine(PlayerFiles, "WhatsNew.xml"), "<whatsnew><en-us>Hello</en-us><en-us>New</en-us><en-us>Faster</en-us></whatsnew>");
        WriteMd5(Path.Combine(PlayerFiles, "WhatsNew.xml"));
        File.WriteAllText(Path.Combine(PlayerFiles, "Broken.exe"), "not what was published");
        File.WriteAllText(Path.Combine(PlayerFiles, "Broken.exe.md5"), "0123456789abcdef0123456789abcdef  Broken.exe");

        string blackbox = Path.Combine(Cloud.DataFolder, "updates", "Blackbox");
        Directory.CreateDirectory(Path.Combine(Root, "blackbox"));
        File.WriteAllText(Path.Combine(Root, "blackbox", "BriraTix.Update.Blackbox.exe"), "blackbox 2.0");
        Directory.CreateDirectory(blackbox);
        ZipFile.CreateFromDirectory(Path.Combine(Root, "blackbox"), Path.Combine(blackbox, "Blackbox.zip"));
        WriteMd5(Path.Combine(blackbox, "Blackbox.zip"));
        File.WriteAllText(Path.Combine(blackbox, "Version.txt"), "2.0.0.0");
    }

    /// <summary>The service's working folder: the registry, quatetro_specific.xml and the
    /// self-updater, each under the name the code gives it (on Linux a C:\ name is a file here).</summary>
    private void WriteServiceFolder()
    {
        File.WriteAllText(Path.Combine(WorkDir, "registry.ini"),
            $"[{QuatetroKey}]\nApplicationPath={PlayerDir}\nPlayerVersion=8.3.0\n");
        File.WriteAllText(Path.Combine(WorkDir, @"C:\ProgramData\Alchemy Systems\Quatetro\DATA\quatetro_specific.xml"),
            $"<quatetro><webservices><rest_url>{new Uri(Cloud.BaseUrl).Authority}/</rest_url></webservices></quatetro>");
        string selfUpdater = Path.Combine(WorkDir, @"C:\Program Files (x86)\Alchemy Systems\Player Updater\Alchemy.Player.SelfUpdater.exe");
        File.WriteAllText(selfUpdater, $"#!/bin/sh\necho \"started $#\" > '{SelfUpdaterMarker}'\n");
        File.SetUnixFileMode(selfUpdater, (UnixFileMode)0b111_101_101);
    }

    private static void WriteMd5(string file) => File.WriteAllText(file + ".md5", $"{Md5(file)}  {Path.GetFileName(file)}\n");

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>The payload BlackboxUpdateWorker sends, in its order.</summary>
    public sealed class BlackboxReady
    {
        public bool IsReady { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }

    private sealed class QuietLogger : ISignalRLogger
    {
        public void LogInfo(string message) { }
        public void LogWarning(string message) { }
        public void LogDebug(string message) { }
        public void LogError(string message) { }
        public void LogException(Exception exception) { }
    }
}
