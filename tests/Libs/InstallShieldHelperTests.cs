/*
 * Checks the installer helpers that run during an upgrade. XmlMerge combines the installed
 * quatetro config with a new template and applies upgrade rules to rest_url, clicker_type and
 * auto_sync_required. Folder copy and move, the minimum-version check, process lookup and the
 * SQLite upgrade script are each run against real files or processes in a temp folder. The Config
 * helper builds both the installed file and the template, so one string format feeds every merge
 * test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Alchemy.InstallShield.Helper;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BriraTix.Tests.Libs
{
    public class InstallShieldHelperTests
    {
        private const string Url = "www.lms.example/acme/plugins/quatetro/public/quatetro_webservices.php";

        /// <summary>
        /// The extra text goes inside webservices, which lets a template carry settings the
        /// installed file lacks.
        /// </summary>
        private static string Config(string url, string restUrl, string clickerType, string autoSync, string extra = "") =>
            $"<quatetro><webservices><url>{url}</url><rest_url>{restUrl}</rest_url>{extra}</webservices>" +
            $"<training_module><clicker_type>{clickerType}</clicker_type><volume>7</volume></training_module>" +
            $"<startup><auto_sync_required>{autoSync}</auto_sync_required></startup></quatetro>";

        [Fact]
        public void Merge_keeps_the_installed_values_in_the_new_template_and_applies_the_upgrade_rules()
        {
            using var temp = new TempFolder();
            // The installed file has the old clicker type 12, auto sync "no", volume 7 and an
            // empty rest_url. The template has 14, "yes", volume 5, a default rest_url and a new
            // timeout.
            var current = temp.Write("current.xml", Config(Url, "", "12", "no"));
            var template = temp.Write("template.xml", Config("www.default.example/plugins/x.php", "www.default.example/", "14", "yes", "<timeout>30</timeout>")
                .Replace("<volume>7</volume>", "<volume>5</volume>"));
            var saved = temp.Combine("merged.xml");

            // The result keeps the installed url and volume 7 and takes timeout 30 from the
            // template. The rules then raise 12 to 14 and "no" to "yes", and derive rest_url from
            // the installed url instead of taking the template's.
            new XmlMerge().MergeXmlConfigurationFiles(current, template, saved);

            var merged = XDocument.Load(saved).Root;
            Assert.Equal(Url, merged.Element("webservices").Element("url").Value);
            Assert.Equal("www.lms.example/acme/", merged.Element("webservices").Element("rest_url").Value);
            Assert.Equal("30", merged.Element("webservices").Element("timeout").Value);
            Assert.Equal("7", merged.Element("training_module").Element("volume").Value);
            Assert.Equal("14", merged.Element("training_module").Element("clicker_type").Value);
            Assert.Equal("yes", merged.Element("startup").Element("auto_sync_required").Value);
        }

        [Theory]
        [InlineData("", "www.lms.example/acme/")]                       // empty: taken from url
        [InlineData("www.lms.example/acme/", "www.lms.example/acme/")]  // url starts with it: kept
        [InlineData("www.old.example/", "www.lms.example/acme/")]       // another host: replaced
        public void Rest_url_is_the_web_service_url_up_to_plugins(string restUrl, string expected)
        {
            var document = Load(Config(Url, restUrl, "14", "yes"));

            new XmlMerge().UpdateRestService(document);

            Assert.Equal(expected, document.SelectSingleNode("//quatetro/webservices/rest_url").InnerText);
        }

        [Fact]
        public void Rest_url_is_left_alone_when_the_web_service_url_has_no_plugins_part()
        {
            // With no plugins part in the url there is nothing to derive from, so even a rest_url
            // on another host stays as it is.
            var document = Load(Config("www.lms.example/ws.php", "www.old.example/", "14", "yes"));

            new XmlMerge().UpdateRestService(document);

            Assert.Equal("www.old.example/", document.SelectSingleNode("//quatetro/webservices/rest_url").InnerText);
        }

        [Theory]
        [InlineData("12", "No", "14", "yes")]
        [InlineData("13", "yes", "13", "yes")]
        public void Old_remote_type_and_disabled_auto_sync_are_upgraded(string clicker, string autoSync, string expectedClicker, string expectedAutoSync)
        {
            var merge = new XmlMerge();
            // UpdateRemoteType returns the document it changed, so its result feeds straight into
            // UpdateAutoSync. The first case shows that "No" with a capital letter also counts as
            // off, while 13 is left at 13.
            var document = merge.UpdateAutoSync(merge.UpdateRemoteType(Load(Config(Url, "", clicker, autoSync))));

            Assert.Equal(expectedClicker, document.SelectSingleNode("//quatetro/training_module/clicker_type").InnerText);
            Assert.Equal(expectedAutoSync, document.SelectSingleNode("//quatetro/startup/auto_sync_required").InnerText);
        }

        [Fact]
        public void Merge_fails_and_saves_nothing_when_the_template_lacks_a_required_setting()
        {
            using var temp = new TempFolder();
            var current = temp.Write("current.xml", Config(Url, "", "12", "no"));
            // Removing the whole startup section leaves the template without auto_sync_required.
            // The merge has to throw before anything is written.
            var template = temp.Write("template.xml", Config(Url, "", "12", "no").Replace("<startup><auto_sync_required>no</auto_sync_required></startup>", ""));
            var saved = temp.Combine("merged.xml");

            Assert.ThrowsAny<Exception>(() => new XmlMerge().MergeXmlConfigurationFiles(current, template, saved));
            Assert.False(File.Exists(saved));
        }

        [Theory]
        [InlineData("a.txt")]
        [InlineData("a.txt", "sub/deeper/b.txt")]
        public void Copy_replaces_the_target_with_the_source_tree(params string[] files)
        {
            using var temp = new TempFolder();
            // Each file's content is its own relative path, so the check below can compare content
            // with name.
            foreach (var file in files) temp.Write(Path.Combine("source", file), file);
            temp.Write("target/stale.txt", "old");

            Assert.True(new CopyFolder().CopyFolderTo(temp.Combine("source"), temp.Combine("target")));

            Assert.False(File.Exists(temp.Combine("target", "stale.txt")));
            foreach (var file in files) Assert.Equal(file, File.ReadAllText(temp.Combine("target", file)));
            // A copy leaves the source in place, unlike the move below.
            Assert.True(File.Exists(temp.Combine("source", files[0])));
        }

        [Fact]
        public void Move_replaces_the_target_and_removes_the_source()
        {
            using var temp = new TempFolder();
            temp.Write("source/sub/b.txt", "b");
            temp.Write("target/stale.txt", "old");

            Assert.True(new MoveFolder().MoveFolderTo(temp.Combine("source"), temp.Combine("target")));

            Assert.False(Directory.Exists(temp.Combine("source")));
            Assert.False(File.Exists(temp.Combine("target", "stale.txt")));
            Assert.Equal("b", File.ReadAllText(temp.Combine("target", "sub", "b.txt")));
        }

        [Theory]
        [InlineData("Alchemy Player 8.3.4.12", "8.4.0", true)]
        [InlineData("8.4.0", "8.4.0", false)]
        [InlineData("v9.1", "8.4.0", false)]
        [InlineData("no version here", "8.4.0", false)] // unreadable: never blocks
        public void Upgrade_is_blocked_only_below_the_minimum_version(string installed, string minimum, bool blocked)
        {
            Assert.Equal(blocked, new VersionCheck().BlockUpgrade(installed, minimum));
        }

        [Fact]
        public void Process_check_finds_a_running_process_and_ends_it_on_request()
        {
            using var temp = new TempFolder();
            // A random name ensures that no other process on the machine matches it. Running a
            // copy of sleep under that name gives the process exactly that name.
            var name = "pc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // First throws if neither path exists, so this test only runs where sleep lives in one
            // of these two paths.
            var sleep = new[] { "/usr/bin/sleep", "/bin/sleep" }.First(File.Exists);
            File.Copy(sleep, temp.Combine(name));
            using var process = Process.Start(temp.Combine(name), "60");
            try
            {
                var check = new ProcessCheck();
                Assert.True(check.ProcessRunning(name, false));
                // Passing true ends the process, and the call then returns false. WaitForExit
                // confirms that it really stopped within 5 seconds.
                Assert.False(check.ProcessRunning(name, true));
                Assert.True(process.WaitForExit(5000));
                Assert.False(check.ProcessRunning(name, false));
            }
            finally
            {
                // Kills the process if an assertion failed before it ended, so that no sleep
                // process outlives the test.
                if (!process.HasExited) process.Kill();
            }
        }

        [Fact]
        public void Upgrade_script_runs_on_the_database_and_reports_a_failure()
        {
            using var temp = new TempFolder();
            // The file is given a .dbf name but is opened as a SQLite database.
            var database = temp.Combine("quatetro.dbf");
            using (var connection = new SqliteConnection($"Data Source={database}"))
            {
                connection.Open();
                new SqliteCommand("CREATE TABLE Student (StudentID INTEGER PRIMARY KEY, FirstName TEXT)", connection).ExecuteNonQuery();
            }
            var scripts = new DatabaseScripts();

            // ExcuteUpgradeScript reports through its returned text rather than by throwing. On
            // failure the text includes SQLite's own error, such as "no such table".
            var done = scripts.ExcuteUpgradeScript(database, "ALTER TABLE Student ADD COLUMN LastName TEXT");
            var failed = scripts.ExcuteUpgradeScript(database, "ALTER TABLE Missing ADD COLUMN X TEXT");

            Assert.Contains("executed successfully", done);
            Assert.Contains("failed to execute", failed);
            Assert.Contains("no such table", failed);
            using (var connection = new SqliteConnection($"Data Source={database}"))
            {
                connection.Open();
                Assert.Equal(1L, new SqliteCommand("SELECT COUNT(*) FROM pragma_table_info('Student') WHERE name = 'LastName'", connection).ExecuteScalar());
            }
            // Microsoft.Data.Sqlite pools connections, and a pooled connection can keep the
            // database file open. Clearing the pools lets the temp folder be removed.
            SqliteConnection.ClearAllPools();
        }

        private static XmlDocument Load(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }
    }
}
