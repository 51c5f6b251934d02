/*
 * Registers this module's view models and commands with the Prism container, mapping each
 * interface to the class that a Resolve call on it returns. Prism calls RegisterTypes when it
 * loads the module and then calls OnInitialized, which is empty here. Everything the module
 * provides therefore comes through these registrations. Most entries are transient, so each
 * Resolve builds a fresh object, while the one singleton gives all its consumers a single shared
 * instance. The barcode entries map to classes in the BriraTix.Barcode namespace and become
 * resolvable only through this module.
 */
using Prism.Ioc;
using Prism.Modularity;
using BriraTix.EvviVan.Commands;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Module
{
    /// <summary>
    /// Gives the module the name "EvviVanModule", under which Prism's module catalog knows it.
    /// </summary>
    [ModuleAttribute(ModuleName = "EvviVanModule")]
    public class EvviVanModule : IModule
    {
        /// <summary>
        /// Each entry maps a distinct interface, so the order of these calls does not matter.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            /* Register EvviVan dependencies */
            containerRegistry.Register<IEvviVanViewModel, EvviVanViewModel>();
            containerRegistry.Register<IEvviVanUpdateViewCommand, EvviVanUpdateViewCommand>();
            containerRegistry.Register<IAlchemySettingDataSaveCommand, AlchemySettingDataSaveCommand>();
            containerRegistry.Register<IEvviVanClosecommand, EvviVanClosecommand>();
            containerRegistry.Register<IEvviVanControlPanelViewCommand, EvviVanControlPanelViewCommand>();
            containerRegistry.Register<IEvviVanChangeOrHideSettingsCommand, EvviVanChangeOrHideSettingsCommand>();

            /* Register SelfServiceSettings dependencies */
            containerRegistry.Register<ISelfServiceSettingsViewCommand, SelfServiceSettingsViewCommand>();
            // Singleton: every consumer that resolves ISelfServiceSettingsViewModel gets the same
            // instance, so state set on it by one view is seen by the others, unlike the transient
            // entries around it.
            containerRegistry.RegisterSingleton<ISelfServiceSettingsViewModel, SelfServiceSettingsViewModel>();
            containerRegistry.Register<ISelfServiceSettingsControlPanelViewCommand, SelfServiceSettingsControlPanelViewCommand>();
            
            /* Register AlchemyManagerSettings dependencies */
            containerRegistry.Register<IAlchemyManagerSettingsViewCommand, AlchemyManagerSettingsViewCommand>();
            containerRegistry.Register<IAlchemyManagerSettingsViewModel, AlchemyManagerSettingsViewModel>();
            // Transient: each resolve runs WorksiteSelectionViewViewModel's constructor, which
            // fetches the worksite list over REST before returning.
            containerRegistry.Register<IWorksiteSelectionViewViewModel, WorksiteSelectionViewViewModel>();
            // Also transient, so a result view model resolved later does not carry over an
            // IsSuccess set on an earlier instance.
            containerRegistry.Register<IWorksiteSelectionResultViewModel, WorksiteSelectionResultViewModel>();
            containerRegistry.Register<IAuthenicateWorksiteWebsiteViewCommand, AuthenicateWorksiteWebsiteViewCommand>();
            containerRegistry.Register<IAuthenicateWorksiteWebsiteViewCloseCommand, AuthenicateWorksiteWebsiteViewCloseCommand>();
            containerRegistry.Register<IWorksiteSelectionResultCommand, WorksiteSelectionResultCommand>();
            containerRegistry.Register<IWorksiteSelectionViewCloseCommand, WorksiteSelectionViewCloseCommand>();
            containerRegistry.Register<IWorksiteSelectionViewCommand, WorksiteSelectionViewCommand>();
            containerRegistry.Register<IAuthenicateWorksiteWebsiteViewModel, AuthenicateWorksiteWebsiteViewModel>();
            containerRegistry.Register<IAlchemyManagerSettingDataSaveCommand, AlchemyManagerSettingDataSaveCommand>();

            /* Register CourseDownloadSettings dependencies */
            containerRegistry.Register<ICourseDownloadSettingsViewModel, CourseDownloadSettingsViewModel>();
            containerRegistry.Register<IChangeAutoCourseDownloadsViewCommand, ChangeAutoCourseDownloadsViewCommand>();
            containerRegistry.Register<ICourseDownloadSettingsSaveCommand, CourseDownloadSettingsSaveCommand>();
            containerRegistry.Register<ICourseDownloadSettingsCloseCommand, CourseDownloadSettingsCloseCommand>();

            /* Register the barcode settings the control panel and the EvviVan screen open (no module of their own) */
            containerRegistry.Register<IAdminUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminSaveUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminSaveUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminBarcodeControlPanelViewCommand, BriraTix.Barcode.Commands.AdminBarcodeControlPanelViewCommand>();
            containerRegistry.Register<IAdminCloseUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminCloseUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminSUUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminSUUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminSUSaveUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminSUSaveUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminSUControlPanelViewCommand, BriraTix.Barcode.Commands.AdminSUControlPanelViewCommand>();
            containerRegistry.Register<IAdminSUCloseUpdateBarcodeCommand, BriraTix.Barcode.Commands.AdminSUCloseUpdateBarcodeCommand>();
            containerRegistry.Register<IAdminUpdateBarcodeViewModel, BriraTix.Barcode.ViewModel.AdminUpdateBarcodeViewModel>();
            containerRegistry.Register<IAdminSUUpdateBarcodeViewModel, BriraTix.Barcode.ViewModel.AdminSUUpdateBarcodeViewModel>();
        }

        /// <summary>
        /// Nothing is created at startup; each type above is built only when a consumer first
        /// resolves it.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
