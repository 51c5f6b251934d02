/*
 * Each test starts a WebservicePlayer whose Cloud serves files from a local data folder, and
 * points the player's settings at that server. It resolves one webservice job from the player's
 * container, runs it, and then checks what the server stored, the player's repositories, its
 * config values and the named lists in the container. LearnersPlayer, CourseListServices, Record
 * and Course build the shared setup. Each player is disposed through await using when its test
 * ends. The xUnit collection attribute keeps these tests from running in parallel with other tests
 * in the same collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Webservice;
using BriraTix.Webservice.Events;
using BriraTix.Webservice.Model;
using BriraTix.TrainingRecord.Module;
using BriraTix.User.Model;
using BriraTix.Webservice.Services;
using Prism.Ioc;
using VendorCloud.Endpoints;
using Xunit;

namespace BriraTix.Tests.Webservice
{
    /// <summary>The webservice jobs through the webservice module's registrations, against the vendor cloud stand-in.</summary>
    [Collection("ContainerLocator")]
    public sealed class WebserviceTests
    {
        /// <summary>
        /// The right password uploads one learner and a wrong one uploads none. Only E100, added
        /// with New = 1, is expected on the server; E200 has New = 0 and must not be sent.
        /// </summary>
        [Theory]
        [InlineData(PlayerCloud.Password, 1)]
        [InlineData("wrong", 0)]
        public async Task Learners_added_here_are_sent_to_the_server_as_unvalidated_users(string password, int uploaded)
        {
            await using var player = await WebservicePlayer.StartAsync();
            // The third argument is the password under test. The second address is the cloud host
            // root, which is where the JSON lists such as unvalidated_users.json are read and
            // written.
            player.Settings(player.Cloud.Host + "/none", player.Cloud.Host + "/", password);
            player.Get<IStudentRepository>().AddStudent(new Student { StudentNumber = "E100", FirstName = "Bo", LastName = "Ng", New = 1 });
            player.Get<IStudentRepository>().AddStudent(new Student { StudentNumber = "E200", FirstName = "Cy", LastName = "Ho", New = 0 });

            Assert.Equal(uploaded, player.Get<IUploadUsers>().Upload());

            // When nothing was accepted the server writes no file, so a missing file counts as an
            // empty array and one count check covers both rows.
            var sent = File.Exists(Path.Combine(player.Cloud.Data, "unvalidated_users.json"))
                ? JsonNode.Parse(player.Cloud.Read("unvalidated_users.json")).AsArray() : new JsonArray();
            Assert.Equal(uploaded, sent.Count);
            // The worksite is not set on the student, yet the record sent must carry "North Plant"
            // beside the learner's number.
            Assert.All(sent, u => Assert.Equal(("E100", "North Plant"), ((string)u["user_id"], (string)u["worksite"])));
        }

        /// <summary>What the user module registers (the learner record and the two learner lists), and two learners served.</summary>
        private static async Task<WebservicePlayer> LearnersPlayer(string password)
        {
            // Settings comes before RefreshLmsSettings, so the refresh reads the SOAP address and
            // password just written. The three named registrations copy what the user module
            // registers, and the tests below resolve them by the same names.
            var player = await WebservicePlayer.StartAsync();
            player.Settings(player.Cloud.Host + SoapEndpoints.Path, player.Cloud.Host + "/", password);
            new LmsAdminRefreshSimpleSoap().RefreshLmsSettings(player.Container);
            player.Container.RegisterInstance(typeof(IDbUser), new DbUser(player.Get<IFacilitatorRepository>(), player.Get<IStudentRepository>()), "DBuser");
            player.Container.RegisterInstance(typeof(ObservableCollection<IDbUser>), new ObservableCollection<IDbUser>(), "UserList");
            player.Container.RegisterInstance(typeof(ObservableCollection<IDbUser>), new ObservableCollection<IDbUser>(), "ManageUserList");
            player.Cloud.Write("soap/students.xml", "<Students>" +
                "<Student><StudentNumber>E1</StudentNumber><FirstName>Bo</FirstName><LastName>Ng</LastName><Worksite>North & South</Worksite></Student>" +
                "<Student><StudentNumber>E2</StudentNumber><FirstName>Cy</FirstName><LastName>Ho</LastName><Worksite>North &amp; South</Worksite></Student></Students>");
            return player;
        }

        /// <summary>
        /// With the right password both served learners are stored. With a wrong one nothing is
        /// stored and both lists stay empty, while GetUsers still returns normally.
        /// </summary>
        [Theory]
        [InlineData(PlayerCloud.Password, true)]
        [InlineData("wrong", false)]
        public async Task Worksite_learners_are_downloaded_into_the_database_and_the_user_lists(string password, bool served)
        {
            await using var player = await LearnersPlayer(password);

            // A refusal is logged and the download returns, as the kiosk sign-out expects.
            player.Get<IDownloadUsers>().GetUsers();

            var stored = player.Get<IStudentRepository>().GetStudents().OrderBy(s => s.StudentNumber).ToList();
            Assert.Equal(served ? new[] { "E1", "E2" } : new string[0], stored.Select(s => s.StudentNumber));
            Assert.All(stored, s => Assert.Equal("North & South", s.Worksite));
            // Each named list must hold as many entries as the repository, so the download fills
            // "UserList" and "ManageUserList" as well as the database.
            Assert.Equal(stored.Count, player.Container.Resolve<ObservableCollection<IDbUser>>("UserList").Count);
            Assert.Equal(stored.Count, player.Container.Resolve<ObservableCollection<IDbUser>>("ManageUserList").Count);
        }

        [Fact]
        public async Task A_manager_whose_id_holds_an_ampersand_downloads_the_worksite_learners()
        {
            await using var player = await LearnersPlayer(PlayerCloud.Password);
            // The user id is changed after LearnersPlayer has already refreshed the settings. The
            // refresh is therefore repeated so the ampersand id is the one that is sent.
            player.Config.Values["//webservices//userid"] = "north&south.manager";
            // The doubled braces in this interpolated string produce literal JSON braces. The
            // account pairs the new user id with the valid password, so the server accepts this
            // manager.
            player.Cloud.Write("accounts.json", $"[{{\"username\":\"north&south.manager\",\"password\":\"{PlayerCloud.Password}\"}}]");
            new LmsAdminRefreshSimpleSoap().RefreshLmsSettings(player.Container);

            player.Get<IDownloadUsers>().GetUsers();

            Assert.Equal(new[] { "E1", "E2" }, player.Get<IStudentRepository>().GetStudents().Select(s => s.StudentNumber).Order());
        }

        [Fact]
        public async Task The_stored_facilitator_stays_marked_after_a_learners_download()
        {
            // E2 is stored before the download and marked as a facilitator. Single throws unless
            // exactly one user is in the database at that point.
            await using var player = await LearnersPlayer(PlayerCloud.Password);
            player.Get<IStudentRepository>().AddStudent(new Student { StudentNumber = "E2", FirstName = "Cy", LastName = "Ho", New = 0 });
            player.Container.Resolve<IDbUser>("DBuser").GetUsersFromDB().Single().UpdateFacilitatorEnrollment(true);

            player.Get<IDownloadUsers>().GetUsers();

            // After the download, E2 keeps IsFacilitator true and the newly added E1 is false. The
            // download must therefore keep existing rows rather than rebuild them unmarked.
            Assert.Equal(new[] { ("E1", false), ("E2", true) }, player.Container.Resolve<ObservableCollection<IDbUser>>("UserList")
                .Select(u => (u.StudentNumber, u.IsFacilitator)).OrderBy(u => u.StudentNumber));
        }

        [Fact]
        public async Task The_machine_analytics_are_posted_as_an_event_log()
        {
            await using var player = await WebservicePlayer.StartAsync();

            // This runs on the player's default settings with no extra setup. Assert.Single then
            // requires exactly one posted log.
            player.Get<IUploadEventLogs>().Upload();

            var log = Assert.Single(JsonNode.Parse(player.Cloud.Read("event_logs.json")).AsArray());
            Assert.Equal("player", (string)log["product"]);
            Assert.Equal(Environment.MachineName, (string)log["details"]["machine name"]);
        }

        /// <summary>
        /// The installed version starts at 3.1.0 and the server offers 3.2.0. With a matching
        /// digest, 3.2.0 is returned, saved to config and unpacked into COURSEPLAYER. On a mismatch
        /// all three stay as they were.
        /// </summary>
        [Theory]
        [InlineData(true, "3.2.0")]
        [InlineData(false, "3.1.0")]
        public async Task Content_player_of_a_newer_version_is_installed_when_its_md5_matches(bool md5Matches, string installed)
        {
            await using var player = await WebservicePlayer.StartAsync();
            player.Config.Values["//training_module//course_player_version"] = "3.1.0";
            // The configured update address ends in updates/Player/, while the files are written
            // under updates/ContentPlayer/. The test expects the download to find them there.
            player.Cloud.Write("configs.json", $"[{{\"id\":\"PLAYER_AUTO_UPDATE_URL\",\"category\":\"player\",\"value\":\"{player.Cloud.Server.BaseUrl}updates/Player/\"}}]");
            player.Cloud.Write("updates/ContentPlayer/Version.txt", "3.2.0\n");
            var zip = ZipTests.MakeZip(Path.Combine(player.Cloud.Data, "updates", "ContentPlayer", "ContentPlayer.zip"), false, ("index.html", "<html>3.2.0</html>"));
            // The digest is taken from the zip bytes actually written and rendered as lowercase
            // hex, which is the form the .md5 file must hold to match.
            var md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(zip))).ToLowerInvariant();
            // In the mismatch row the .md5 file holds a value other than this zip's digest, so the
            // download has to be rejected.
            player.Cloud.Write("updates/ContentPlayer/ContentPlayer.zip.md5", md5Matches ? md5 : new string('0', 32));

            Assert.Equal(installed, player.Get<IDownloadContentPlayer>().GetContentPlayer());

            Assert.Equal(installed, player.Config.getConfigValue("//training_module//course_player_version"));
            Assert.Equal(md5Matches, File.Exists(Path.Combine(player.DataLocation, "COURSEPLAYER", "index.html")));
        }

        /// <summary>A training record as the player writes it, named by its DateTimestamp.</summary>
        private static XElement Record(string dateTimestamp) =>
            new XElement("TrainingRecord", new XElement("QuatetroModule", new XElement("CourseCode", "UABC")),
                new XElement("DateTimestamp", dateTimestamp), new XElement("StartTime", dateTimestamp));

        /// <summary>
        /// The polled command asks for records from 01-01-2024 to 31-01-2024 in day-month-year
        /// order. Of the three archived records, the March one lies outside the range. The 31
        /// January 09:00 record shows the end day counts in full, and it is resent only when the
        /// server does not already hold it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Polled_resend_command_puts_the_archived_records_the_server_lacks_back_for_upload(bool lastDayHeld)
        {
            await using var player = await WebservicePlayer.StartAsync();
            player.Cloud.Write("soap/poll.xml", "<Commands><item><id>41</id><command>RESENDTRS</command>" +
                "<parms>max=5;startDateTime=01-01-2024;endDateTime=31-01-2024</parms></item></Commands>");
            if (lastDayHeld) player.Cloud.Write("soap/training_records/held.xml", Record("2024-01-31 09:00:00").ToString());
            var archive = Path.Combine(player.DataLocation, "QUATETRO_ARCHIVE");
            // Archived files carry the ARas prefix before the timestamp name. Records put back for
            // upload appear in QUATETRO_DATA without that prefix.
            Record("2024-01-31 09:00:00").Save(Path.Combine(archive, "ARas20240131091500.xml"));
            Record("2024-01-06 10:00:00").Save(Path.Combine(archive, "ARas20240106101500.xml"));
            Record("2024-03-01 10:00:00").Save(Path.Combine(archive, "ARas20240301101500.xml"));

            new WebservicePoll(player.Container).GetPollCommands();

            Assert.Equal(lastDayHeld ? new[] { "20240106101500.xml" } : new[] { "20240106101500.xml", "20240131091500.xml" },
                Directory.GetFiles(Path.Combine(player.DataLocation, "QUATETRO_DATA")).Select(Path.GetFileName).Order());
            // The job reports back on command 41 with success and complete both true, whether or
            // not the server already held a record.
            var result = XElement.Load(Directory.GetFiles(Path.Combine(player.Cloud.Data, "soap", "report_results")).Single());
            Assert.Equal(("41", "true", "true"), ((string)result.Element("id"), (string)result.Element("success"), (string)result.Element("complete")));
        }

        /// <summary>
        /// Each record in QUATETRO_DATA is uploaded. When accepted, it leaves that folder, appears
        /// in QUATETRO_ARCHIVE with the ARas prefix, and the uploaded-records count in config
        /// becomes "2". When refused, both files stay, nothing is archived and the count stays
        /// empty.
        /// </summary>
        [Theory]
        [InlineData(PlayerCloud.Password, true)]
        [InlineData("wrong", false)]
        public async Task Training_records_are_uploaded_one_by_one_and_archived_once_the_server_accepts_them(string password, bool accepted)
        {
            await using var player = await WebservicePlayer.StartAsync();
            player.Settings(player.Cloud.Host + SoapEndpoints.Path, player.Cloud.Host + "/", password);
            new LmsAdminRefreshSimpleSoap().RefreshLmsSettings(player.Container);
            // RegisterTypes and then OnInitialized run in Prism's module order, so
            // ITrainingRecordUpload and whatever the module sets up at start are in place before
            // the upload.
            var module = new TrainingRecordModule();
            module.RegisterTypes(player.Container);
            module.OnInitialized(player.Container);
            var records = Path.Combine(player.DataLocation, "QUATETRO_DATA");
            Record("2024-01-05 09:00:00").Save(Path.Combine(records, "20240105091500.xml"));
            Record("2024-01-06 10:00:00").Save(Path.Combine(records, "20240106101500.xml"));

            player.Get<ITrainingRecordUpload>().UploadTRs();

            var stored = Path.Combine(player.Cloud.Data, "soap", "training_records");
            // The server's folder does not exist when nothing was accepted, so it is read as
            // empty. Records are matched by their DateTimestamp rather than by file name.
            Assert.Equal(accepted ? new[] { "2024-01-05 09:00:00", "2024-01-06 10:00:00" } : new string[0],
                (Directory.Exists(stored) ? Directory.GetFiles(stored) : new string[0]).Select(f => (string)XElement.Load(f).Element("DateTimestamp")).OrderBy(t => t));
            Assert.Equal(accepted ? 0 : 2, Directory.GetFiles(records).Length);
            Assert.Equal(accepted ? new[] { "ARas20240105091500.xml", "ARas20240106101500.xml" } : new string[0],
                Directory.GetFiles(Path.Combine(player.DataLocation, "QUATETRO_ARCHIVE")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(accepted ? "2" : "", player.Config.getConfigValue("//training_module//no_of_records_uploaded"));
        }

        /// <summary>
        /// Builds one course entry as the server lists it. Doubled braces escape literal JSON
        /// braces, and company_specific is false only for the "alchemy" type. Every course shares
        /// parent 3, whose single category "Warehouse" becomes the course's Category.
        /// </summary>
        private static string Course(string code, string type, string file, string hash) =>
            $"{{\"id\":1,\"code\":\"{code}\",\"version\":\"2.0\",\"name\":\"{code} course\",\"locale\":\"en-US\",\"type\":\"{type}\"," +
            $"\"company_specific\":{(type == "alchemy" ? "false" : "true")},\"estimated_duration\":30,\"passing_percent\":80," +
            $"\"media\":{{\"id\":9,\"name\":\"{file}\",\"size\":1024,\"hash\":\"{hash}\",\"url\":\"https://127.0.0.1/media/{file}\",\"upload_date\":\"2024-02-01T00:00:00\"}}," +
            "\"parent\":{\"id\":3,\"code\":\"P3\",\"name\":\"Safety\",\"categories\":[{\"id\":5,\"name\":\"Warehouse\"}],\"translated_names\":[]}}";

        /// <summary>
        /// Collects what the registrar and menu doubles are called with, so a test can count
        /// registrations and menu reloads.
        /// </summary>
        private sealed class Registrations
        {
            public List<string> Registered { get; } = new();
            /// <summary>
            /// Incremented by the ReloadCourseMenuTrees delegate each time that call reaches the
            /// "TreeBuilding" double.
            /// </summary>
            public int MenuReloads;
        }

        /// <summary>
        /// The course list's services from modules that need WPF here (menus, course configs, the download queue)
        /// are recording doubles.
        /// </summary>
        private static Registrations CourseListServices(WebservicePlayer player)
        {
            var calls = new Registrations();
            var c = player.Container;
            // One delegate serves all three registrars, so Registered gathers their names in call
            // order. It treats the first argument as a sequence of strings and gives null as the
            // call's result.
            Func<object[], object> register = args => { calls.Registered.AddRange((IEnumerable<string>)args[0]); return null; };
            c.RegisterInstance(typeof(IPlaybookCourseRegistrar), Double<IPlaybookCourseRegistrar>.With(("UpdateCourseRegistrations", register)));
            c.RegisterInstance(typeof(ICreatorCourseRegistrar), Double<ICreatorCourseRegistrar>.With(("UpdateCourseRegistrations", register)));
            c.RegisterInstance(typeof(IAlchemyCourseRegistrar), Double<IAlchemyCourseRegistrar>.With(("UpdateCourseRegistrations", register)));
            c.RegisterInstance(typeof(ILibraryMenu), Double<ILibraryMenu>.With());
            c.RegisterInstance(typeof(IMenuTreeBuilding), Double<IMenuTreeBuilding>.With(("ReloadCourseMenuTrees", _ => calls.MenuReloads++)), "TreeBuilding");
            c.RegisterInstance(typeof(ICourseConfigsXML), Double<ICourseConfigsXML>.With());
            c.RegisterInstance(typeof(IAutomaticCourseUpdates), Double<IAutomaticCourseUpdates>.With());
            c.RegisterInstance(typeof(ObservableCollection<IMenuCourseItem>), new ObservableCollection<IMenuCourseItem>(), "MenuCourseList");
            c.RegisterInstance(typeof(ObservableCollection<IMenuCourseItem>), new ObservableCollection<IMenuCourseItem>(), "CoursesEnrolledList");
            c.RegisterInstance(typeof(ObservableCollection<IDbUser>), new ObservableCollection<IDbUser>(), "UsersEnrolledList");
            // Every side list starts as an empty array, and a test overwrites only the one it
            // needs afterwards. courses.json is left unwritten, so each test decides whether the
            // course list is served.
            foreach (var list in new[] { "parent_courses", "categories", "tests", "evaluations", "learning_plans" })
                player.Cloud.Write(list + ".json", "[]");
            player.Cloud.Write("worksites.json", "[{\"id\":7,\"name\":\"North Plant\"}]");
            return calls;
        }

        /// <summary>
        /// Three course types are served. Only the .scb file is already in ClientMediaLocation, so
        /// LOTO:en is the only course marked downloaded. All three still appear in
        /// "CoursesToDownload", carrying their URL, hash and parent category.
        /// </summary>
        [Fact]
        public async Task Course_list_is_stored_and_its_files_listed_with_those_already_on_disk_downloaded()
        {
            await using var player = await WebservicePlayer.StartAsync();
            var calls = CourseListServices(player);
            player.Cloud.Write("parent_courses.json", "[{\"id\":3,\"code\":\"P3\",\"name\":\"Safety\",\"translated_names\":[]}]");
            player.Cloud.Write("categories.json", "[{\"id\":5,\"name\":\"Warehouse\",\"order\":1,\"translated_names\":[]}]");
            player.Cloud.Write("courses.json", "[" + Course("UABC-en-US", "alchemy", "UABC-en-US.zip", "a1") + "," +
                Course("LOTO:en", "scb", "LOTO_2.0_en-US.scb", "b2") + "," + Course("CR7", "creator", "CR7.zip", "c3") + "]");
            File.WriteAllText(Path.Combine(player.Registry.ClientMediaLocation, "LOTO_2.0_en-US.scb"), "playbook");

            Assert.True(player.Get<IDownloadCourses>().GetCourses());

            Assert.Equal(new[] { "CR7", "LOTO:en", "UABC-en-US" }, player.Get<ICourseRepository>().GetAllCourseIds().OrderBy(id => id));
            var files = player.Container.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").ToDictionary(c => c.CourseID);
            Assert.Equal(new[] { "CR7", "LOTO:en", "UABC-en-US" }, files.Keys.OrderBy(id => id));
            Assert.Equal(("https://127.0.0.1/media/UABC-en-US.zip", "a1", "Warehouse"), (files["UABC-en-US"].Url, files["UABC-en-US"].FileHash, files["UABC-en-US"].Category));
            Assert.Equal(new[] { false, true, false }, new[] { "CR7", "LOTO:en", "UABC-en-US" }.Select(id => files[id].FileDownloaded));
            Assert.Equal(new[] { "LOTO:en" }, player.Get<ICourseRepository>().GetDownloadedCourses().Select(c => c.CourseID));
            // Nine names are registered across the three registrars' calls, and the menu trees
            // reload exactly once after a successful store.
            Assert.Equal(9, calls.Registered.Count);
            Assert.Equal(1, calls.MenuReloads);
        }

        /// <summary>
        /// A wrong password returns false and leaves OLD stored, with no menu reload. With the
        /// right password and no courses.json served, GetCourses returns true, the stored course
        /// list ends empty and the menus reload once. In both rows nothing is queued for download.
        /// </summary>
        [Theory]
        [InlineData("wrong", "[{\"id\":1,\"code\":\"UABC-en-US\"}]")]
        [InlineData(PlayerCloud.Password, null)]
        public async Task Course_list_refused_or_not_served_changes_nothing(string password, string courses)
        {
            await using var player = await WebservicePlayer.StartAsync();
            var calls = CourseListServices(player);
            player.Settings(player.Cloud.Host + "/none", player.Cloud.Host + "/", password);
            if (courses != null) player.Cloud.Write("courses.json", courses);
            player.Get<ICourseRepository>().AddCoursesIncludeFiles(new[] { new Course { CourseID = "OLD", Type = "scb", Name = "Old", ParentID = 1 } });
            var before = player.Get<ICourseRepository>().GetAllCourseIds().ToList();

            var served = player.Get<IDownloadCourses>().GetCourses();

            Assert.Equal(courses == null, served);
            Assert.Equal(courses == null ? new List<string>() : before, player.Get<ICourseRepository>().GetAllCourseIds().ToList());
            Assert.Empty(player.Container.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload"));
            Assert.Equal(courses == null ? 1 : 0, calls.MenuReloads);
        }

        /// <summary>
        /// Each row replaces one list with an entry missing fields the other tests' data carry,
        /// such as a parent, requirements or translated_names, or with a question section that
        /// holds no questions. GetCourses must return false and leave the menus untouched.
        /// </summary>
        [Theory]
        [InlineData("courses.json", "[{\"id\":1,\"code\":\"UABC-en-US\",\"name\":\"No parent\",\"type\":\"alchemy\"}]")]
        [InlineData("learning_plans.json", "[{\"id\":4,\"code\":\"LP4\",\"name\":\"No requirements\",\"translated_names\":[]}]")]
        [InlineData("parent_courses.json", "[{\"id\":3,\"code\":\"P3\",\"name\":\"No translations\"}]")]
        [InlineData("tests.json", "[{\"id\":5,\"passing_percent\":80,\"question_sections\":[{\"questions\":[]}]}]")]
        [InlineData("evaluations.json", "[{\"id\":6,\"question_sections\":[{\"questions\":[]}]}]")]
        public async Task Course_list_that_cannot_be_stored_is_reported_as_failed(string list, string content)
        {
            await using var player = await WebservicePlayer.StartAsync();
            var calls = CourseListServices(player);
            player.Cloud.Write(list, content);

            Assert.False(player.Get<IDownloadCourses>().GetCourses());
            Assert.Equal(0, calls.MenuReloads);
        }

        [Theory]
        [InlineData("updates/ContentPlayer/Version.txt", "3.2.0", null)]
        [InlineData("updates/missing.zip", null, typeof(System.Net.Http.HttpRequestException))]
        public async Task Course_file_is_downloaded_with_its_progress_or_its_error(string path, string content, Type error)
        {
            await using var player = await WebservicePlayer.StartAsync();
            // This is written without a trailing newline, so the success row can compare the
            // downloaded text with "3.2.0" exactly.
            player.Cloud.Write("updates/ContentPlayer/Version.txt", "3.2.0");
            var downloader = new HttpClientDownloader();
            // DownloadFileAsync is not awaited, so the completion event feeds this source.
            // SetResult throws if the event fires a second time, which would fail the test as
            // well.
            var completed = new TaskCompletionSource<DownloadCompletedEvent>();
            var progress = new List<int>();
            downloader.DownloadProgressChanged += (_, e) => progress.Add(e.ProgressPercentage);
            downloader.DownloadCompleted += (_, e) => completed.SetResult(e);
            var target = Path.Combine(player.DataLocation, "download.tmp");

            downloader.DownloadFileAsync(new Uri(player.Cloud.Server.BaseUrl + path), target);
            // WaitAsync throws a TimeoutException if no completion arrives within 30 seconds.
            var result = await completed.Task.WaitAsync(TimeSpan.FromSeconds(30));

            // A missing file surfaces as an HttpRequestException in the event's Error and is not
            // thrown. The error row writes no target file and never reports 100 percent.
            Assert.Equal(error, result.Error?.GetType());
            Assert.False(result.Cancelled || downloader.IsBusy);
            Assert.Equal(content, File.Exists(target) ? File.ReadAllText(target) : null);
            // Intermediate percentages are ignored. Only whether 100 was reached is compared.
            Assert.Equal(content == null ? new int[0] : new[] { 100 }, progress.Distinct().Where(p => p == 100));
        }

        [Fact]
        public async Task A_proxy_asking_for_credentials_is_told_apart_from_an_unreachable_server()
        {
            await using var player = await WebservicePlayer.StartAsync();
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
            // the proxy is configured.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            _ = Task.Run(async () =>
            {
                // Up to four connections are accepted. Each reads one request buffer, gets a 407
                // answer with a Basic challenge, and is then closed.
                for (var i = 0; i < 4; i++)
                {
                    using var client = await proxy.AcceptTcpClientAsync();
                    var stream = client.GetStream();
                    await stream.ReadAsync(new byte[4096]);
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"office\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                }
            });
            player.Config.Values["//webservices//proxy"] = "127.0.0.1";
            player.Config.Values["//webservices//proxy_port"] = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
            // The proxy host and port are set in config first, so the refresh makes the
            // connectivity check go through this listener.
            new LmsAdminRefreshSimpleSoap().RefreshLmsSettings(player.Container);
            // The status view model needs this command to be resolvable, so an empty double is
            // registered for it.
            player.Container.RegisterInstance(typeof(IFacilitatorLoginSetupViewCommand), Double<IFacilitatorLoginSetupViewCommand>.With());
            var status = (WebserviceWeldaRexStatusViewModel)player.Get<IWebserviceWeldaRexStatusViewModel>();

            // The check fails because every request through the proxy gets a 407.
            Assert.False(status.CheckNetConnectivity());

            // What opens the proxy sign-in.
            Assert.Equal((false, true), (status.isProxyConnected, status.isRemoteServer));
            // Stopping the listener ends the background accept loop, which is not awaited.
            proxy.Stop();
        }

        [Fact]
        public async Task Server_is_reachable_only_at_its_configured_address()
        {
            await using var player = await WebservicePlayer.StartAsync();
            // The connection is resolved while the server is running, and the same instance is
            // checked again after the server is disposed.
            var connection = player.Get<INetConnection>();
            Assert.True(connection.CheckNetConnectivity());

            // Disposing the server closes its address, so the second check must report no
            // connectivity.
            await player.Cloud.Server.DisposeAsync();

            Assert.False(connection.CheckNetConnectivity());
        }
    }
}
