using System.Threading;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Reports.ViewModel;

//Provides the view model for the DownloadZipRecordsView
public class DownloadZipRecordsViewModel : ObservableObject, IDownloadZipRecordsViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IRegionManager _regionManager;
    private readonly IMessages _messages;
    private readonly IShowChildWindow _showChildWindow;
    /// <summary>
    /// Set through LinkThread; stays null if no thread was linked.
    /// </summary>
    private Thread zippingThread;

    public string _bodyText { get; set; } = string.Empty;
    public string _buttonText { get; set; } = string.Empty;

    public string BodyText
    {
        get { return _bodyText; }
        set
        {
            _bodyText = value;
            RaisePropertyChanged("BodyText");
        }
    }

    public string ButtonText
    {
        get { return _buttonText; }
        set
        {
            _buttonText = value;
            RaisePropertyChanged("ButtonText");
        }
    }

    public ICommand DownloadZipRecordsClose => new RelayCommand(OnClose);

    public DownloadZipRecordsViewModel(IContainerProvider containerProvider, IRegionManager regionManager, IMessages messages, IShowChildWindow showChildWindow, IDownloadZipRecordsCommand downloadZipRecordsCommand)
    {
        _containerProvider = containerProvider;
        _regionManager     = regionManager;
        _messages          = messages;
        _showChildWindow   = showChildWindow;
    }

    /// <summary>
    /// The three state setters go through BodyText and ButtonText, so a view already bound shows
    /// them.
    /// </summary>
    public void SetLoading()
    {
        _showChildWindow.SetIcon(_containerProvider, "BriraTix.Shell;component/Images/Icons-48/check-48.png");
        _showChildWindow.SetTitle(_containerProvider, _messages.getMessage("Loading"));
        BodyText   = _messages.getMessage("LoadingPleaseWait");
        ButtonText = _messages.getMessage("Cancel");
    }

    public void SetSuccess()
    {
        _showChildWindow.SetIcon(_containerProvider, "BriraTix.Shell;component/Images/Icons-48/check-48.png");
        _showChildWindow.SetTitle(_containerProvider, _messages.getMessage("Success"));
        BodyText   = _messages.getMessage("DownloadFinished");
        ButtonText = _messages.getMessage("OK");
    }

    public void SetFailure()
    {
        _showChildWindow.SetIcon(_containerProvider, "BriraTix.Shell;component/Images/Icons-48/error message-48.png");
        _showChildWindow.SetTitle(_containerProvider, _messages.getMessage("Error"));
        BodyText   = _messages.getMessage("DownloadFailed");
        ButtonText = _messages.getMessage("OK");
    }

    /// <summary>
    /// Removes only the first view in the region before closing the child window. A linked worker
    /// still zipping runs to its end: threads cannot be aborted on this runtime.
    /// </summary>
    public void OnClose()
    {
        if(_regionManager.Regions.ContainsRegionWithName("CPRegionName")){
            var region =  _regionManager.Regions["CPRegionName"];

            if(region.Views.Any()){
                var view = region.Views.First();
                region.Remove(view);
            }
        }
        
        _showChildWindow.CloseChildWindow(_containerProvider);
    }

    public void LinkThread(Thread t)
    {
        zippingThread = t;
    }
}
