/*
 * Covers the facilitator-required setting of the screen, and the command that opens the sign-in
 * only while the player requires a facilitator and nobody is signed in. It also covers sign-out
 * and the sign-in language names. The types come from the assembly referenced under the
 * facilitator alias. The registry is fixed so that the role token is known, and the token manager
 * is a singleton so that sign-in state set in a test is what the requirement command sees. The
 * sign-in window command is a recording command whose count shows whether the sign-in opened.
 */
extern alias facilitator;

using Alchemy.RestApi.Models;
using BriraTix.Core.Interface;
using BriraTix.Tests.Core;
using facilitator::BriraTix.Facilitator.Commands;
using facilitator::BriraTix.Facilitator.Model;
using facilitator::BriraTix.Facilitator.ViewModel;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>
    /// The "facilitator required" setting of the facilitator screen, and the manager setting that
    /// the player needs a signed-in facilitator, enforced after a sign-out. Registered as the
    /// authentication module registers them.
    /// </summary>
    [Collection("ContainerLocator")]
    public sealed class FacilitatorTests : System.IDisposable
    {
        private readonly SettingsFixture _fixture = new();
        private readonly RecordingCommand _setupWindow = new();

        public FacilitatorTests()
        {
            var container = _fixture.Container;
            container.RegisterInstance(typeof(IQuatetroRegistry), new FixedRegistry { ManagerQuatetroToken = "role-token" });
            container.RegisterSingleton(typeof(ITokenManager), typeof(TokenManager));
            container.Register(typeof(IFacilitatorLoginRequirementCommand), typeof(FacilitatorLoginRequirementCommand));
            container.Register(typeof(IFacilitatorAdminUpdateViewControlPanelCommand), typeof(FacilitatorAdminUpdateViewControlPanelCommand));
            container.Register(typeof(IFacilitatorAdminUpdateViewModel), typeof(FacilitatorAdminUpdateViewModel));
            container.RegisterInstance(typeof(IFacilitatorLoginSetupViewCommand), _setupWindow);
        }

        public void Dispose() => _fixture.Dispose();

        private T Resolve<T>() => _fixture.Container.Resolve<T>();

        [Theory]
        [InlineData(true, "yes")]
        [InlineData(false, "no")]
        public void Show_all_saves_the_facilitator_required_setting_and_the_screen_reads_it_back(bool required, string stored)
        {
            var screen = Resolve<IFacilitatorAdminUpdateViewModel>();
            Assert.False(screen.IsFacilitatorRequiredChecked);
            screen.IsFacilitatorRequiredChecked = required;

            Resolve<IFacilitatorAdminUpdateViewControlPanelCommand>().Execute(screen);

            Assert.Equal(1, _fixture.ControlPanel.Executed);
            // true is stored as yes and false as no, and a newly resolved screen reads the flag
            // back from the file.
            Assert.Equal(stored, _fixture.Reloaded().getConfigValue("//training_module//facilitator_required"));
            Assert.Equal(required, Resolve<IFacilitatorAdminUpdateViewModel>().IsFacilitatorRequiredChecked);
        }

        [Fact]
        public void Show_all_without_the_screen_saves_nothing_and_stays()
        {
            // With no screen passed, the command neither saves nor runs the control panel, so the
            // file keeps its no.
            Resolve<IFacilitatorAdminUpdateViewControlPanelCommand>().Execute(null);

            Assert.Equal(0, _fixture.ControlPanel.Executed);
            Assert.Equal("no", _fixture.Reloaded().getConfigValue("//training_module//facilitator_required"));
        }

        /// <summary>
        /// Only true, in either letter case, with nobody signed in opens the sign-in. The values
        /// false, yes and an empty value leave it closed, as does a signed-in manager.
        /// </summary>
        [Theory]
        [InlineData("true", false, 1)]
        [InlineData("True", false, 1)]
        [InlineData("true", true, 0)]
        [InlineData("false", false, 0)]
        [InlineData("yes", false, 0)]
        [InlineData("", false, 0)]
        public void The_sign_in_opens_only_while_it_is_required_and_nobody_is_signed_in(string setting, bool signedIn, int opened)
        {
            _fixture.Config.UpdateConfigValue("//settings//player_requires_facilitator_login", setting);
            if (signedIn) Resolve<ITokenManager>().SetManagerToken(new AuthenticationToken { token = "facilitator-token" });

            Resolve<IFacilitatorLoginRequirementCommand>().Execute(null);

            Assert.Equal(opened, _setupWindow.Executed);
        }

        [Fact]
        public void Signing_out_ends_the_session_and_a_required_sign_in_opens_again()
        {
            _fixture.Config.UpdateConfigValue("//settings//player_requires_facilitator_login", "true");
            var session = Resolve<ITokenManager>();
            session.SetManagerToken(new AuthenticationToken { token = "facilitator-token" });
            // Both the manager and the worksite tokens are set, so that the test shows
            // ClearSession drops both, while the role token from the fixed registry survives it.
            session.SetWorksiteManagerToken("worksite-token");

            session.ClearSession();
            // Run after the sign-out, the requirement command opens the sign-in once, because the
            // setting is true and the session is now empty.
            Resolve<IFacilitatorLoginRequirementCommand>().Execute(null);

            Assert.False(session.GetIsSignedIn());
            Assert.Null(session.GetManagerToken());
            Assert.Null(session.GetWorksiteManagerToken());
            Assert.Equal("role-token", session.GetQuatetroRoleAuthenticationToken().token);
            Assert.Equal(1, _setupWindow.Executed);
        }

        /// <summary>
        /// Known locales show their own display name and map back to themselves; an unknown or null
        /// locale shows English (United States) and maps back to en-US.
        /// </summary>
        [Theory]
        [InlineData("fr-CA", "Français (Canada)", "fr-CA")]
        [InlineData("th-TH", "ภาษาไทย (ประเทศไทย)", "th-TH")]
        [InlineData("xx-XX", "English (United States)", "en-US")]
        [InlineData(null, "English (United States)", "en-US")]
        public void The_sign_in_language_is_shown_by_name_and_kept_by_locale(string locale, string name, string kept)
        {
            var session = Resolve<ITokenManager>();
            session.SetLocale(locale);

            Assert.Equal(name, session.GetLocaleFullName());
            Assert.Equal(kept, session.GetLocaleFromFullName(session.GetLocaleFullName()));
        }
    }
}
