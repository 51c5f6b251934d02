/*
 * Builds a player setup for webservice tests: PlayerCloud starts a local cloud server over a temp
 * data folder holding a certificate and one account, and WebservicePlayer adds a SQLite database,
 * temp folders, in-memory settings pointing at that server and a Unity container of services.
 * StartAsync needs this order: the cloud first, because the settings need its host; then folders
 * and settings; then the instance registrations; then ContainerLocator is set, and the webservice
 * module registers its types last. Double<T> makes interface proxies whose members return a
 * default or a given function's result. Disposal stops the server, then disposes the database,
 * then deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Alchemy.Logging;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Algorithm.Model;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using BriraTix.MessageFile.Module;
using BriraTix.Tests.Core;
using BriraTix.Tests.Data;
using BriraTix.Tests.Libs;
using BriraTix.Webservice.Module;
using BriraTix.XmlLinq.Model;
using BriraTix.Zip.Module;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using VendorCloud;
using VendorCloud.Endpoints;

namespace BriraTix.Tests.Webservice
{
    /// <summary>
    /// The vendor cloud stand-in holding the player's account, served with the certificate this machine trusts
    /// (stubs/VendorCloud/trust-certificate, which .ci/run runs; run here when it has not been).
    /// </summary>
    internal sealed class PlayerCloud : IAsyncDisposable
    {
        /// <summary>
        /// The one account written to accounts.json; the settings use the same id and password.
        /// </summary>
        public const string UserId = "north.manager";
        public const string Password = "s3cret";
        private readonly TempFolder _folder = new();

        public VendorCloudServer Server { get; private set; }
        public string Data => _folder.Combine("cloud");
        public string Host => new Uri(Server.BaseUrl).Authority;

        public static async Task<PlayerCloud> StartAsync()
        {
            var cloud = new PlayerCloud();
            // The environment variable overrides the folder; otherwise the certificates are read
            // from the user's profile.
            string certificates = Environment.GetEnvironmentVariable("VENDORCLOUD_CERTS")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vendorcloud");
            // When the certificate is absent, walks up from the test binaries to the folder
            // holding the solution file, runs the trust script with bash and waits for it to exit.
            if (!File.Exists(Path.Combine(certificates, ".vendorcloud.pfx")))
            {
                var root = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(root.FullName, "BriraTix.slnx"))) root = root.Parent;
                Process.Start("bash", Path.Combine(root.FullName, "stubs", "VendorCloud", "trust-certificate")).WaitForExit();
            }
            Directory.CreateDirectory(cloud.Data);
            // Copies both certificate files into the data folder, because the server is started
            // over that folder.
            foreach (var file in new[] { ".vendorcloud.pfx", ".vendorcloud.crt" })
                File.Copy(Path.Combine(certificates, file), Path.Combine(cloud.Data, file));
            cloud.Write("accounts.json", $"[{{\"username\":\"{UserId}\",\"password\":\"{Password}\"}}]");
            // Starts only after the certificates and accounts are written, so the server sees them
            // when it starts.
            cloud.Server = await VendorCloudServer.StartAsync(cloud.Data);
            return cloud;
        }

        /// <summary>
        /// Creates any parent folders first and returns the full path written.
        /// </summary>
        public string Write(string relativePath, string text)
        {
            var file = Path.Combine(Data, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public string Read(string relativePath) => File.ReadAllText(Path.Combine(Data, relativePath));

        public async ValueTask DisposeAsync()
        {
            // Server is null when StartAsync failed before starting it; the temp folder is deleted
            // either way.
            if (Server != null) await Server.DisposeAsync();
            _folder.Dispose();
        }
    }

    /// <summary>
    /// The player as far as the webservice jobs reach: its settings pointed at the stand-in, its database on a
    /// SQLite file, its folders in a temp folder, and the webservice module's registrations over the services the
    /// other modules register. The sign-in session and the settings password decoding belong to modules whose
    /// classes are not here: plain doubles stand for them (no manager signed in; the password kept as typed).
    /// </summary>
    internal sealed class WebservicePlayer : IAsyncDisposable
    {
        private readonly TempFolder _folder = new();

        public PlayerCloud Cloud { get; private set; }
        /// <summary>
        /// The database is created with the object, and the container comes from it, so
        /// registrations below go into the database's container.
        /// </summary>
        public PlayerDatabase Db { get; } = new PlayerDatabase(new ReversingEncryption()).Created();
        public UnityContainerExtension Container => Db.Container;
        public MemoryConfig Config { get; } = new();
        public FixedRegistry Registry { get; private set; }
        public string DataLocation => _folder.Combine("DATA");

        public T Get<T>() => Container.Resolve<T>();

        /// <summary>
        /// The REST classes log through the process-wide logger, which the Shell's logger sets up at start and which
        /// refuses calls before; here it writes beside the tests, once per run.
        /// </summary>
        static WebservicePlayer()
        {
            try
            {
                // Warn level keeps the log small; a second initialization in the same process
                // throws and is ignored.
                Logger.Initialize(Path.Combine(AppContext.BaseDirectory, "TestLogs", "AlchemyEventLog.log"), LoggingFilterLevel.Warn, null);
            }
            catch (Exception)
            {
                // Already set up by another test of this run.
            }
        }

        public static async Task<WebservicePlayer> StartAsync()
        {
            // The cloud is started first, because the settings below need its host.
            var player = new WebservicePlayer { Cloud = await PlayerCloud.StartAsync() };
            player.Registry = new FixedRegistry
            {
                DataLocation = player.DataLocation,
                ClientMediaLocation = player._folder.Combine("ClientMedia"),
                ModuleLocation = player._folder.Combine("MODULES"),
                QuatetroLocation = player._folder.Path,
                PlayerVersion = "Player 8.4.0",
                ManagerQuatetroToken = ""
            };
            // Data subfolders the webservice code writes into, created beforehand.
            foreach (var folder in new[] { "QUATETRO_DATA", "QUATETRO_ARCHIVE", "LOGS" })
                Directory.CreateDirectory(Path.Combine(player.DataLocation, folder));
            Directory.CreateDirectory(player.Registry.ClientMediaLocation);
            // The SOAP URL is host plus the endpoint path, the REST URL is host plus "/", and the
            // password is kept as typed.
            player.Settings(player.Cloud.Host + SoapEndpoints.Path, player.Cloud.Host + "/", PlayerCloud.Password);
            player.Config.xmlFileName = Path.Combine(player.DataLocation, "quatetro_specific.xml");

            var container = player.Container;
            container.RegisterInstance(typeof(IQuatetroRegistry), player.Registry);
            container.RegisterInstance(typeof(IQuatetroConfig), player.Config);
            container.RegisterInstance(typeof(IAlgorithms), new Algorithms(player.Db.Logger));
            // DecodeRC4Hash returns its first argument unchanged, so the settings password reaches
            // the server as written.
            container.RegisterInstance(typeof(IAuthenticate), Double<IAuthenticate>.With(("DecodeRC4Hash", args => args[0])));
            // With no answers, every ITokenManager member returns null or its value type's
            // default.
            container.RegisterInstance(typeof(ITokenManager), Double<ITokenManager>.With());
            container.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
            container.RegisterInstance(typeof(IXmlLinq), new XmlLinqIO(player.Db.Logger, new DisabledDataEncryptionService()));
            // Registered with a factory rather than an instance, so the service is built when
            // resolved.
            container.Register<IGatherAnalyticsService>(() => new GatherAnalyticsService(player.Db.Logger));
            container.Register(typeof(IRestService), typeof(RestService));
            container.Register(typeof(IUpdateMetadataService), typeof(UpdateMetadataService));
            new MessageFileModule().RegisterTypes(container);
            new ZipModule().RegisterTypes(container);
            // Set before the module registers, so code that resolves through ContainerLocator
            // reaches this same container.
            ContainerLocator.SetContainerExtension(() => container);
            new WebserviceModule().RegisterTypes(container);
            return player;
        }

        /// <summary>The webservice settings of quatetro_specific.xml.</summary>
        public void Settings(string url, string restUrl, string password)
        {
            // The keys are XPath-like; the locale is set under both the "//" and the "/" form so
            // either lookup finds it.
            var values = new Dictionary<string, string>
            {
                ["//webservices//url"] = url, ["//webservices//rest_url"] = restUrl, ["//webservices//location"] = "North Plant",
                ["//webservices//userid"] = PlayerCloud.UserId, ["//webservices//password"] = password,
                ["//webservices//training_records_timeout"] = "30", ["//webservices//database_sync_timeout"] = "30",
                ["//webservices//command_polling"] = "YES", ["//startup//debug"] = "NO", ["//startup//locale"] = "en-US",
                ["//startup/locale"] = "en-US"
            };
            // The indexer overwrites existing keys, so a test can call Settings again to change
            // the URL or password.
            foreach (var value in values) Config.Values[value.Key] = value.Value;
        }

        public async ValueTask DisposeAsync()
        {
            await Cloud.DisposeAsync();
            Db.Dispose();
            _folder.Dispose();
        }
    }

    /// <summary>An interface whose members answer their type's default, or what a given function returns.</summary>
    public class Double<T> : DispatchProxy
    {
        /// <summary>
        /// Keyed by method name only, so every overload of a name shares one answer.
        /// </summary>
        private Dictionary<string, Func<object[], object>> _answers;

        public static T With(params (string Member, Func<object[], object> Answer)[] answers)
        {
            // DispatchProxy.Create returns the proxy typed as T; casting through object reaches
            // the Double<T> instance behind it to fill its answers.
            var proxy = Create<T, Double<T>>();
            ((Double<T>)(object)proxy)._answers = new Dictionary<string, Func<object[], object>>();
            foreach (var (member, answer) in answers) ((Double<T>)(object)proxy)._answers[member] = answer;
            return proxy;
        }

        /// <summary>
        /// Named answers win; otherwise a value-type return gets its default instance (false for
        /// bool, 0 for int), and a void or reference return gets null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            _answers.TryGetValue(targetMethod.Name, out var answer) ? answer(args)
            : targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
    }
}
