/*
 * Tests the mode module's choice of start screen, the RSS news reader and the language list view
 * model, each wired with small in-file fakes, a temp folder, a recording logger and a Unity
 * container. The start screen follows the selfservice_mode config value and is navigated to in the
 * shell region. The news service reads an RSS file given by path, and the language list writes the
 * chosen locale to config and raises Applied. xUnit makes a new instance for each test, so the
 * folder, logger and container are fresh every time, and Dispose removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Modes.Module;
using BriraTix.Modes.Model;
using BriraTix.Modes.ViewModel;
using BriraTix.Tests.Core;
using BriraTix.Tests.Libs;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Xunit;

namespace BriraTix.Tests.Modes
{
    /// <summary>The start screen's choice, the guided screen's news and the kiosk's language list.</summary>
    public sealed class ModesTests : IDisposable
    {
        private readonly TempFolder _folder = new();
        private readonly RecordingLogger _logger = new();
        private readonly UnityContainerExtension _container = new();

        public void Dispose() => _folder.Dispose();

        /// <summary>
        /// "yes" matches in either case and selects Kiosk; both "no" and an empty value fall
        /// through to the guided screen, GBT.
        /// </summary>
        [Theory]
        [InlineData("yes", "Kiosk")]
        [InlineData("Yes", "Kiosk")]
        [InlineData("no", "GBT")]
        [InlineData("", "GBT")]
        public void The_shell_starts_on_the_kiosk_in_self_service_mode_and_on_the_guided_screen_otherwise(string selfServiceMode, string screen)
        {
            var regions = new ShellRegion();
            var config = new MemoryConfig();
            config.Values["//training_module//selfservice_mode"] = selfServiceMode;
            _container.RegisterInstance(typeof(IRegionManager), regions);
            _container.RegisterInstance(typeof(IQuatetroConfig), config);

            // The module gets the region manager and the config from the container, so both are
            // registered before it runs.
            new ModesModule().OnInitialized(_container);

            // Exactly one navigation must reach the shell region, and it must name the chosen
            // screen.
            Assert.Equal(new[] { screen }, regions.Requests);
        }

        [Fact]
        public void The_news_of_the_updates_folder_come_in_file_order_and_none_from_a_broken_file()
        {
            var file = _folder.Write("message.xml", @"<rss version=""2.0""><channel><title>Plant news</title>
  <item><title>New forklift course</title><description>Now in the library.</description><link>https://news.example/forklift</link></item>
  <item><title>Audit on Friday</title><description>Records are due.</description></item>
</channel></rss>");
            // RssService gets its logger through the container; the broken-file check below counts
            // that logger's entries.
            _container.RegisterInstance(typeof(ICustomLogger), _logger);
            var news = new RssService(file, _container);

            // The second item has no link element, so its Url must be null, not empty.
            Assert.Equal(new[] { ("New forklift course", "Now in the library.", "https://news.example/forklift"), ("Audit on Friday", "Records are due.", null) },
                news.GetLatest().Select(f => (f.Title, f.Description, f.Url)));

            // XML that breaks off mid-element must give an empty list rather than an exception,
            // and must log exactly one entry.
            File.WriteAllText(file, "<rss><channel><item><title>cut off");
            Assert.Empty(news.GetLatest());
            Assert.Single(_logger.Entries);
        }

        [Fact]
        public void A_language_chosen_from_the_list_becomes_the_start_up_locale_and_is_announced_once()
        {
            var config = new MemoryConfig { StartupLocale = "en-US" };
            var list = new ShowLanguageListViewModel(new NoChildWindow(), config, _logger, new LocalizationService(new EventAggregator(), null));
            var applied = new List<string>();
            list.Applied += applied.Add;
            Assert.Contains("fr-CA", list.Languages.Keys);

            // Applying en-US, already the start-up locale, announces nothing. Applying fr-CA saves
            // it and announces it. de-DE is selected but cancelled, so it neither reaches the
            // config nor is announced.
            list.SelectedLanguage = "en-US";
            list.ApplyCommand.Execute(null);
            list.SelectedLanguage = "fr-CA";
            list.ApplyCommand.Execute(null);
            list.SelectedLanguage = "de-DE";
            list.CancelCommand.Execute(null);

            Assert.Equal("fr-CA", config.StartupLocale);
            Assert.Equal(new[] { "fr-CA" }, applied);
            // None of these steps may log anything.
            Assert.Empty(_logger.Entries);
        }

        [Fact]
        public void Applying_the_list_with_no_language_chosen_keeps_the_start_up_locale()
        {
            var config = new MemoryConfig { StartupLocale = "en-US" };
            var list = new ShowLanguageListViewModel(new NoChildWindow(), config, _logger, new LocalizationService(new EventAggregator(), null));
            var applied = new List<string>();
            list.Applied += applied.Add;

            // Applying with nothing selected must keep the old locale and raise no Applied.
            list.SelectedLanguage = null;
            list.ApplyCommand.Execute(null);

            Assert.Equal("en-US", config.StartupLocale);
            Assert.Empty(applied);
        }

        /// <summary>No child window is open: the list's window is closed by nothing.</summary>
        private sealed class NoChildWindow : IContainerProvider
        {
            /// <summary>
            /// Every Resolve returns null, so the view model finds no window to close.
            /// </summary>
            public object Resolve(Type type) => null;
            public object Resolve(Type type, string name) => null;
        }

        /// <summary>A region manager that records the view names navigated to in its one region.</summary>
        private sealed class ShellRegion : IRegionManager
        {
            public List<string> Requests { get; } = new();
            /// <summary>
            /// Regions throws, so any use of it by the module fails the test; only RequestNavigate
            /// is expected.
            /// </summary>
            public IRegionCollection Regions => throw new NotSupportedException();

            public void RequestNavigate(string regionName, Uri source)
            {
                // Navigations to other regions are ignored, so Requests holds only the shell
                // region's.
                if (regionName == "ShellRegion") Requests.Add(source.OriginalString);
            }
        }
    }
}
