/*
 * A view model for the settings screen that exposes commands resolved lazily from the Prism
 * container, plus worksite values taken from configuration. Roaming worksites are read from the
 * child nodes of webservices/roaming_work_sites. If those are empty, the current location is
 * written there as the only entry. The admin worksite getter checks the configured location
 * against that list and, when it is not found, rewrites the location to the first listed site.
 * Both string properties cache their first result, while WorkSiteValues refills one shared list on
 * every read.
 */
using BriraTix.Core.Interface;
using BriraTix.LMS.Model;
using BriraTix.LMS.ViewModel;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BriraTix.EvviVan.ViewModel
{
    public class AlchemyManagerSettingsViewModel : BriraTix.Core.Infrastructure.ObservableObject, IAlchemyManagerSettingsViewModel
    {
        private IViewControlPanelCommand _alchemyManagerSettingsViewControlPanelCommand;
        /// <summary>
        /// The ??= operator resolves the command on first access and returns the same instance
        /// afterwards.
        /// </summary>
        public ICommand AlchemyManagerSettingsViewControlPanelCommand => _alchemyManagerSettingsViewControlPanelCommand ??= _containerProvider.Resolve<IViewControlPanelCommand>();

        private IAlchemyManagerSettingsViewCommand _alchemyManagerSettingsViewCommand;
        public ICommand AlchemyManagerSettingsViewCommand => _alchemyManagerSettingsViewCommand ??= _containerProvider.Resolve<IAlchemyManagerSettingsViewCommand>();
       
        private IEvviVanClosecommand _evviVanClosecommand;
        public ICommand AlchemySettingCloseCommand => _evviVanClosecommand ??= _containerProvider.Resolve<IEvviVanClosecommand>();
       
        private IAlchemyManagerSettingDataSaveCommand _alchemyManagerSettingDataSaveCommand;
        public ICommand AlchemyManagerSettingDataSaveCommand => _alchemyManagerSettingDataSaveCommand ??= _containerProvider.Resolve<IAlchemyManagerSettingDataSaveCommand>();
       
        private readonly IMessages _sisMsg;
        private readonly IQuatetroConfig _sisConfig;
        private IAuthenicateWorksiteWebsiteViewCommand _authenicateWorksiteWebsiteViewCommand;
        public ICommand AuthenicateWorksiteWebsiteViewCommand => _authenicateWorksiteWebsiteViewCommand ??= _containerProvider.Resolve<IAuthenicateWorksiteWebsiteViewCommand>();
        /// <summary>
        /// Opens the course-download schedule; the name is the one the settings links bind to.
        /// </summary>
        public ICommand ChangeAutoCourseDownloadsViewCommand => _containerProvider.Resolve<IChangeAutoCourseDownloadsViewCommand>();
        public string ShowAll { get { return _sisMsg.getMessage("ShowAll"); } }
        /// <summary>
        /// The same list instance is handed to BindLmsWorkSiteValues on every WorkSiteValues read
        /// and returned to the caller.
        /// </summary>
        private readonly List<ILmsAdminWorkSiteValues> _lmsWorkSiteValues = new();
        private readonly LmsAdminWorkSiteValues objLmsWorkSiteValues = new();

        private string _lmsAdminWorkSite;
        private string _romaingWorkSites;
        private readonly IContainerProvider _containerProvider;

        public AlchemyManagerSettingsViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisMsg = containerProvider.Resolve<IMessages>();
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();

            var vm = _containerProvider.Resolve<ITokenManager>();
            // Resolving ITokenManager here clears the first-time worksite login flag as soon as
            // the settings view model is built.
            vm?.SetIsWorksiteLoginFirstTime(false);

        }

        public List<ILmsAdminWorkSiteValues> WorkSiteValues
        {
            get
            {
                // Passing LMSRomaingWorkSites means this read can create the roaming node in
                // configuration if it is missing.
                objLmsWorkSiteValues.BindLmsWorkSiteValues(_containerProvider, _lmsWorkSiteValues, LMSRomaingWorkSites);
                return _lmsWorkSiteValues;
            }

        }

        public string LMSAdminWorkSite
        {
            get
            {
                string selectedWorkSite = _sisConfig.getConfigValue("//webservices//location").Trim();
                string workSites = LMSRomaingWorkSites;
                // Contains runs against the whole comma-separated string, so it matches
                // substrings. For example, location "A" is treated as present in "AB,C".
                if (!workSites.Contains(selectedWorkSite))
                {
                    // For example, location "X" with roaming sites "A, B" gives "A", and the
                    // config location is then rewritten to "A".
                    selectedWorkSite = workSites.Split(',')[0].Trim();
                    _sisConfig.UpdateConfigValue("//webservices//location", selectedWorkSite);
                }
                // The check and any config update still run on every read, but after the first
                // read (or after a set) the cached value is returned.
                return _lmsAdminWorkSite ??= selectedWorkSite;
            }
            set
            {
                _lmsAdminWorkSite = value;
                RaisePropertyChanged(nameof(LMSAdminWorkSite));
            }
        }

        public string LMSRomaingWorkSites
        {
            get
            {
                string selectedWorkSite = _sisConfig.getConfigValue("//webservices//location").Trim();
                // When no roaming sites are stored, the current location becomes the single
                // roaming entry, so the Split in LMSAdminWorkSite always has at least one item.
                if(string.IsNullOrEmpty(_sisConfig.GetConfigValueOfChildNodes("//webservices//roaming_work_sites")))
                {
                    _sisConfig.AddNewNode("//webservices", "roaming_work_sites", selectedWorkSite);
                }
                return _romaingWorkSites ??= _sisConfig.GetConfigValueOfChildNodes("//webservices//roaming_work_sites");
            }
            set
            {
                // Setting the value only updates the cached copy and notifies bindings; nothing is
                // written to configuration.
                _romaingWorkSites = value;
                RaisePropertyChanged(nameof(LMSRomaingWorkSites));
            }
        }
    }
}
