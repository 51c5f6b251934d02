/*
 * Backs a language-choice child window: Languages comes from the localization service, the view
 * sets SelectedLanguage, and either command closes the window through IShowChildWindow. Apply
 * writes the choice to the config's StartupLocale and raises Applied only when the value actually
 * changed; exceptions from either command are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Commands;
using Prism.Ioc;

namespace BriraTix.Modes.ViewModel
{
    public class ShowLanguageListViewModel : ObservableObject, IShowLanguageListViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _sisConfig;
        private readonly ICustomLogger _customLogger;
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// GetLanguages is called again on every read of this property, so the list is not cached
        /// here.
        /// </summary>
        public IDictionary<string, string> Languages => _localizationService.GetLanguages();

        public string SelectedLanguage { get; set; }

        public event Action<string> Applied;

        public ICommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        public ShowLanguageListViewModel(IContainerProvider containerProvider, IQuatetroConfig sisConfig, ICustomLogger customLogger, ILocalizationService localizationService)
        {
            _containerProvider = containerProvider;
            _sisConfig = sisConfig;
            _customLogger = customLogger;
            _localizationService = localizationService;

            ApplyCommand = new DelegateCommand(Apply);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void Apply()
        {
            try
            {
                // With StartupLocale "en" and SelectedLanguage "en", or with nothing selected, the
                // config is left alone and Applied is not raised, but the window still closes.
                if (SelectedLanguage != null && _sisConfig.StartupLocale != SelectedLanguage)
                {
                    _sisConfig.StartupLocale = SelectedLanguage;
                    Applied?.Invoke(SelectedLanguage);
                }

                // The close is reached only if the locale update and the Applied handlers do not
                // throw; otherwise the exception is logged and the window stays open.
                _containerProvider.Resolve<IShowChildWindow>()?.CloseChildWindow(_containerProvider);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }

        private void Cancel()
        {
            try
            {
                _containerProvider.Resolve<IShowChildWindow>()?.CloseChildWindow(_containerProvider);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }
    }
}
