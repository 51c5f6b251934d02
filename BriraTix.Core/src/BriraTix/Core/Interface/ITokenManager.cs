namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The manager sign-in session: tokens, manager URL, locale and the login error prompt.
    /// </summary>
    public interface ITokenManager
    {
        string GetManagerToken();
        string GetWorksiteManagerToken();
        void SetWorksiteManagerToken(string token);
        string GetQuatetroRoleToken();
        Alchemy.RestApi.Interfaces.IAuthenticationToken GetQuatetroRoleAuthenticationToken();
        bool GetIsSignedIn();
        void ClearSession();
        void SetManagerURL(string url);
        string GetInputWorksiteManagerURL();
        void SetInputWorksiteManagerURL(string url);
        string ScrubUrl(string url);
        bool TestInternet();
        bool IsWebView2Installed(ICustomLogger logger);
        void SetIsWorksiteLogin(bool isWorksiteLogin);
        void SetIsWorksiteLoginFirstTime(bool isFirstTime);
        void SetIsTimeOutDisabledForCourseViewer(bool isDisabled);
        string GetLocaleFullName();
        string GetLocaleFromFullName(string fullName);
        void SetLocale(string locale);
        string GetSetupLocaleTranslation(string key);
        string GetErrorTitle();
        void SetErrorTitle(string title);
        string GetErrorMessage();
        void SetErrorMessage(string message);
        bool GetIsErrorPromptShown();
        void SetIsErrorPromptShown(bool isShown);

        /// <summary>
        /// What the sign-in window reads and records: the manager address it signs in to, whether
        /// the sign-in is for the worksite selection, and the token a facilitator sign-in returns.
        /// </summary>
        string GetManagerURL();
        bool GetIsWorksiteLogin();
        void SetManagerToken(Alchemy.RestApi.Interfaces.IAuthenticationToken token);
    }
}
