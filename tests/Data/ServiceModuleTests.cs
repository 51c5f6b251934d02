/*
 * Builds the application's services the way their Prism modules register them, in a Unity
 * container that the constructor also installs as ContainerLocator's container. Each test gets a
 * fresh temp folder, a logger that records events and a fresh container, because xUnit creates a
 * new instance of the class for every test. Config tests work on a quatetro_specific.xml written
 * to the folder, then read the saved file back from disk. The other tests register what a module
 * needs before they resolve from the container, since resolution picks up whatever is registered
 * at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Algorithm.Module;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.MessageFile.Module;
using BriraTix.SisConfig.Model;
using BriraTix.Tests.Libs;
using BriraTix.XmlLinq.Module;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace BriraTix.Tests.Data
{
    /// <summary>Tests that set the application's container (ContainerLocator) run alone.</summary>
    [CollectionDefinition("ContainerLocator", DisableParallelization = true)]
    public sealed class ContainerLocatorCollection
    {
    }

    /// <summary>The configuration file, message, algorithm and XML services as their modules register them.</summary>
    [Collection("ContainerLocator")]
    public sealed class ServiceModuleTests : IDisposable
    {
        /// <summary>
        /// The empty `&lt;empty&gt;` element and the empty `&lt;lang&gt;` are deliberate. One is
        /// filled in by an update, and the child-list read must skip the other, so the languages
        /// come back as "en-US,es-MX".
        /// </summary>
        private const string ConfigXml = @"<quatetro>
  <startup><locale>fr-CA</locale><empty></empty></startup>
  <training_module><clicker_rfchannel>12</clicker_rfchannel></training_module>
  <webservices><url>http://127.0.0.1/ws</url></webservices>
  <languages><lang>en-US</lang><lang></lang><lang>es-MX</lang></languages>
</quatetro>";

        private readonly TempFolder _folder = new();
        private readonly TestLogger _logger = new();
        private readonly UnityContainerExtension _container = new();

        /// <summary>
        /// The logger goes in first so that anything resolved later can take it as ICustomLogger.
        /// Setting ContainerLocator changes process-wide state, which is why the collection above
        /// turns off parallel runs.
        /// </summary>
        public ServiceModuleTests()
        {
            _container.RegisterInstance(typeof(ICustomLogger), _logger);
            ContainerLocator.SetContainerExtension(() => _container);
        }

        public void Dispose() => _folder.Dispose();

        /// <summary>
        /// QuatetroConfig as SisConfigModule builds it from quatetro_specific.xml. Its constructor also holds the
        /// WPF message box shown when the file is missing, which cannot load here, so the instance is made without
        /// it and given what the constructor sets: the logger, the file name and the loaded document.
        /// </summary>
        private QuatetroConfig Config(string xml = ConfigXml)
        {
            // GetUninitializedObject runs neither the constructor nor the field initializers.
            // Every field the tests touch therefore has to be assigned below, and anything left
            // out stays at its default value.
            var config = (QuatetroConfig)RuntimeHelpers.GetUninitializedObject(typeof(QuatetroConfig));
            // The private field is found by its exact name. If it is renamed, GetField returns
            // null and the SetValue call throws.
            typeof(QuatetroConfig).GetField("_customLogger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, _logger);
            config.xmlFileName = _folder.Write("quatetro_specific.xml", xml);
            config.doc = new XmlDocument();
            // Loading the file just written means later saves overwrite that same path, which
            // Saved() then reads.
            config.doc.Load(config.xmlFileName);
            return config;
        }

        /// <summary>
        /// Reads from disk, not from config.doc, so the assertions prove the change was written to
        /// the file and not only held in memory.
        /// </summary>
        private XDocument Saved() => XDocument.Load(_folder.Combine("quatetro_specific.xml"));

        [Fact]
        public void The_config_reads_values_and_child_lists_by_xpath()
        {
            var config = Config();

            Assert.Equal("fr-CA", config.getConfigValue("//startup//locale"));
            Assert.Equal("fr-CA", config.StartupLocale);
            Assert.Equal("en-US,es-MX", config.GetConfigValueOfChildNodes("//languages"));
            // A path that matches nothing and a malformed XPath both come back as "". Across these
            // five calls exactly one logged event is expected.
            Assert.Equal("", config.getConfigValue("//startup//missing"));
            Assert.Equal("", config.getConfigValue("//startup["));
            Assert.Single(_logger.Events);
        }

        [Fact]
        public void The_config_updates_values_in_place_adds_missing_ones_and_saves_the_file()
        {
            var config = Config();

            Assert.True(config.UpdateConfigValue("//training_module//clicker_rfchannel", "14"));
            Assert.True(config.UpdateConfigValue("//startup//empty", "set"));
            // The node does not exist yet, so this call has to create gbt_default_locale under
            // startup rather than fail.
            Assert.True(config.UpdateConfigValue("//startup//gbt_default_locale", "es-MX"));
            // The setter also has to reach the file: the saved document below shows locale as
            // "en-US".
            config.StartupLocale = "en-US";

            var saved = Saved().Root;
            Assert.Equal("14", saved.Element("training_module").Element("clicker_rfchannel").Value);
            Assert.Equal("set", saved.Element("startup").Element("empty").Value);
            Assert.Equal("es-MX", saved.Element("startup").Element("gbt_default_locale").Value);
            Assert.Equal("en-US", saved.Element("startup").Element("locale").Value);
        }

        [Theory]
        [InlineData("<roaming_work_sites><option>old</option></roaming_work_sites>")]
        [InlineData("")]
        public void The_config_stores_a_list_as_child_nodes_whether_or_not_its_node_exists(string existing)
        {
            // There is only one `<url>` in ConfigXml, so this either puts an existing
            // roaming_work_sites (holding "old") in front of it or leaves the document unchanged.
            var config = Config(ConfigXml.Replace("<url>", existing + "<url>"));

            Assert.True(config.UpdateConfigValueWithChildren("//webservices//roaming_work_sites", new List<string> { "W1", "W2" }, "option"));

            Assert.Equal("W1,W2", config.GetConfigValueOfChildNodes("//webservices//roaming_work_sites"));
            // Exactly W1 and W2 are expected, so an existing "old" option must be replaced, not
            // kept alongside.
            Assert.Equal(new[] { "W1", "W2" }, Saved().Root.Element("webservices").Element("roaming_work_sites").Elements("option").Select(e => e.Value));
        }

        [Fact]
        public void The_config_adds_a_node_of_options_and_replaces_them_on_the_next_add()
        {
            var config = Config();

            // The comma-separated value "W1,W2" becomes two option children.
            Assert.True(config.AddNewNode("//webservices", "roaming_work_sites", "W1,W2"));
            Assert.Equal("W1,W2", config.GetConfigValueOfChildNodes("//webservices//roaming_work_sites"));
            // A second add to the same node leaves only W3, as the saved file below shows.
            Assert.True(config.AddNewNode("//webservices", "roaming_work_sites", "W3"));
            // A parent path that matches nothing returns false instead of throwing.
            Assert.False(config.AddNewNode("//nowhere", "roaming_work_sites", "W4"));

            Assert.Equal(new[] { "W3" }, Saved().Root.Element("webservices").Element("roaming_work_sites").Elements("option").Select(e => e.Value));
        }

        [Fact]
        public void Messages_are_looked_up_in_the_configured_locale_falling_back_to_english_then_to_the_id()
        {
            // The message module takes its locale from IQuatetroConfig, so the config must be
            // registered before RegisterTypes and Resolve. Here the locale is fr-CA, which is why
            // "Cancel" comes back as "Annuler".
            _container.RegisterInstance(typeof(IQuatetroConfig), Config());
            new MessageFileModule().RegisterTypes(_container);
            var messages = _container.Resolve<IMessages>();

            // Two resolves give the same instance, so the service is registered as a single shared
            // one.
            Assert.Same(messages, _container.Resolve<IMessages>());
            Assert.Equal("Annuler", messages.getMessage("Cancel"));
            Assert.Equal("Are you sure?", messages.getMessage("AreYouSure", "en-GB"));
            // An id with no text anywhere comes back unchanged.
            Assert.Equal("NoSuchText", messages.getMessage("NoSuchText"));
            // The command name passed in ends up inside the binding path of the returned link
            // markup.
            Assert.Equal("<a href='{Binding Path=DownloadZipRecordsCommand}' >Télécharger les enregistrements</a>",
                messages.getMessage("DownloadRecords", CommandNames.DownloadZipRecordsCommand));
            Assert.Contains("{Binding Path=MainPlayVideoCommand}#{Binding Path=DataContext.AlchemyVideoURL",
                messages.getMessage("MainQUATETROFeaturesVideoClickHereText", CommandNames.MainPlayVideoCommand));
        }

        [Fact]
        public void A_language_switched_to_gives_the_views_their_texts_in_that_language()
        {
            _container.RegisterInstance(typeof(IQuatetroConfig), Config());
            new MessageFileModule().RegisterTypes(_container);
            var localization = new LocalizationService(new EventAggregator(), _container.Resolve<IMessages>());
            // ChangeLanguage may set the thread's cultures. Both are saved here and restored in
            // finally so that later tests on this thread see the original cultures.
            var ui = Thread.CurrentThread.CurrentUICulture;
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                localization.ChangeLanguage("de-DE");

                Assert.Equal("Herunterladen", localization.GetLocalizedString("Download"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Md5_of_text_is_lowercase_hex_of_a_file_uppercase_and_a_missing_file_gives_empty()
        {
            new AlgorithmModule().RegisterTypes(_container);
            var algorithms = _container.Resolve<IAlgorithms>();
            var file = _folder.Write("course.zip", "abc");

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", algorithms.getMd5Hash("abc"));
            // The expected hash is in uppercase while getMd5Hash gives lowercase, so the
            // comparison ignores case.
            Assert.True(algorithms.verifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", algorithms.getMd5FileHash(file));
            // A missing file gives "" and produces the one logged event checked below.
            Assert.Equal("", algorithms.getMd5FileHash(_folder.Combine("none.zip")));
            Assert.Single(_logger.Events);
        }

        [Fact]
        public void Xml_files_are_saved_and_loaded_through_the_registered_encryption()
        {
            new XmlLinqModule().RegisterTypes(_container);
            var records = new XElement("records", new XElement("record", new XAttribute("id", "E100")));
            var plainFile = _folder.Combine("plain.xml");
            var encryptedFile = _folder.Combine("encrypted.xml");

            // IXmlLinq gets its encryption service when it is resolved. Re-registering before each
            // Resolve therefore chooses what that instance uses.
            _container.RegisterInstance(typeof(IDataEncryptionService), new DisabledDataEncryptionService());
            var plain = _container.Resolve<IXmlLinq>();
            plain.SaveXml(new XDocument(records), plainFile);
            Assert.Equal("E100", XDocument.Load(plainFile).Root.Element("record").Attribute("id").Value);

            _container.RegisterInstance(typeof(IDataEncryptionService), new ReversingEncryption());
            var encrypting = _container.Resolve<IXmlLinq>();
            // This saves an XElement, while the earlier save took an XDocument; both forms are
            // exercised.
            encrypting.SaveXml(records, encryptedFile);
            Assert.DoesNotContain("<record", File.ReadAllText(encryptedFile));
            Assert.Equal(records.ToString(), encrypting.LoadXml(encryptedFile).Root.ToString());
            // The encrypting instance must still load the unencrypted file written earlier.
            Assert.Equal(records.ToString(), encrypting.LoadXml(plainFile).Root.ToString());
            // A missing file gives null rather than an exception.
            Assert.Null(encrypting.LoadXml(_folder.Combine("none.xml")));
        }
    }
}
