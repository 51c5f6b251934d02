/*
 * Hosts the self-service settings screen, using the injected view model as the data context for
 * its bindings.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.EvviVan.View;

/// <summary>
/// Interaction logic for SelfServiceSettingsView.xaml
/// </summary>
public partial class SelfServiceSettingsView : UserControl
{
    public SelfServiceSettingsView(ISelfServiceSettingsViewModel viewModel)
    {
        this.InitializeComponent();
        this.DataContext = viewModel;
    }
}
