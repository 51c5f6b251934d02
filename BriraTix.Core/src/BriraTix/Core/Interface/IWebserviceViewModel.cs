/*
 * Exposes the window's bound state: a BackgroundWorker, display strings, an int progress value and
 * a get-only collection of text lines.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The web service progress window.
    /// </summary>
    public interface IWebserviceViewModel
    {
        BackgroundWorker SimpleBackgroundWorker { get; set; }
        string Title { get; set; }
        string WebServiceIcon { get; set; }
        string WebserviceDownloadSubTitle { get; set; }
        string StatusImage { get; set; }
        /// <summary>
        /// Visibility values are held as strings, not bools, unlike ShowDownloadContent.
        /// </summary>
        string isProgressVisible { get; set; }
        string isContinueVisible { get; set; }
        string ButtonVisible { get; set; }
        string CompleteImageVisible { get; set; }
        string CloseButton { get; set; }
        int Progress { get; set; }
        bool ShowDownloadContent { get; set; }
        ObservableCollection<string> SoapText { get; }
    }
}
