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
	}
}
