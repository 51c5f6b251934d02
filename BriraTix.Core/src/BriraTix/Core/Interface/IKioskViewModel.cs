/*
 * Kiosk view model contract with commands for the update downloader and automatic course updates.
 * It also declares authentication, a facilitator check on key input, a tunable check for automatic
 * downloads, and methods that refresh the view, its text, the course titles and the language.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IKioskViewModel
    {
        ICommand StartUpdateDownloaderCommand { get; }
        ICommand StartAutomaticCourseUpdatesCommand { get; }
        void CheckTunableForAutomaticCourseDownloads();
        void Authenticate(object parameter);
        void CheckFacilitatorRequired(System.Windows.Input.KeyEventArgs e);
        void UpdateKioskView();
        void RefreshViewText();
        void RefreshCourseTitles(string loc = "");
        void RefreshLanguage(string language);
    }
}
