/*
 * Runs the presentation-options and results screens as DisplayModule and FeedbackModule register
 * them, over a fixture file with known values. Each test first checks the state the file gives,
 * then changes some settings. It saves through the screen's own command or the results
 * control-panel command, and checks both the saved file and a freshly resolved view model. The
 * presentation screen's close command is replaced by a recording command, so the close at the end
 * of the save is counted instead of acting on a window.
 */
using BriraTix.Core.Interface;
using BriraTix.Display.Module;
using BriraTix.Display.ViewModel;
using BriraTix.Feedback.Module;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>The presentation options and the audience-response results settings, through their modules.</summary>
    [Collection("ContainerLocator")]
    public sealed class DisplayFeedbackTests : System.IDisposable
    {
        /// <summary>
        /// Known starting values: the gameshow unlocked and feedback locked, one feedback, pause
        /// and captions on, course results shown and test results hidden, and a results timer of 5.
        /// show_eval_results is written as Yes with a capital, which the results screen reads as
        /// off.
        /// </summary>
        private const string Xml = @"<quatetro>
  <startup><locale>en-US</locale></startup>
  <locks><gameshow>no</gameshow><feedback>yes</feedback></locks>
  <training_module>
    <show_games>no</show_games><number_of_feedbacks>1</number_of_feedbacks><module_pause>yes</module_pause>
    <facilitator_view>no</facilitator_view><remediation_prevention>no</remediation_prevention><captions>yes</captions>
    <show_bi_results>yes</show_bi_results><show_test_results>no</show_test_results><show_eval_results>Yes</show_eval_results>
    <results_timer>5</results_timer><results_timer_autoclose>no</results_timer_autoclose>
  </training_module>
</quatetro>";

        private readonly SettingsFixture _fixture = new(Xml);
        private readonly RecordingCommand _close = new();

        public DisplayFeedbackTests()
        {
            new DisplayModule().RegisterTypes(_fixture.Container);
            new FeedbackModule().RegisterTypes(_fixture.Container);
            // Registered after the modules, so this instance, and not the module's own close
            // command, is the one that gets resolved.
            _fixture.Container.RegisterInstance(typeof(IDisplayPresentationOptionsCloseCommand), _close);
        }

        public void Dispose() => _fixture.Dispose();

        [Fact]
        public void Presentation_options_are_read_from_the_file_saved_on_ok_and_read_back()
        {
            var options = (DisplayPresentationOptionsAdminUpdateViewModel)_fixture.Container.Resolve<IDisplayPresentationOptionsAdminUpdateViewModel>();
            Assert.False(options.IsDefaultGameShowOn);
            Assert.False(options.GameLocked);
            Assert.True(options.FeedbackLocked);
            // number_of_feedbacks 1 selects the remediation value "1" out of the offered 0, 1 and
            // 2.
            Assert.Equal("1", options.SelectedRemediationValue);
            Assert.True(options.IsPauseScreenChecked);
            Assert.True(options.IsCaptionsChecked);
            Assert.Equal(new[] { "0", "1", "2" }, options.RemediationValues.ConvertAll(v => v.displayRemediationValue));

            options.IsDefaultGameShowOn = true;
            // The file has the gameshow unlocked, so after this command and the save, the re-read
            // screen has GameLocked true.
            options.GameLockCommand.Execute(null);
            options.SelectedRemediationValue = "2";
            options.IsPauseScreenChecked = false;
            options.IsRemediationPreventionChecked = true;
            options.DisplayPresentationOptionsSaveCommand.Execute(null);

            Assert.Equal(1, _close.Executed);
            _fixture.Reloaded();
            var reread = (DisplayPresentationOptionsAdminUpdateViewModel)_fixture.Container.Resolve<IDisplayPresentationOptionsAdminUpdateViewModel>();
            Assert.True(reread.IsDefaultGameShowOn);
            Assert.True(reread.GameLocked);
            Assert.True(reread.FeedbackLocked);
            Assert.Equal("2", reread.SelectedRemediationValue);
            Assert.False(reread.IsPauseScreenChecked);
            Assert.True(reread.IsRemediationPreventionChecked);
            // Settings the test does not touch keep their file values: the facilitator view stays
            // off and captions stay on.
            Assert.False(reread.IsFacilitatorViewChecked);
            Assert.True(reread.IsCaptionsChecked);
        }

        [Fact]
        public void Results_settings_are_saved_by_show_all_and_read_back()
        {
            var results = _fixture.Container.Resolve<IFeedbackAdminUpdateViewModel>();
            Assert.True(results.IsCourceWareResultChecked);
            Assert.False(results.IsTestResultChecked);
            // Off because the file's value is Yes, not yes.
            Assert.False(results.IsEvaluationResultChecked);
            Assert.Equal("5", results.AutoCloseIntervalSeletedValue);

            results.IsTestResultChecked = true;
            results.IsAutoCloseResultChecked = true;
            results.AutoCloseIntervalSeletedValue = "12";
            _fixture.Container.Resolve<IFeedbackAdminUpdateViewControlPanelCommand>().Execute(results);

            Assert.Equal(1, _fixture.ControlPanel.Executed);
            var saved = _fixture.Reloaded();
            Assert.Equal("yes", saved.getConfigValue("//training_module//show_bi_results"));
            // The save writes show_eval_results back as lower-case no and leaves show_bi_results
            // as yes.
            Assert.Equal("no", saved.getConfigValue("//training_module//show_eval_results"));
            var reread = _fixture.Container.Resolve<IFeedbackAdminUpdateViewModel>();
            Assert.True(reread.IsCourceWareResultChecked);
            Assert.True(reread.IsTestResultChecked);
            Assert.True(reread.IsAutoCloseResultChecked);
            Assert.Equal("12", reread.AutoCloseIntervalSeletedValue);
        }
    }
}
