/*
 * Saves the badge-registration and self-service barcode settings through their control-panel
 * commands and reads them back through newly resolved view models. The constructor registers the
 * two commands and the two view models. Each test edits a resolved screen, passes it to its
 * command's Execute and checks that the fixture's control panel ran once. It then re-reads the
 * values from the reloaded configuration or from a fresh view model.
 */
using BriraTix.Barcode.Commands;
using BriraTix.Barcode.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Xunit;

namespace BriraTix.Tests.Settings
{
    /// <summary>
    /// Badge registration and the self-service barcode settings, registered as the EvviVan module
    /// registers them (its RegisterTypes names its WPF views and cannot load off Windows).
    /// </summary>
    [Collection("ContainerLocator")]
    public sealed class BarcodeTests : System.IDisposable
    {
        private readonly SettingsFixture _fixture = new();

        public BarcodeTests()
        {
            var container = _fixture.Container;
            container.Register(typeof(IAdminBarcodeControlPanelViewCommand), typeof(AdminBarcodeControlPanelViewCommand));
            container.Register(typeof(IAdminSUControlPanelViewCommand), typeof(AdminSUControlPanelViewCommand));
            container.Register(typeof(IAdminUpdateBarcodeViewModel), typeof(AdminUpdateBarcodeViewModel));
            container.Register(typeof(IAdminSUUpdateBarcodeViewModel), typeof(AdminSUUpdateBarcodeViewModel));
        }

        public void Dispose() => _fixture.Dispose();

        private T Resolve<T>() => _fixture.Container.Resolve<T>();

        [Fact]
        public void Badge_registration_is_saved_by_show_all_and_read_back_where_the_sign_in_reads_it()
        {
            var screen = Resolve<IAdminUpdateBarcodeViewModel>();
            Assert.False(screen.IsBadgeRegistrationChecked);
            // The value set through BadgeReistrationIsChecked is what the show-all command saves;
            // it reads back through IsBadgeRegistrationChecked.
            screen.BadgeReistrationIsChecked = true;

            Resolve<IAdminBarcodeControlPanelViewCommand>().Execute(screen);

            Assert.Equal(1, _fixture.ControlPanel.Executed);
            Assert.Equal("yes", _fixture.Reloaded().getConfigValue("//training_module//show_barcode"));
            Assert.True(Resolve<IAdminUpdateBarcodeViewModel>().IsBadgeRegistrationChecked);
        }

        [Fact]
        public void Self_service_barcode_settings_are_saved_by_show_all_and_read_back()
        {
            var screen = (AdminSUUpdateBarcodeViewModel)Resolve<IAdminSUUpdateBarcodeViewModel>();
            Assert.Equal(10, screen.BarcodeIDs.Count);
            Assert.Equal(10, screen.BarcodeHashFields.Count);
            screen.IsBadgeRegistrationChecked = true;
            screen.BarcodeFieldsValue = "3";
            // The entry at index 1 of the ID list is saved and read back as BarcodeID2, and the
            // entry at index 2 of the hash-field list as BarcodeID3.
            screen.BarcodeIDValue = screen.BarcodeIDs[1].barcodeIDValue;
            screen.IsBarcodeHashValueChecked = true;
            screen.BarcodeHashFieldValue = screen.BarcodeHashFields[2].barcodeHashFieldValue;
            screen.BarcodesaltValue = "pepper";

            Resolve<IAdminSUControlPanelViewCommand>().Execute(screen);

            Assert.Equal(1, _fixture.ControlPanel.Executed);
            // The reloaded configuration is not kept here; the view model resolved after the
            // reload is what re-reads all six values.
            _fixture.Reloaded();
            var reread = (AdminSUUpdateBarcodeViewModel)Resolve<IAdminSUUpdateBarcodeViewModel>();
            Assert.True(reread.IsBadgeRegistrationChecked);
            Assert.Equal("3", reread.BarcodeFieldsValue);
            Assert.Equal("BarcodeID2", reread.BarcodeIDValue);
            Assert.True(reread.IsBarcodeHashValueChecked);
            Assert.Equal("BarcodeID3", reread.BarcodeHashFieldValue);
            Assert.Equal("pepper", reread.BarcodesaltValue);
        }
    }
}
