/*
 * Saves the kiosk settings: the select-all-courses and automatic-logout flags and times go to the
 * config file, and the learning plans the kiosk offers go to a created player database. The
 * constructor inserts one plan, 7, that is not shown in the kiosk. It builds the learning-plan
 * store over the fixture's config and that database, and registers the settings view model as a
 * singleton. Each test edits the screen and calls SaveData, then checks the file, the LearningPlan
 * table or both.
 */
extern alias course;

using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Tests.Data;
using course::BriraTix.Course.Model;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>
    /// The kiosk (self-service) settings: the logout rules and flags in the config file, the learning
    /// plans offered in the kiosk in the real database.
    /// </summary>
    [Collection("ContainerLocator")]
    public sealed class KioskSettingsTests : System.IDisposable
    {
        private const string Xml = @"<quatetro>
  <startup><locale>en-US</locale></startup>
  <training_module>
    <selfservice_mode>no</selfservice_mode><selfservice_select_all_courses>no</selfservice_select_all_courses>
    <selfservice_automatic_logout>no</selfservice_automatic_logout>
  </training_module>
</quatetro>";

        private readonly SettingsFixture _fixture = new(Xml);
        private readonly PlayerDatabase _database = new PlayerDatabase(new ReversingEncryption()).Created();

        public KioskSettingsTests()
        {
            _database.Execute("INSERT INTO LearningPlan (LearningPlanID, Code, Name, EndDate, Display_In_SelfService) VALUES (7, 'LP7', 'Forklift', '', 0)");
            var container = _fixture.Container;
            container.RegisterInstance(typeof(IDbLearningPlans),
                new DbLearningPlans(_fixture.Config, _database.Get<ILearningPlanRepository>(), _fixture.Logger));
            container.RegisterSingleton(typeof(ISelfServiceSettingsViewModel), typeof(SelfServiceSettingsViewModel));
        }

        public void Dispose()
        {
            _database.Dispose();
            _fixture.Dispose();
        }

        private SelfServiceSettingsViewModel Screen() => (SelfServiceSettingsViewModel)_fixture.Container.Resolve<ISelfServiceSettingsViewModel>();

        [Fact]
        public void Kiosk_settings_are_saved_and_read_back_and_the_chosen_learning_plan_is_offered()
        {
            var screen = Screen();
            Assert.False(screen.SelfServiceAutomaticLogout);
            // With no timeout or warning in the file, the screen starts at 5 minutes and 30
            // seconds.
            Assert.Equal("5", screen.SelfServiceAutomaticLogoutTimeoutTextBoxText);
            Assert.Equal("30", screen.SelfServiceAutomaticLogoutWarningTextBoxText);
            screen.SelectAllCourses = true;
            screen.SelfServiceAutomaticLogout = true;
            screen.SelfServiceAutomaticLogoutTimeoutTextBoxText = "20";
            screen.SelfServiceAutomaticLogoutWarningTextBoxText = "45";
            // The one inserted plan is the only one listed; SaveData writes its tick to the table
            // together with the file settings.
            var plan = Assert.Single(screen.LearningPlans);
            plan.Display_In_SelfService = 1;

            screen.SaveData();

            var saved = _fixture.Reloaded();
            Assert.Equal("yes", saved.getConfigValue("//training_module//selfservice_select_all_courses"));
            Assert.Equal("yes", saved.getConfigValue("//training_module//selfservice_automatic_logout"));
            Assert.Equal(new[] { "1" }, _database.Column("SELECT Display_In_SelfService FROM LearningPlan WHERE LearningPlanID = 7"));
            var reread = Screen();
            Assert.True(reread.SelectAllCourses);
            Assert.True(reread.SelfServiceAutomaticLogout);
            Assert.Equal("20", reread.SelfServiceAutomaticLogoutTimeoutTextBoxText);
            Assert.Equal("45", reread.SelfServiceAutomaticLogoutWarningTextBoxText);
        }

        [Fact]
        public void A_learning_plan_ticked_and_then_cancelled_is_not_saved_with_the_next_settings()
        {
            var screen = Screen();
            Assert.Single(screen.LearningPlans).Display_In_SelfService = 1;
            // Cancel closes the child window last; that window service, WPF, is not registered here.
            Assert.IsType<Unity.ResolutionFailedException>(Record.Exception(() => screen.SelfServiceSettingsCloseCommand.Execute(null)));

            // No reload comes between, so the singleton registration hands back the screen the
            // cancel acted on. The resolution failure above is expected, and the 0 read from the
            // table after this save shows the tick was dropped before that failure.
            Screen().SaveData();

            Assert.Equal(new[] { "0" }, _database.Column("SELECT Display_In_SelfService FROM LearningPlan WHERE LearningPlanID = 7"));
        }

        /// <summary>
        /// Each case turns automatic logout on, yet the file's flag stays no: a zero-minute
        /// timeout, a 29-second warning with a 20-minute timeout, and a 60-second warning that
        /// fills a one-minute timeout.
        /// </summary>
        [Theory]
        [InlineData("0", "45")]
        [InlineData("20", "29")]
        [InlineData("1", "60")]
        public void An_automatic_logout_that_does_not_leave_time_for_its_warning_is_not_saved(string minutes, string warningSeconds)
        {
            var screen = Screen();
            screen.SelfServiceAutomaticLogout = true;
            screen.SelfServiceAutomaticLogoutTimeoutTextBoxText = minutes;
            screen.SelfServiceAutomaticLogoutWarningTextBoxText = warningSeconds;

            screen.SaveData();

            Assert.Equal("no", _fixture.Reloaded().getConfigValue("//training_module//selfservice_automatic_logout"));
        }
    }
}
