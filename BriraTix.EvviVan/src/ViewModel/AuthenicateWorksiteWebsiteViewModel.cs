using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.EvviVan.ViewModel
{
    /// <summary>
    /// Class AuthenicateWorksiteWebsitewViewModel
    /// Implements the <see cref="ObservableObject" />
    /// Implements the <see cref="IAuthenicateWorksiteWebsiteViewModel" />
    /// </summary>
    /// <seealso cref="ObservableObject" />
    /// <seealso cref="IAuthenicateWorksiteWebsiteViewModel" />
    public class AuthenicateWorksiteWebsiteViewModel : ObservableObject, IAuthenicateWorksiteWebsiteViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The container provider
        /// </summary>
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// The alchemy manager settings view control panel command
        /// </summary>
        private IViewControlPanelCommand _alchemyManagerSettingsViewControlPanelCommand;

        /// <summary>
        /// The facilitator login view command
        /// </summary>
        private IFacilitatorLoginViewCommand _loginViewCommand;

        /// <summary>
        /// The logger
        /// </summary>
        private ICustomLogger logger;

        /// <summary>
        /// The token manager
        /// </summary>
        private ITokenManager tokenManager;

        /// <summary>
        /// The message file
        /// </summary>
        private IMessages _msgFile;

        /// <summary>
        /// The quatetro configuration
        /// </summary>
        private IQuatetroConfig _quatetroConfig;

        /// <summary>
        /// The authenicate worksite website view close command
        /// </summary>
        private IAuthenicateWorksiteWebsiteViewCloseCommand _authenicateWorksiteWebsiteViewCloseCommand;
        /// <summary>
        /// The connection established
        /// </summary>
        private bool successfulSetup;

        /// <summary>
        /// Gets the authenicate worksite website view close command.
        /// </summary>
        /// <value>The authenicate worksite website view close command.</value>
        public ICommand AuthenicateWorksiteWebsiteViewCloseCommand
        {
            get
            {
                return _authenicateWorksiteWebsiteViewCloseCommand ?? (_authenicateWorksiteWebsiteViewCloseCommand = _containerProvider.Resolve<IAuthenicateWorksiteWebsiteViewCloseCommand>());
            }
        }

        /// <summary>
        /// Gets the alchemy manager settings loginview control panel command.
        /// </summary>
        /// <value>The alchemy manager settings login view control panel command.</value>
        public ICommand AlchemyManagerSettingsViewControlPanelCommand
        {
            get { return _alchemyManagerSettingsViewControlPanelCommand ?? (_alchemyManagerSettingsViewControlPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>()); }
        }

        /// <summary>
        /// Gets the login view command.
        /// </summary>
        /// <value>The login view command.</value>
        public ICommand LoginViewCommand 
        {
            get { return _loginViewCommand ?? (_loginViewCommand = _containerProvider.Resolve<IFacilitatorLoginViewCommand>()); }
        }
        /// <summary>
        /// Message shown to the user
        /// </summary>
        private string _message = "";
        /// <summary>
        /// Message, URL, CancelVisible and Margin raise PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// The URL to be displayed if set (first run). Defaults to empty
        /// </summary>
        private string _url = "";
        public string URL
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    OnPropertyChanged(nameof(URL));
                }
            }
        }

        /// <summary>
        /// Cancel option visible 
        /// </summary>
        private Visibility _cancelVisible;
        public Visibility CancelVisible
        {
            get { return _cancelVisible; }
            set
            {
                if (_cancelVisible != value)
                {
                    _cancelVisible = value;
                    OnPropertyChanged(nameof(CancelVisible));
                }
            }
        }

        /// <summary>
        /// Margin ajusted to additional button
        /// </summary>
        private Thickness _margin = new Thickness(10d, 10d, 5d, 10d);
        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                if (_margin != value)
                {
                    _margin = value;
                    OnPropertyChanged(nameof(Margin));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This raises the PropertyChanged event declared in this class. The four properties above
        /// notify through it, not through RaisePropertyChanged.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenicateWorksiteWebsiteViewModel" /> class.
        /// </summary>
        /// <param name="containerProvider">The container provider.</param>
        public AuthenicateWorksiteWebsiteViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            logger = containerProvider.Resolve<ICustomLogger>();
            tokenManager = containerProvider.Resolve<ITokenManager>();
            _msgFile = containerProvider.Resolve<IMessages>();
            _quatetroConfig = containerProvider.Resolve<IQuatetroConfig>();
            
            // The message is cleared so nothing shows before the first Next click. It already
            // starts empty, so no change notice is raised here.
            Message = "";
            string providedURL = _quatetroConfig.getConfigValue("//webservices//lms_url");
            // The configured portal address is offered only when it is set and is not the default
            // placeholder host. Otherwise the address field starts blank for the user to fill.
            URL = !string.IsNullOrEmpty(providedURL) && providedURL != "www.learning-portal.example" ? providedURL : "";
        }
        /// <summary>
        /// Sets the variables to display a close option
        /// </summary>
        /// <param name="isClosable"></param>
        public void SetClosable(bool isClosable)
        {
            // When closable, the cancel option is collapsed and the right margin widens from 5 to
            // 15. Otherwise cancel is shown with the narrower margin.
            if (isClosable)
            {
                Margin = new Thickness(10d, 10d, 15d, 10d);
                CancelVisible = Visibility.Collapsed;
            }
            else 
            {
                Margin = new Thickness(10d, 10d, 5 , 10d);
                CancelVisible = Visibility.Visible;

            }
        }
        /// <summary>
        /// Collect result of form and validate the connection to new worksite or manager service
        /// </summary>
        /// <param name="currentURL"></param>
        public void OnNextButtonClick(string currentURL)
        {
            logger.Log("User clicked on Next Button", Category.Info, Priority.High);
            // A wait cursor shows while the checks run; each branch ends by falling through to the
            // reset to the arrow.
            Mouse.OverrideCursor = Cursors.Wait;

            //URL Update
            string url = tokenManager.ScrubUrl(currentURL);
            // The scrubbed URL is saved as the manager URL before any check, so it stays saved
            // even when the checks fail. Only a successful run also records it as the input
            // worksite URL.
            tokenManager.SetManagerURL(url);
            logger.Log("Saved manager URL: " + url, Category.Info, Priority.High);

            //URL Check
            bool test = tokenManager.TestInternet();
            // Both checks run on every click. When both fail, the missing-WebView message is shown
            // rather than the internet message.
            bool webviewreplacement = tokenManager.IsWebView2Installed(logger);
            if (test && webviewreplacement)
            {
                logger.Log("Successfully established test connection to " + url, Category.Info, Priority.High);
                successfulSetup = true;
                tokenManager.SetInputWorksiteManagerURL(url);
                // This view is closed before the login view opens, and only when both checks
                // passed.
                AuthenicateWorksiteWebsiteViewCloseCommand.Execute(null);
                LoginViewCommand.Execute(null);

            }
            else if(! webviewreplacement)
            {
                successfulSetup = false;
                logger.Log("Unable to find a usable verison of WebView", Category.Info, Priority.High);
                Message = _msgFile.getMessage("UnableToFindUsableWebViewInstalled");
            } 
            else
            {
                successfulSetup = false;
                logger.Log("Unable to establish test connection to " + url, Category.Info, Priority.High);
                Message = _msgFile.getMessage("InternetConnectionRequiredMessage");
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
