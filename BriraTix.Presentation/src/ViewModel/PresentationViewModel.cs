using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Commands;
using Prism.Ioc;

namespace BriraTix.Presentation.ViewModel;

/// <summary>
/// The screen before playing: the playlist about to be played and its state, and the button that
/// opens the player on it.
/// </summary>
public class PresentationViewModel : ObservableObject, IPresentationViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _messages;
    private int _enrolledIndexSelected = -1;
    private string _playListReady;
    private ICommand _playCommand;

    public PresentationViewModel(IContainerProvider containerProvider, IMessages messages)
    {
        _containerProvider = containerProvider;
        _messages = messages;
        _playListReady = messages.getMessage("PlayListReady");
    }

    public string NextButtonText => _messages.getMessage("NextButtonText");

    public string TabHeaderText => _messages.getMessage("Presentation");

    public ObservableCollection<IMenuCourseItem> Courses =>
        _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

    public int EnrolledIndexSelected
    {
        get => _enrolledIndexSelected;
        set
        {
            _enrolledIndexSelected = value;
            RaisePropertyChanged();
        }
    }

    public bool DefaultResponse { get; set; }

    public string PlayListReady
    {
        get => _playListReady;
        set
        {
            _playListReady = value;
            RaisePropertyChanged();
        }
    }

    public BitmapImage DragtoReorderSmallIcon { get; set; }

    /// <summary>Opens the player on the playlist, as Next does from this screen.</summary>
    public ICommand PlayCommand => _playCommand ??= new DelegateCommand(() => _containerProvider.Resolve<IPlayerViewCommand>().Execute(null));
}
