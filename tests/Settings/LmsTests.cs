/*
 * Checks that LMS and proxy settings typed into the LMS module's screens reach the configuration
 * file and come back on a fresh view model. Each test resolves a view model, sets its properties
 * and runs the matching command with the view model as its parameter. It then counts how often the
 * fixture's recording control panel command ran, reloads the file from disk and resolves the view
 * model again to read the values back.
 */
using BriraTix.Authentication.Model;
using BriraTix.Core.Interface;
using BriraTix.LMS.Module;
using BriraTix.LMS.ViewModel;
using BriraTix.Tests.Core;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>The LMS and proxy settings, through the LMS module, saved by Show All and read back.</summary>
    [Collection("ContainerLocator")]
    public sealed class LmsTests : System.IDisposable
    {
        /// <summary>
        /// Starting file: old URLs, a kiosk user with no password, two roaming work sites, a sync
        /// timeout of 60 and empty proxy elements, which the mismatch cases expect to stay empty.
        /// </summary>
        private const string Xml = @"<quatetro>
  <startup><locale>en-US</locale></startup>
  <webservices>
    <lms_url>old.example/</lms_url><url>old.example/plugins/quatetro/public/quatetro_webservices.php</url><rest_url>old.example/</rest_url>
    <protocol>https</protocol><userid>kiosk</userid><password></password><location>North</location>
    <roaming_work_sites><option>North</option><option>South</option></roaming_work_sites>
    <database_sync_timeout>60</database_sync_timeout>
    <proxy></proxy><proxy_userid></proxy_userid><proxy_password></proxy_password><proxy_port></proxy_port>
  </webservices>
</quatetro>";

        /// <summary>
        /// xUnit builds a new instance per test, so each test writes its own temp copy of the XML
        /// above, deleted again in Dispose.
        /// </summary>
        private readonly SettingsFixture _fixture = new(Xml);

        public LmsTests()
        {
            // Adds authentication, roles and a fixed registry to the fixture's container, then the
            // LMS module's registrations, so the view models and commands below resolve from it.
            var container = _fixture.Container;
            container.Register(typeof(IAuthenticate), typeof(QuatetroAuthenticate));
            container.RegisterInstance(typeof(IQuatetroRoles), new QuatetroRoles());
            container.RegisterInstance(typeof(IQuatetroRegistry), new FixedRegistry());
            new LMSModule().RegisterTypes(container);
        }

        public void Dispose() => _fixture.Dispose();

        /// <summary>
        /// Resolves from the fixture's container at call time, so a view model resolved after
        /// Reloaded reads the reloaded configuration.
        /// </summary>
        private T Resolve<T>() => _fixture.Container.Resolve<T>();

        [Fact]
        public void Lms_settings_are_saved_by_show_all_and_read_back()
        {
            var screen = (LmsAdminUpdateViewModel)Resolve<ILmsAdminUpdateViewModel>();
            Assert.Equal(new[] { "North", "South" }, screen.LMSWorkSiteValues.ConvertAll(v => v.lmsWorkSiteValue));
            Assert.Equal("60", screen.LMSDownloadTimeOutValue);
            screen.LMSURLValue = "https://manager.example/acme";
            screen.LMSUserIdValue = "player7";
            screen.LMSPasswordValue = screen.LMSConfirmPasswordValue = "s3cret";
            screen.LMSWorkSiteValue = "South";
            screen.LMSDownloadTimeOutValue = "300";

            Resolve<ILmsAdminUpdateViewControlPanelCommand>().Execute(screen);

            // One run of the control panel command follows a completed save; the mismatch cases
            // expect zero.
            Assert.Equal(1, _fixture.ControlPanel.Executed);
            var saved = _fixture.Reloaded();
            Assert.Equal("manager.example/acme/plugins/quatetro/public/quatetro_webservices.php", saved.getConfigValue("//webservices//url"));
            Assert.Equal("manager.example/acme/", saved.getConfigValue("//webservices//rest_url"));
            // The password is not stored as typed, yet the reread view model below shows s3cret
            // again.
            Assert.NotEqual("s3cret", saved.getConfigValue("//webservices//password"));
            var reread = (LmsAdminUpdateViewModel)Resolve<ILmsAdminUpdateViewModel>();
            Assert.Equal("manager.example/acme/", reread.LMSURLValue);
            Assert.Equal("https", reread.LMSProtocolValue);
            Assert.Equal("player7", reread.LMSUserIdValue);
            Assert.Equal("s3cret", reread.LMSPasswordValue);
            Assert.Equal("South", reread.LMSWorkSiteValue);
            Assert.Equal("300", reread.LMSDownloadTimeOutValue);
        }

        [Fact]
        public void Lms_passwords_that_differ_save_nothing_and_keep_the_screen()
        {
            var screen = (LmsAdminUpdateViewModel)Resolve<ILmsAdminUpdateViewModel>();
            screen.LMSUserIdValue = "player7";
            screen.LMSPasswordValue = "one";
            screen.LMSConfirmPasswordValue = "two";

            Resolve<ILmsAdminUpdateViewControlPanelCommand>().Execute(screen);

            // Differing passwords leave the control panel unrun, put a message on the screen and
            // leave the file's userid at kiosk.
            Assert.Equal(0, _fixture.ControlPanel.Executed);
            Assert.NotEmpty(screen.Message);
            Assert.Equal("kiosk", _fixture.Reloaded().getConfigValue("//webservices//userid"));
        }

        /// <summary>
        /// Matching passwords save and run the control panel once; differing ones run it zero times
        /// and leave port and password as empty as in the starting file.
        /// </summary>
        [Theory]
        [InlineData("pw", "pw", 1, "proxy.example")]
        [InlineData("pw", "other", 0, "")]
        public void Proxy_settings_are_saved_by_show_all_only_when_the_passwords_match(string password, string confirm, int shown, string host)
        {
            var screen = (LMSProxyUpdateViewModel)Resolve<ILMSProxyUpdateViewModel>();
            screen.LMSProxyHostnameValue = "proxy.example";
            screen.LMSProxyPortValue = "3128";
            screen.LMSProxyPasswordValue = password;
            screen.LMSConfirmProxyPasswordValue = confirm;

            Resolve<ILmsProxyUpdateViewControlPanelCommand>().Execute(screen);

            Assert.Equal(shown, _fixture.ControlPanel.Executed);
            // Called only to reread the file and re-register it; the view model resolved next
            // reads that copy.
            _fixture.Reloaded();
            var reread = (LMSProxyUpdateViewModel)Resolve<ILMSProxyUpdateViewModel>();
            Assert.Equal(shown == 1 ? "3128" : "", reread.LMSProxyPortValue);
            Assert.Equal(shown == 1 ? password : "", reread.LMSProxyPasswordValue);
            // The host is checked only when saved, so the second row's empty host is never
            // compared.
            if (shown == 1) Assert.Equal(host, reread.LMSProxyHostnameValue);
        }
    }
}
