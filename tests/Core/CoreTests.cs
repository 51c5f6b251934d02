/*
 * Tests for the core model and services: how versions are read and ordered, how a language change
 * reaches the thread and its subscribers, feature switches, change tracking on a message, MD5
 * checks on downloads, and how the update host and the latest player version are found. Each test
 * builds its own objects. Tests that change process-wide state, such as the current thread's
 * cultures or the static feature switches, put it back in a finally block so later tests on the
 * same thread see the defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Core.Service;
using BriraTix.Tests.Libs;
using Prism.Events;
using Xunit;
using CoreVersion = BriraTix.Core.Models.Version;

namespace BriraTix.Tests.Core
{
    public class CoreTests
    {
        /// <summary>
        /// Dotted and underscore spellings give the same numbers, and leading zeros are dropped
        /// ("01" is 1, "006" is 6). A "v" prefix is not an error: every part reads as 0.
        /// </summary>
        [Theory]
        [InlineData("8.3.4", 8, 3, 4)]
        [InlineData("_8_01_006", 8, 1, 6)]
        [InlineData("v8.3", 0, 0, 0)]
        public void Versions_are_read_from_dotted_and_migration_names(string text, int major, int minor, int release)
        {
            var version = new CoreVersion(text);

            Assert.Equal((major, minor, release), (version.Major, version.Minor, version.Release));
        }

        [Fact]
        public void Migrations_sort_by_number_not_by_text()
        {
            // Compared as text, "_8_10_000" would come before "_8_3_4" because '1' < '3'. Compared
            // as numbers, 8.10.0 comes last and "_8_01_008" prints as "8.1.8".
            var names = new[] { "_8_10_000", "_8_3_4", "_8_01_008", "8.3.4" };

            var ordered = names.Select(n => new CoreVersion(n)).OrderBy(v => v).Select(v => v.ToString()).ToList();

            Assert.Equal(new[] { "8.1.8", "8.3.4", "8.3.4", "8.10.0" }, ordered);
            // A migration name and the dotted text for the same version are equal, so they can be
            // matched against each other.
            Assert.Equal(new CoreVersion("_8_3_4"), new CoreVersion("8.3.4"));
        }

        [Fact]
        public void Changing_the_language_sets_the_thread_cultures_and_tells_the_views()
        {
            var events = new EventAggregator();
            var service = new LocalizationService(events, null);
            CultureInfo published = null;
            events.GetEvent<LanguageChangedEvent>().Subscribe(c => published = c);
            // ChangeLanguage sets the current thread's cultures, so they are saved here and
            // restored below.
            var ui = Thread.CurrentThread.CurrentUICulture;
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                service.ChangeLanguage("fr-CA");

                Assert.Equal("fr-CA", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("fr-CA", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("fr-CA", published?.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // The lookups run after the cultures are restored. The name lookup matches case
            // exactly: "fr-ca" gives an empty string, not null.
            Assert.Equal(8, service.GetLanguages().Count);
            Assert.Equal("Français (Canada)", service.GetLanguageName("fr-CA"));
            Assert.Equal(string.Empty, service.GetLanguageName("fr-ca"));
        }

        [Fact]
        public void Features_are_on_unless_switched_off()
        {
            // A key the service does not know, such as "NoSuchFeature", counts as switched on.
            Assert.True(FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption));
            Assert.True(FeatureService.IsFeatureEnabled("NoSuchFeature"));
            try
            {
                // The switch is static, so it is turned back on in the finally block even if the
                // assertion fails.
                FeatureService.ToggleManagerTokenForAutomaticDownload(false);
                Assert.False(FeatureService.IsFeatureEnabled(FeatureService.Keys.AutomaticDownload));
            }
            finally
            {
                FeatureService.ToggleManagerTokenForAutomaticDownload(true);
            }
        }

        [Fact]
        public void A_stored_message_is_marked_changed_by_an_edit_a_new_one_is_not()
        {
            // A message starts out new, and edits to a new message do not mark it changed.
            var message = new Message { InformationalMessage = "first" };
            var changed = new List<string>();
            message.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            message.InformationalMessage = "second";
            Assert.True(message.IsNew);
            Assert.False(message.IsChanged);

            message.IsNew = false;
            // Setting the same value again raises nothing and does not mark the message changed.
            // That is why the list below holds only three names.
            message.InformationalMessage = "second";
            Assert.False(message.IsChanged);
            message.InformationalMessage = "third";

            Assert.True(message.IsChanged);
            Assert.Equal(new[] { "InformationalMessage", "IsNew", "InformationalMessage" }, changed);
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("appended", false)]
        [InlineData("upper-case digest", false)]
        public void A_download_is_valid_only_when_it_matches_its_lower_case_md5_file(string change, bool valid)
        {
            using var temp = new TempFolder();
            var payload = temp.Write("Blackbox.zip", "payload");
            // The digest is lower-case hex. It is written with a trailing newline, so the valid
            // case shows that the newline is allowed but the letters must match exactly.
            var md5 = Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes("payload"))).ToLowerInvariant();
            if (change == "appended") File.AppendAllText(payload, "!");
            if (change == "upper-case digest") md5 = md5.ToUpperInvariant();
            var md5File = temp.Write("Blackbox.zip.md5", md5 + Environment.NewLine);

            var service = new DownloadService(new RecordingLogger());

            Assert.Equal(valid, service.IsValid(payload, md5File));
            // A payload file that does not exist gives false rather than an exception.
            Assert.False(service.IsValid(temp.Combine("missing.zip"), md5File));
        }

        [Theory]
        [InlineData("https://updates.example/quatetro/Player", "https://updates.example/quatetro")]
        [InlineData("https://updates.example/quatetro/player/", "https://updates.example/quatetro")]
        [InlineData("https://updates.example/quatetro/", "https://updates.example/quatetro/")]
        [InlineData("", null)]
        [InlineData("http://updates.example/quatetro/Player", null)]
        public void The_update_host_is_the_player_update_tunable_without_its_Player_folder(string tunable, string expected)
        {
            // The "Player" folder is removed whether it is written "Player" or "player", with or
            // without a slash, and no trailing slash is left. A tunable without that folder comes
            // back unchanged. An empty tunable or plain http gives null.
            var config = new MemoryConfig();
            config.Values[UpdateMetadataService.REST_URL_PATH] = "rest.example/quatetro/";
            var rest = new TunableRestService();
            rest.Tunables[UpdateMetadataService.PLAYER_AUTO_UPDATE_URL] = tunable;

            var baseUrl = new UpdateMetadataService(rest, config).GetBaseUrl();

            Assert.Equal(expected, baseUrl);
            // The REST client is created from the configured REST path, so that value must reach
            // the service.
            Assert.Equal("rest.example/quatetro/", rest.RestUrl);
        }

        [Fact]
        public void Without_a_REST_client_there_is_no_update_host()
        {
            // With no REST client, the result is null even when the tunable is valid.
            var rest = new TunableRestService { ClientCreated = false };
            rest.Tunables[UpdateMetadataService.PLAYER_AUTO_UPDATE_URL] = "https://updates.example/Player";

            Assert.Null(new UpdateMetadataService(rest, new MemoryConfig()).GetBaseUrl());
        }

        [Theory]
        [InlineData("9.1.0", true)]
        [InlineData("9.0.5", false)]
        [InlineData(null, false)]
        public async Task A_later_player_is_found_in_the_Version_file_the_update_host_serves(string served, bool later)
        {
            // The served text ends in "\r\n", so reading the version must trim it. The base URL is
            // passed once with a trailing slash and once without.
            using var host = new FileHost(new Dictionary<string, string> { ["/updates/Player/Version.txt"] = served == null ? null : served + "\r\n" });
            var logger = new RecordingLogger();
            var versions = new PlayerVersionService(new DownloadService(logger), new FixedRegistry { PlayerVersion = "9.0.5" });

            var available = await versions.IsLaterVersionAvailable(host.BaseUrl + "updates/", CancellationToken.None);
            var latest = await versions.GetLatestVersion(host.BaseUrl + "updates", CancellationToken.None);

            Assert.Equal(later, available);
            Assert.Equal(later ? UpdateVersionSource.Remote : UpdateVersionSource.Local, latest.Source);
            Assert.Equal(later ? new Version(9, 1, 0) : new Version(9, 0, 5), latest.Version);
            // A log entry is expected only when no version was served. In that case the installed
            // 9.0.5 is reported as Local. An equal version (9.0.5) is not later either.
            Assert.Equal(served == null, logger.Entries.Any());
        }

        [Fact]
        public void The_spellings_the_modules_use_are_the_same_values()
        {
            // The training record grades and files by Complete/Incomplete; the exit command passes the upper-case names.
            Assert.Equal(EndOfCourseStatus.Complete, EndOfCourseStatus.COMPLETE);
            Assert.Equal(EndOfCourseStatus.Incomplete, EndOfCourseStatus.INCOMPLETE);
            Assert.Equal(EndOfCourseStatus.IncompleteUploadPartialTrainingRecord, EndOfCourseStatus.IncompleteOverride);
            // Moving on to the next course must stay different from completing one.
            Assert.NotEqual(EndOfCourseStatus.TransitionToNext, EndOfCourseStatus.Complete);
            // The message file builds links by the short names; the administrator sign-in grants Administrator only.
            Assert.Equal(CommandNames.MainPlayVideoCommand, CommandNames.Main);
            Assert.True(new[] { RoleTypes.TECHNICIAN, RoleTypes.Admin, RoleTypes.LMSAdmin, RoleTypes.SUPERUSER }.All(r => r == RoleTypes.Administrator));
            Assert.Equal(RoleTypes.Restricted, RoleTypes.ROLE_PASSWORD);
            // The logger writes only the categories it switches on.
            Assert.Equal(Category.Info, Category.Information);
            Assert.Equal(Category.Warn, Category.Warning);
        }
    }
}
