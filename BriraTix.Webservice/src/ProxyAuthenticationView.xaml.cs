using System.Windows.Controls;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice;

public partial class ProxyAuthenticationView : UserControl
{
	public ProxyAuthenticationView(IWebserviceProxyAuthenticationViewModel vm, IContainerProvider containerProvider)
	{
		// DataContext is set before InitializeComponent, so bindings resolve against the view
		// model from the start.
		base.DataContext = vm;
		InitializeComponent();
		// A PasswordBox's password cannot be bound, so it is handed to the view model as typed.
		txtPassword.PasswordChanged += (sender, e) => vm.ProxyPassword = txtPassword.Password;
	}
}
