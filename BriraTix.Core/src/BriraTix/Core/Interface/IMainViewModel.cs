/*
 * Main view model contract covering the next button text, URL type, help and facilitator sign-out
 * commands, total time, play and pause button visibility, a news timer with the current news
 * index, and whether an update is available.
 */
using System.Windows;
using System.Windows.Input;
using System.Timers;

namespace BriraTix.Core.Interface
{
    public interface IMainViewModel
    {
        string NextButtonText { get; }
        string URLType { get; set; }
        ICommand ViewHelpCommand { get; }
        ICommand FacilitatorLoginSignOutConfirmCommand { get; }
        string TotalTime { get; set; }
        Visibility PlayButtonVisibility { get; set; }
        Visibility PauseButtonVisibility { get; set; }
        int NewsItemsControlIndex { get; set; }
        System.Timers.Timer NewsTimer { get; set; }
        bool IsUpdateAvailable { get; set; }
        /// <summary>
        /// The three language members compare the selected language with the configured value, show
        /// a confirmation modal and set the language to the configured value.
        /// </summary>
        bool IsSelectedLanguageDifferentFromConfigValue();
        void DisplayLanguageChangeConfirmationModal();
        void SetLanguageToConfigValue();
    }
}
