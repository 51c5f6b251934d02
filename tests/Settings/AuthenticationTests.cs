/*
 * Checks the administrator and download passwords against hashes written into the fixture's
 * configuration, the roles each check grants, and a replaced administrator password. The checker
 * is registered per resolve, while one roles object is shared, so each test resolves a fresh
 * checker through Authenticate() and reads the roles it granted or cleared from _roles. Both
 * passwords are stored only as their hashes, so a check compares the hash of what is entered.
 */
using BriraTix.Authentication.Model;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>
    /// The administrator and download password checks against the configuration file, the roles they
    /// grant, and a changed administrator password. The authentication module's registrations are
    /// repeated here: its RegisterTypes names its WPF views and cannot load off Windows.
    /// </summary>
    [Collection("ContainerLocator")]
    public sealed class AuthenticationTests : System.IDisposable
    {
        private readonly SettingsFixture _fixture = new();
        /// <summary>
        /// Handed to the container as this one instance, so the roles a check sets are the ones the
        /// assertions read.
        /// </summary>
        private readonly IQuatetroRoles _roles = new QuatetroRoles();

        public AuthenticationTests()
        {
            _fixture.Container.Register(typeof(IAuthenticate), typeof(QuatetroAuthenticate));
            _fixture.Container.RegisterInstance(typeof(IQuatetroRoles), _roles);
            var authenticate = Authenticate();
            // The registrations must come first, because Authenticate() resolves through the
            // container; these hashes are what the two checks compare an entered password against.
            _fixture.Config.UpdateConfigValue("//admin_password", authenticate.GetRC4Hash("Adm1n!"));
            _fixture.Config.UpdateConfigValue("//password", authenticate.GetRC4Hash("d0wnload"));
        }

        public void Dispose() => _fixture.Dispose();

        private IAuthenticate Authenticate() => _fixture.Container.Resolve<IAuthenticate>();

        [Fact]
        public void The_administrator_password_grants_the_administrator_screens_and_not_the_download_settings()
        {
            Assert.True(Authenticate().performAuthentication("Adm1n!", "Administrator"));

            Assert.True(_roles.hasRole(RoleTypes.Administrator));
            Assert.True(_roles.hasRole(RoleTypes.TECHNICIAN));
            Assert.True(_roles.hasRole(RoleTypes.LMSAdmin));
            Assert.True(_roles.hasRole(RoleTypes.ROLE_COURSEDOWNLOADS));
            // The download-settings role comes only from downloadAuthentication under the
            // Restricted user, as the download test shows.
            Assert.False(_roles.hasRole(RoleTypes.ROLE_PASSWORD));
        }

        [Theory]
        [InlineData("wrong", "Administrator")]
        [InlineData("", "Administrator")]
        [InlineData("Adm1n!", "Restricted")]
        [InlineData("d0wnload", "Administrator")]
        public void A_wrong_password_or_user_leaves_only_the_guest_role(string password, string user)
        {
            // Seeding Administrator first shows that a failed check clears an earlier grant rather
            // than merely adding nothing. The cases are a wrong password, an empty one, the right
            // password under another user, and the download password offered as the
            // administrator's.
            _roles.Add(RoleTypes.Administrator);

            Assert.False(Authenticate().performAuthentication(password, user));

            Assert.False(_roles.hasRole(RoleTypes.Administrator));
            Assert.True(_roles.hasRole(RoleTypes.Guest));
        }

        [Theory]
        [InlineData("d0wnload", "Restricted", true)]
        [InlineData("Adm1n!", "Restricted", false)]
        [InlineData("d0wnload", "Administrator", false)]
        public void The_download_password_grants_the_change_settings_role(string password, string user, bool granted)
        {
            // Only the download password under the Restricted user passes. The administrator
            // password, or the Administrator user, fails, and no case grants Administrator.
            Assert.Equal(granted, Authenticate().downloadAuthentication(password, user));

            Assert.Equal(granted, _roles.hasRole(RoleTypes.ROLE_PASSWORD));
            Assert.False(_roles.hasRole(RoleTypes.Administrator));
        }

        [Fact]
        public void A_changed_password_is_kept_in_the_file_encoded_and_replaces_the_old_one()
        {
            // What the change-password save writes: the new password's hash under admin_password.
            _fixture.Config.UpdateConfigValue("//admin_password", Authenticate().GetRC4Hash("N3w pass"));
            var config = _fixture.Reloaded();

            // The file holds the hash, not the clear text, and a freshly resolved checker reads
            // the new value, so the old password no longer passes.
            Assert.NotEqual("N3w pass", config.getConfigValue("//admin_password"));
            Assert.False(Authenticate().performAuthentication("Adm1n!", "Administrator"));
            Assert.True(Authenticate().performAuthentication("N3w pass", "Administrator"));
        }
    }
}
