using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Alchemy.Localization;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using BriraTix.Core.Interface;
using Microsoft.Web.WebView2.Core;

namespace BriraTix.Facilitator.Model
{
    /// <summary>
    /// The manager sign-in session of the player: the token of the signed-in facilitator, the one
    /// the worksite selection signs in with, the manager address, the sign-in windows' language
    /// and their error prompt. One instance is shared by the whole player.
    /// </summary>
    public class TokenManager : ITokenManager
    {
        private const string DefaultLocale = "en-US";

        /// <summary>
        /// The languages the sign-in language window lists, by the names it shows.
        /// </summary>
        private static readonly Dictionary<string, string> LocaleNames = new Dictionary<string, string>
        {
            { "en-US", "English (United States)" },
            { "en-GB", "English (United Kingdom)" },
            { "es-US", "Español (Estados Unidos)" },
            { "es-MX", "Español (México)" },
            { "fr-CA", "Français (Canada)" },
            { "fr-FR", "Français (France)" },
            { "pt-BR", "Português (Brazil)" },
            { "de-DE", "Deutsch (Deutschland)" },
            { "th-TH", "ภาษาไทย (ประเทศไทย)" }
        };

        private readonly IQuatetroRegistry _registry;
        private IAuthenticationToken _managerToken;
        private string _worksiteManagerToken;
        private string _managerURL;
        private string _inputWorksiteManagerURL;
        private string _locale = DefaultLocale;
        private string _errorTitle;
        private string _errorMessage;
        private bool _isWorksiteLogin;
        private bool _isWorksiteLoginFirstTime;
        private bool _isTimeOutDisabledForCourseViewer;
        private bool _isErrorPromptShown;

        public TokenManager(IQuatetroRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// Null until a facilitator has signed in.
        /// </summary>
        public string GetManagerToken() => _managerToken?.token;

        public void SetManagerToken(IAuthenticationToken token) => _managerToken = token;

        public bool GetIsSignedIn() => !string.IsNullOrEmpty(_managerToken?.token);

        public string GetWorksiteManagerToken() => _worksiteManagerToken;

        public void SetWorksiteManagerToken(string token) => _worksiteManagerToken = token;

        /// <summary>
        /// The player's own role token, the one the installation keeps in the registry (the SOAP
        /// calls send the same one).
        /// </summary>
        public string GetQuatetroRoleToken() => _registry.ManagerQuatetroToken;

        public IAuthenticationToken GetQuatetroRoleAuthenticationToken()
        {
            string token = GetQuatetroRoleToken();
            return string.IsNullOrEmpty(token) ? null : new AuthenticationToken { token = token };
        }

        /// <summary>
        /// Signing out forgets both tokens; the manager address and the language stay.
        /// </summary>
        public void ClearSession()
        {
            _managerToken = null;
            _worksiteManagerToken = null;
            _isWorksiteLogin = false;
        }

        public void SetManagerURL(string url) => _managerURL = url;

        public string GetManagerURL() => _managerURL;

        public string GetInputWorksiteManagerURL() => _inputWorksiteManagerURL;

        public void SetInputWorksiteManagerURL(string url) => _inputWorksiteManagerURL = url;

        public string ScrubUrl(string url) => ClientUrlHelper.ScrubUrl(url);

        /// <summary>
        /// True when the manager address answers at all, whatever its status code.
        /// </summary>
        public bool TestInternet()
        {
            if (string.IsNullOrEmpty(_managerURL)) return false;
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var response = client.GetAsync(_managerURL, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsWebView2Installed(ICustomLogger logger)
        {
            try
            {
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (Exception ex)
            {
                logger?.LogException(ex);
                return false;
            }
        }

        public void SetIsWorksiteLogin(bool isWorksiteLogin) => _isWorksiteLogin = isWorksiteLogin;

        public bool GetIsWorksiteLogin() => _isWorksiteLogin;

        public void SetIsWorksiteLoginFirstTime(bool isFirstTime) => _isWorksiteLoginFirstTime = isFirstTime;

        public void SetIsTimeOutDisabledForCourseViewer(bool isDisabled) => _isTimeOutDisabledForCourseViewer = isDisabled;

        public string GetLocaleFullName() => LocaleNames.TryGetValue(_locale, out var name) ? name : LocaleNames[DefaultLocale];

        public string GetLocaleFromFullName(string fullName) =>
            LocaleNames.FirstOrDefault(p => p.Value == fullName).Key ?? DefaultLocale;

        /// <summary>
        /// An empty or unknown locale falls back to English (United States).
        /// </summary>
        public void SetLocale(string locale) =>
            _locale = !string.IsNullOrEmpty(locale) && LocaleNames.ContainsKey(locale) ? locale : DefaultLocale;

        public string GetSetupLocaleTranslation(string key) => Translations.GetText(key, _locale);

        public string GetErrorTitle() => _errorTitle;

        public void SetErrorTitle(string title) => _errorTitle = title;

        public string GetErrorMessage() => _errorMessage;

        public void SetErrorMessage(string message) => _errorMessage = message;

        public bool GetIsErrorPromptShown() => _isErrorPromptShown;

        public void SetIsErrorPromptShown(bool isShown) => _isErrorPromptShown = isShown;
    }
}
