/*
 * Tests an updater service through its HTTP API and its background workers, with one service
 * instance from UpdaterServiceFixture shared by every test in the class. Tests that change what
 * the cloud serves rewrite configs.json or move served files, then put them back in finally blocks
 * so later tests see the default setup. Worker tests read a TaskCompletionSource, a flag or a
 * marker file that the fixture fills as the service runs, and poll with WaitFor up to a time
 * limit. Each API test checks the status code, the JSON body and the files left on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Alchemy.Player.UpdaterShared.Models;
using Xunit;

namespace BriraTix.Tests.Updater;

/// <summary>
/// The updater service's jobs, each through its HTTP api or its workers, against the stand-ins.
/// One service for all: the tests run in order of need, not in parallel.
/// </summary>
public class UpdaterServiceTests : IClassFixture<UpdaterServiceFixture>
{
    /// <summary>
    /// Shared upper bound for waits on worker output, which appears only after a worker has made a
    /// pass on its own schedule.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);
    private readonly UpdaterServiceFixture _f;

    public UpdaterServiceTests(UpdaterServiceFixture fixture) => _f = fixture;

    /// <summary>
    /// Folder under the fixture's updates directory where the service saves downloaded release
    /// notes.
    /// </summary>
    private string PendingPlayer => Path.Combine(_f.UpdatesDir, "Pending", "Player");

    [Fact]
    public async Task Status_reports_the_service_running()
    {
        var status = await _f.Http.GetFromJsonAsync<ServiceStatusModel>("api/v1/status");

        Assert.Equal("Running", status.Status);
    }

    [Fact]
    public async Task Update_status_compares_the_registry_version_with_the_hosts_version()
    {
        var status = await _f.Http.GetFromJsonAsync<UpdateStatus>("api/v1/update/status");

        // The fixture sets up 8.3.0 as current and 8.4.0 as offered; since 8.4.0 is greater,
        // UpdateAvailable must be true.
        Assert.True(status.UpdateAvailable);
        Assert.Equal(new Version(8, 3, 0), status.CurrentVersion);
        Assert.Equal(new Version(8, 4, 0), status.AvailableVersion);
    }

    [Fact]
    public async Task Download_checks_the_md5_and_renames_the_package_to_zip()
    {
        // The destination ends in .temp; after the MD5 check the service renames it to .zip, so
        // the .temp path must be gone and the .zip must hash like the served installer.
        string destination = Path.Combine(_f.Root, "download", "Updater", "PlayerZip.temp");

        var response = await _f.Http.PostAsJsonAsync("api/v1/update/download", new DownloadRequest { DestinationPath = destination });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.False(File.Exists(destination));
        Assert.Equal(UpdaterServiceFixture.Md5(Path.Combine(_f.PlayerFiles, "PlayerSetup.exe")),
            UpdaterServiceFixture.Md5(Path.ChangeExtension(destination, "zip")));
    }

    /// <summary>
    /// Each row gives the installer name requested from the cloud, whether configs.json keeps the
    /// update URL, and the refusal message expected.
    /// </summary>
    [Theory]
    [InlineData("Broken.exe", true, "Downloaded file failed MD5 verification.")]
    [InlineData("Missing.exe", true, "Failed to retrieve MD5 file.")]
    [InlineData("", false, "Invalid PLAYER_AUTO_UPDATE_URL configuration url.")]
    public async Task Download_refuses_a_bad_md5_a_missing_file_and_a_missing_url(string installer, bool withUrl, string message)
    {
        // The installer name goes into the path so each row has its own destination; the empty row
        // ends up at refused/PlayerZip.temp.
        string destination = Path.Combine(_f.Root, "refused", installer + "PlayerZip.temp");
        // Rewrites the cloud's configs, leaving out the update URL when withUrl is false.
        _f.WriteConfigs(withUrl);
        try
        {
            var response = await _f.Http.PostAsJsonAsync("api/v1/update/download",
                new DownloadRequest { DestinationPath = destination, InstallerName = installer });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(message, (await response.Content.ReadFromJsonAsync<DownloadResponse>()).Message);
            // After a refusal, neither the partial .temp file nor a renamed .zip may remain.
            Assert.False(File.Exists(destination) || File.Exists(Path.ChangeExtension(destination, "zip")));
        }
        finally
        {
            // Restores the default configs because the shared service reads them in later tests.
            _f.WriteConfigs(true);
        }
    }

    [Fact]
    public async Task Download_refuses_an_update_url_over_plain_http()
    {
        string destination = Path.Combine(_f.Root, "refused-http", "PlayerZip.temp");
        // Builds configs.json by hand with the same host and port (Authority) but the http scheme,
        // so the scheme is the only difference from the normal setup.
        File.WriteAllText(Path.Combine(_f.Cloud.DataFolder, "configs.json"),
            $"[{{\"id\":\"PLAYER_AUTO_UPDATE_URL\",\"category\":\"player\",\"value\":\"http://{new Uri(_f.Cloud.BaseUrl).Authority}/updates/Player/\"}}]");
        try
        {
            var response = await _f.Http.PostAsJsonAsync("api/v1/update/download", new DownloadRequest { DestinationPath = destination });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Invalid PLAYER_AUTO_UPDATE_URL configuration url.", (await response.Content.ReadFromJsonAsync<DownloadResponse>()).Message);
        }
        finally
        {
            _f.WriteConfigs(true);
        }
    }

    [Fact]
    public async Task Install_waits_for_the_player_runs_the_installer_reports_100_and_cleans_up()
    {
        // The served PlayerSetup.exe is itself the zip package, as the download test shows by its
        // MD5 matching the renamed .zip.
        string package = Path.Combine(_f.Root, "install", "Updater", "PlayerZip.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(package)!);
        File.Copy(Path.Combine(_f.PlayerFiles, "PlayerSetup.exe"), package);
        string shell = Path.Combine(_f.PlayerDir, "BriraTix.Shell");
        // Copying sleep under the shell's name gives a running process with that name that ends on
        // its own after 3 seconds, which the install has to wait out.
        File.Copy("/bin/sleep", shell, true);
        using var player = Process.Start(shell, "3");

        var response = await _f.Http.PostAsJsonAsync("api/v1/update/install", new InstallRequest { InstallerPath = package });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Marker content expected from the installer run: the arguments it received, then
        // "exited".
        Assert.Equal("/s /w /v/qn exited", File.ReadAllText(_f.InstalledMarker).Trim());
        Assert.Equal(100, (await _f.Http.GetFromJsonAsync<ProgressModel>("api/v1/progress")).Percent);
        // Cleanup removes the package's whole folder, not just the zip.
        Assert.False(Directory.Exists(Path.GetDirectoryName(package)));
    }

    [Fact]
    public async Task Install_answers_a_problem_when_the_installer_exits_with_an_error()
    {
        string installer = Path.Combine(_f.Root, "failing", "setup.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(installer)!);
        // A shell script that exits with status 1, named setup.exe so the service finds and
        // launches it.
        File.WriteAllText(installer, "#!/bin/sh\nexit 1\n");
        // Mode bits rwx for the owner and r-x for group and others; without execute permission the
        // launch would fail for a different reason.
        File.SetUnixFileMode(installer, (UnixFileMode)0b111_101_101);
        string package = Path.Combine(_f.Root, "install-failing", "Updater", "PlayerZip.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(package)!);
        // Zipping the folder gives a package whose only entry is setup.exe.
        ZipFile.CreateFromDirectory(Path.GetDirectoryName(installer)!, package);

        var response = await _f.Http.PostAsJsonAsync("api/v1/update/install", new InstallRequest { InstallerPath = package });

        // The "Installer launch failed" title sets an installer that ran and failed apart from the
        // "Error launching installer" case below.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        var problem = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("Installer launch failed", problem.GetProperty("title").GetString());
    }

    [Fact]
    public async Task Install_of_a_missing_package_answers_a_problem()
    {
        var response = await _f.Http.PostAsJsonAsync("api/v1/update/install",
            new InstallRequest { InstallerPath = Path.Combine(_f.Root, "none.zip") });

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        var problem = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("Error launching installer", problem.GetProperty("title").GetString());
    }

    [Fact]
    public async Task Download_whatsnew_saves_the_notes_in_the_pending_player_folder()
    {
        // Removes notes left by the workers or an earlier test, so only this call can have written
        // them; File.Delete does nothing when the file is absent.
        File.Delete(Path.Combine(PendingPlayer, "WhatsNew.xml"));

        var response = await _f.Http.PostAsync("api/v1/update/download-whatsnew", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(File.ReadAllText(Path.Combine(_f.PlayerFiles, "WhatsNew.xml")),
            File.ReadAllText(Path.Combine(PendingPlayer, "WhatsNew.xml")));
    }

    [Theory]
    [InlineData(false, "WhatsNew.xml")]
    [InlineData(true, "Nothing.xml")]
    public async Task Download_whatsnew_answers_a_problem_without_url_or_file(bool withUrl, string served)
    {
        string notes = Path.Combine(_f.PlayerFiles, "WhatsNew.xml");
        // With served "WhatsNew.xml" the move is onto itself, so the notes stay and only the URL
        // is removed; with "Nothing.xml" the notes are renamed away while the URL stays.
        File.Move(notes, Path.Combine(_f.PlayerFiles, served), true);
        _f.WriteConfigs(withUrl);
        try
        {
            var response = await _f.Http.PostAsync("api/v1/update/download-whatsnew", null);

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            var problem = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("Error downloading WhatsNew.xml", problem.GetProperty("title").GetString());
        }
        finally
        {
            // Moves the notes back under their name and restores the URL for the tests that
            // follow.
            File.Move(Path.Combine(_f.PlayerFiles, served), notes, true);
            _f.WriteConfigs(true);
        }
    }

    [Fact]
    public async Task Update_worker_tells_the_players_of_an_available_update()
    {
        // Polls until the worker's message has arrived; on failure, the service's captured output
        // becomes the assertion message.
        Assert.True(await UpdaterServiceFixture.WaitFor(() => Task.FromResult(_f.UpdateAvailable.Task.IsCompleted), Timeout), _f.Output.ToString());
        var message = await _f.UpdateAvailable.Task;

        Assert.True(_f.Auth.ValidateAuthenticatedMessage(message, 5));
        Assert.True(message.Payload.UpdateAvailable);
        Assert.Equal(new Version(8, 4, 0), message.Payload.AvailableVersion);
    }

    [Fact]
    public void Updater_worker_fetches_the_notes_of_an_available_update()
    {
        // The fixture sets this flag after the updater worker's first pass if the notes were
        // fetched.
        Assert.True(_f.WhatsNewAfterFirstPass, _f.Output.ToString());
    }

    [Fact]
    public async Task Blackbox_pass_downloads_checks_unpacks_and_tells_the_players()
    {
        // WaitAsync throws TimeoutException if no ready message arrives within the shared timeout.
        var message = await _f.BlackboxUpdateReady.Task.WaitAsync(Timeout);

        Assert.True(_f.Auth.ValidateAuthenticatedMessage(message, 5));
        Assert.True(message.Payload.IsReady);
        Assert.Equal("blackbox 2.0", File.ReadAllText(Path.Combine(_f.UpdatesDir, "Blackbox", "BriraTix.Update.Blackbox.exe")));
        // After unpacking, the pending Blackbox folder must be emptied within 5 seconds.
        Assert.True(await UpdaterServiceFixture.WaitFor(() => Task.FromResult(
            Directory.GetFiles(Path.Combine(_f.UpdatesDir, "Pending", "Blackbox")).Length == 0), TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task Player_watcher_starts_the_self_updater_when_the_shell_is_missing()
    {
        Assert.True(await UpdaterServiceFixture.WaitFor(() => Task.FromResult(File.Exists(_f.SelfUpdaterMarker)), TimeSpan.FromSeconds(10)));
        Assert.Equal("started 0", File.ReadAllText(_f.SelfUpdaterMarker).Trim());
    }
}
