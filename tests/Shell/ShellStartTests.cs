using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using BriraTix.Shell.Model;
using BriraTix.Tests.Core;
using BriraTix.Tests.Data;
using BriraTix.Tests.Webservice;
using Alchemy.Player.Infrastructure.Dapper;
using Microsoft.Data.Sqlite;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Xunit;

namespace BriraTix.Tests.Shell
{
    /// <summary>The player's start as far as it runs without WPF: its module catalog, the modules' registrations in
    /// that order, the user settings and the update check.</summary>
    [Collection("ContainerLocator")]
    public sealed class ShellStartTests
    {
        /// <summary>The catalog of the Shell's App.config (built beside the Shell as BriraTix.Shell.dll.config), read
        /// through the Prism stand-in's configuration section as ConfigurationModuleCatalog reads it.</summary>
        private static List<ModuleInfo> Catalog()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppContext.BaseDirectory, "BriraTix.Shell.dll.config") };
            var section = (ModulesConfigurationSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("modules");
            return section.Modules.Cast<ModuleConfigurationElement>().Select(m => new ModuleInfo(m.ModuleName, m.ModuleType, m.AssemblyFile)).ToList();
        }

        [Fact]
        public void The_catalog_names_each_module_once_and_every_module_beside_the_player()
        {
            var catalog = Catalog();
            var types = catalog.Select(m => m.LoadType()).ToList();

            Assert.All(types, t => Assert.True(typeof(IModule).IsAssignableFrom(t), t.FullName));
            Assert.Equal(catalog.Count, catalog.Select(m => m.ModuleName).Distinct().Count());
            Assert.Equal(types.Count, types.Distinct().Count());
            // A module's [Module] name, where it has one, is the name the catalog gives it.
            Assert.All(catalog.Zip(types), p => Assert.Equal(
                ((ModuleAttribute)Attribute.GetCustomAttribute(p.Second, typeof(ModuleAttribute)))?.ModuleName ?? p.First.ModuleName, p.First.ModuleName));
            // Every module beside the player (the assemblies the Shell references) is in its catalog.
            var modulesBesideThePlayer = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .Where(f => Path.GetFileName(f).StartsWith("BriraTix.") || Path.GetFileName(f).StartsWith("Alchemy."))
                .Select(f => System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(f)))
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IModule).IsAssignableFrom(t));
            Assert.Empty(modulesBesideThePlayer.Except(types));
        }

        private static (string Assembly, string Type) Split(ModuleInfo module) =>
            (module.ModuleType.Split(',')[1].Trim(), module.ModuleType.Split(',')[0].Trim());

        private static string Root()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "BriraTix.slnx"))) root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>What is registered before the modules: the framework's own types and the Shell's.</summary>
        private static HashSet<string> RegisteredBeforeTheModules()
        {
            var registered = RegistrationScan.Scan("Prism.Unity.PrismApplication", "RegisterRequiredTypes").Registered;
            registered.UnionWith(RegistrationScan.Scan("BriraTix.Shell.PlayerApplication", "RegisterTypes").Registered);
            return registered;
        }

        /// <summary>
        /// The start as PlayerApplication runs it, read from the code (WPF-bound modules too): the Shell's registrations
        /// and window, each module of the catalog registering and initializing, then the main window shown. Nothing a
        /// step builds (what it resolves or makes, the views it navigates to or puts into a region, and so on through
        /// their constructors) needs what a later module or none registers.
        /// </summary>
        [Fact]
        public void The_start_builds_nothing_that_a_later_module_registers()
        {
            var regions = Directory.GetFiles(Root(), "*.xaml", SearchOption.AllDirectories).Where(f => !f.Contains("/bin/") && !f.Contains("/obj/"))
                .Select(XDocument.Load).SelectMany(x => x.Descendants().Attributes(XName.Get("RegionManager.RegionName", "http://prismlibrary.com/"))
                    .Select(a => (View: (string)x.Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")), Region: a.Value)))
                .ToLookup(r => r.View, r => r.Region);
            var steps = new List<(string, string[], RegistrationScan.Method[])>
            {
                ("the Shell", [], [RegistrationScan.Find("Prism.Unity.PrismApplication", "RegisterRequiredTypes"),
                    RegistrationScan.Find("BriraTix.Shell.PlayerApplication", "RegisterTypes"), RegistrationScan.Find("BriraTix.Shell.PlayerApplication", "CreateShell")])
            };
            steps.AddRange(Catalog().Select(m => (m.ModuleName, new[] { Split(m).Type },
                new[] { RegistrationScan.Find(Split(m).Type, "RegisterTypes"), RegistrationScan.Find(Split(m).Type, "OnInitialized") })));
            steps.Add(("the main window", [], [RegistrationScan.Find("BriraTix.Shell.PlayerApplication", "OnInitialized")]));

            var faults = RegistrationScan.BuiltBeforeRegistered(steps, regions);

            Assert.True(faults.Count == 0, string.Join("\n", faults.Distinct()));
        }

        /// <summary>
        /// Each button of the screen runs the command its binding names: the view model's property resolves the
        /// command's interface, which the Shell or a module of the catalog registers.
        /// </summary>
        [Theory]
        [InlineData("BriraTix.ControlPanel/src/View/ControlPanelView.xaml", "BriraTix.ControlPanel.ViewModel.ControlPanelViewModel")]
        [InlineData("BriraTix.Main/src/View/MainMenuIconsView.xaml", "BriraTix.Main.ViewModel.MainViewModel")]
        [InlineData("BriraTix.Main/src/View/MainView.xaml", "BriraTix.Main.ViewModel.MainViewModel")]
        public void Every_button_of_the_screen_runs_a_command_that_is_registered(string view, string viewModel)
        {
            var registered = RegisteredBeforeTheModules();
            foreach (var module in Catalog())
            {
                registered.UnionWith(RegistrationScan.Scan(Split(module).Type, "RegisterTypes").Registered);
            }
            var bound = XDocument.Load(Path.Combine(Root(), view)).Descendants().Select(e => (string)e.Attribute("Command"))
                .Where(c => c != null).Select(c => c.Replace("{Binding", "").Trim(' ', '}')).ToList();

            Assert.NotEmpty(bound);
            Assert.All(bound, property =>
            {
                var commands = RegistrationScan.Scan(viewModel, "get_" + property).Resolved;
                Assert.True(commands.Count == 1 && registered.IsSupersetOf(commands), property + ": " + string.Join(", ", commands));
            });
        }

        private static readonly string[] Wpf = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };

        /// <summary>
        /// Each module's RegisterTypes run in catalog order against the application's container, holding what the
        /// Shell registers before the modules. A module whose registrations name views (WPF) cannot run here, nor can
        /// one that resolves what only such a module registers; the configuration is registered as SisConfigModule
        /// registers it (its QuatetroConfig holds a WPF message box).
        /// </summary>
        [Fact]
        public void The_modules_that_touch_no_WPF_type_register_against_the_real_container()
        {
            // The player finds its data folder and database through the registry's DataPath; off Windows that is
            // its default, a folder of the working folder.
            var dataFolder = new GetRegistry(null).DataLocation;
            Directory.CreateDirectory(dataFolder);
            try
            {
                using var database = new PlayerDatabase(new ReversingEncryption());
                var container = database.Container;
                container.Register<IDatabaseConnectionProvider>(() => new SqliteConnectionProvider(new DynamicDatabaseConnection().ConnectionString));
                database.Created();
                ContainerLocator.SetContainerExtension(() => container);
                container.RegisterSingleton<IEventAggregator, EventAggregator>();
                container.RegisterInstance<IAppState>(new AppState());
                container.RegisterInstance<IQuatetroRegistry>(new FixedRegistry { DataLocation = dataFolder, PlayerVersion = "8.4.0" });
                var config = new MemoryConfig { xmlFileName = Path.Combine(dataFolder, "quatetro_specific.xml"), DBConnectionString_OS = new DynamicDatabaseConnection().ConnectionString };
                config.Values["//webservices//training_records_timeout"] = config.Values["//webservices//database_sync_timeout"] = "30";

                var notRegistered = new HashSet<string>();
                var ran = new List<string>();
                foreach (var module in Catalog())
                {
                    var scan = RegistrationScan.Scan(Split(module).Type, "RegisterTypes");
                    if (module.ModuleName == "SisConfigModule")
                    {
                        container.RegisterInstance<IQuatetroConfig>(config);
                        continue;
                    }
                    if (scan.Resolved.Overlaps(notRegistered))
                    {
                        notRegistered.UnionWith(scan.Registered);
                        continue;
                    }
                    var instance = (IModule)container.Resolve(module.LoadType());
                    var exception = Record.Exception(() => instance.RegisterTypes(container));
                    if (exception is FileNotFoundException { FileName: var file } && Wpf.Any(file.StartsWith))
                    {
                        notRegistered.UnionWith(scan.Registered);
                        continue;
                    }
                    Assert.True(exception == null, $"{module.ModuleName}: {exception}");
                    ran.Add(module.ModuleName);
                }

                Assert.Subset(ran.ToHashSet(), new HashSet<string> { "MessageFileModule", "XmlLinqModule", "AlgorithmModule", "ZipModule", "TrainingRecordModule", "HelpModule" });
                // What the Shell's own classes resolve at start is there.
                Assert.NotNull(container.Resolve<IMessages>());
                Assert.NotNull(container.Resolve<IViewHelpCommand>());
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                Directory.Delete(dataFolder, true);
            }
        }

        [Fact]
        public void User_settings_are_saved_to_the_users_settings_file_at_once()
        {
            var file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            var created = ExistingAncestor(file);
            try
            {
                var settings = new UserSettings();
                settings.SetLoginLocale("fr-CA");
                settings.SetExpanderState(true);
                settings.SetPlShowAdvancedState(true);

                var saved = XDocument.Load(file).Descendants("setting").ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Element("value"));
                Assert.Equal("fr-CA", saved["LoginLocale"]);
                Assert.Equal("True", saved["Expender"]);
                Assert.Equal("True", saved["Pl_ShowAdvanced"]);
                Assert.True(settings.GetExpanderState() && settings.GetPlShowAdvancedState() && !settings.GetIsLanguageChanged());
            }
            finally
            {
                // Only the folders this test made go again.
                var madeTop = Path.GetDirectoryName(file);
                while (madeTop != null && Path.GetDirectoryName(madeTop) != created) madeTop = Path.GetDirectoryName(madeTop);
                if (madeTop != null && Directory.Exists(madeTop)) Directory.Delete(madeTop, true);
                else if (File.Exists(file)) File.Delete(file);
            }
        }

        private static string ExistingAncestor(string path)
        {
            var dir = Path.GetDirectoryName(path);
            while (!Directory.Exists(dir)) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// The update check the home view starts: with a later player on the update host (the PLAYER_AUTO_UPDATE_URL
        /// tunable), its release notes and version are fetched into the pending Player folder and the views are told;
        /// release notes that fail their md5, or no update host, tell nothing.
        /// </summary>
        [Theory]
        [InlineData("9.1.0", true, true)]
        [InlineData("9.1.0", false, false)]
        [InlineData("8.4.0", true, false)]
        [InlineData(null, true, false)]
        public async Task The_update_check_tells_the_views_of_a_later_player_once_its_release_notes_are_in(string served, bool md5Matches, bool told)
        {
            const string notes = "<whatsnew><en-us>Hello</en-us><en-us>New</en-us><en-us>Features</en-us></whatsnew>";
            var md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(md5Matches ? notes : notes + " "))).ToLowerInvariant();
            await using var host = await PlayerCloud.StartAsync();
            if (served != null) host.Write("updates/Player/Version.txt", served);
            host.Write("updates/Player/WhatsNew.xml", notes);
            host.Write("updates/Player/WhatsNew.xml.md5", md5);
            var pending = Path.Combine(DownloadService.PENDING_PATH, "Player");
            if (Directory.Exists(DownloadService.PENDING_PATH)) Directory.Delete(DownloadService.PENDING_PATH, true);
            try
            {
                var logger = new RecordingLogger();
                var rest = new TunableRestService();
                if (served != null) rest.Tunables[UpdateMetadataService.PLAYER_AUTO_UPDATE_URL] = host.Server.BaseUrl + "updates/Player";
                var downloads = new DownloadService(logger);
                var config = new MemoryConfig();
                var events = new EventAggregator();
                var toldViews = false;
                events.GetEvent<UpdateAvailableEvent>().Subscribe(available => toldViews = available);
                var task = new UpdaterTask(new UpdateMetadataService(rest, config),
                    new BlackboxUpdateWorker(logger, downloads, new BlackboxVersionService(downloads)),
                    new PlayerUpdateWorker(logger, downloads, new PlayerVersionService(downloads, new FixedRegistry { PlayerVersion = "8.4.0" })),
                    events, config, logger);

                task.Start(true);

                Assert.True(SpinWait.SpinUntil(() => !task.IsRunning, TimeSpan.FromSeconds(30)));
                Assert.True(config.BlackboxWillTriggerRestart);
                Assert.Equal(told, toldViews);
                if (told)
                {
                    Assert.Equal(served, File.ReadAllText(Path.Combine(pending, "Version.txt")));
                    Assert.Equal(notes, File.ReadAllText(Path.Combine(pending, "WhatsNew.xml")));
                }
            }
            finally
            {
                if (Directory.Exists(DownloadService.PENDING_PATH)) Directory.Delete(DownloadService.PENDING_PATH, true);
            }
        }
    }
}
