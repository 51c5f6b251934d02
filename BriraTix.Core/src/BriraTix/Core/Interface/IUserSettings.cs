/*
 * Pairs a getter with a setter for three values: a language-changed flag, an expander state and a
 * login locale.
 */
namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Per-user settings kept between runs.
    /// </summary>
    public interface IUserSettings
    {
        bool GetIsLanguageChanged();
        void SetIsLanguageChanged(bool isLanguageChanged);
        bool GetExpanderState();
        void SetExpanderState(bool expanderState);
        string GetLoginLocale();
        void SetLoginLocale(string locale);
    }
}
