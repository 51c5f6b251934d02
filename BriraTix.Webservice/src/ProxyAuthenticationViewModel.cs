/*
 * Backs the proxy credential prompt. It holds the user ID and password the user types in, raising
 * change notifications so bindings update. It also supplies localized captions, which are looked
 * up once through IMessages and cached. The OK and Close commands are resolved from the container
 * the first time they are read. The view model is what ProxyAuthenticateOkCommand expects as its
 * command parameter when reading the entered credentials.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

public class ProxyAuthenticationViewModel : ObservableObject, IWebserviceProxyAuthenticationViewModel
{
    private readonly IContainerProvider _containerProvider;
    private IMessages _sisMsg;
    /// <summary>
    /// Public so the lazily resolved command instances can be read or replaced from outside; null
    /// until the matching property is first read.
    /// </summary>
    public IWebserviceProxyAuthenticationOkCommand _authenticationProxy;
    public IWebserviceProxyAuthenticationCloseCommand _closeCommand;
    private IRegionManager _regionManager;
    /// <summary>
    /// These caption properties are set once in the constructor from the cached message getters
    /// below and raise no change notifications, so later assignments are not pushed to bindings.
    /// </summary>
    public String _usernameLabelText { get; set; }
    public String _passwordLabelText { get; set; }
    public string _titleText { get; set; }
    public String _authenticateButtonText { get; set; }
    public String _CancelButtonText { get; set; }
    public String _instructionsText { get; set; }
    public event EventHandler requestClose;
    private UserControl _view { get; set; }

    /// <summary>
    /// Read by ProxyAuthenticateOkCommand when the view model is passed as the command parameter;
    /// null until the user enters a value.
    /// </summary>
    public String ProxyUserID
    {
        get { return proxyUserID; }
        set
        {
            proxyUserID = value;
            RaisePropertyChanged("ProxyUserID");
        }
    }

    public String ProxyPassword
    {
        get { return proxyPassword; }
        set
        {
            proxyPassword = value;
            RaisePropertyChanged("ProxyPassword");
        }
    }

    private string proxyUserID;
    private string proxyPassword;
    private string _authenticateTitleText;

    public string AuthenticateTitleText
    {
        get
        {
            // The ??= lookup runs only while the cache is null, so a message provider returning
            // null is asked again on each read.
            return _authenticateTitleText ??= _sisMsg.getMessage("AuthenticateProxyCredentials");
        }
    }

    private string _authenticationButtonText;

    public string AuthenticateButtonText
    {
        get
        {
            return _authenticationButtonText ??= _sisMsg.getMessage("OK");
        }
    }

    private string _authenticationCancelButtonText;

    public string AuthenticateCancelButtonText
    {
        get
        {
            return _authenticationCancelButtonText ??= _sisMsg.getMessage("Cancel");
        }
    }

    private string _authenticationUserNameLabelText;

    public string AuthenticateUserNameLabelText
    {
        get
        {
            return _authenticationUserNameLabelText ??= _sisMsg.getMessage("Username");
        }
    }

    private string _authenticationPasswordLabelText;

    public string AuthenticatePasswordLabelText
    {
        get
        {
            return _authenticationPasswordLabelText ??= _sisMsg.getMessage("Password");
        }
    }

    private string _proxyAuthenticationInstructionMessage;

    public string ProxyAuthenticationInstructionMessage
    {
        get
        {
            return _proxyAuthenticationInstructionMessage ??= _sisMsg.getMessage("WebServiceProxyAuthentication");
        }
    }

    public ICommand ProxyAuthenticateCommand
    {
        get
        {
            // Resolved on first access rather than in the constructor, so the command instance is
            // created only once the view binds to it.
            return _authenticationProxy ??= _containerProvider.Resolve<IWebserviceProxyAuthenticationOkCommand>();
        }
    }

    public ICommand ProxyAuthenticationCloseCommand
    {
        get { return _closeCommand ??= _containerProvider.Resolve<IWebserviceProxyAuthenticationCloseCommand>(); }
    }

    /// <summary>
    /// _sisMsg must be resolved before the caption getters are called below, because each getter
    /// calls into it.
    /// </summary>
    public ProxyAuthenticationViewModel(IContainerProvider containerProvider, IRegionManager rvr)
    {
        _containerProvider = containerProvider;
        _regionManager = rvr;
        _view = null;
        _sisMsg = _containerProvider.Resolve<IMessages>();

        // Each assignment reads a lazy getter, which also fills that getter's cache, so the later
        // property reads return the same strings.
        _instructionsText = ProxyAuthenticationInstructionMessage;
        _titleText = AuthenticateTitleText;
        _authenticateButtonText = AuthenticateButtonText;
        _CancelButtonText = AuthenticateCancelButtonText;
        _usernameLabelText = AuthenticateUserNameLabelText;
        _passwordLabelText = AuthenticatePasswordLabelText;
        // Set at construction so a bound focus behaviour can act as soon as the view is shown.
        IsFocused = true;
    }

    public String InstructionsText
    {
        get { return _instructionsText; }
        set
        {
            _instructionsText = value;
            RaisePropertyChanged("InstructionsText");
        }
    }

    private bool _isFocused;

    public bool IsFocused
    {
        get { return _isFocused; }
        set
        {
            // The field ends up holding value, and a notification is raised on every set,
            // including when the value is unchanged.
            _isFocused = false;
            _isFocused = value;
            RaisePropertyChanged("IsFocused");
        }
    }
}
