/*
 * Hosts the alchemy manager settings screen, using the injected view model as the data context for
 * its bindings.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;
namespace BriraTix.EvviVan.View;

/// <summary>
/// Interaction logic for AlchemyManagerSettingsView.xaml
/// </summary>
public partial class AlchemyManagerSettingsView : UserControl
{
    public AlchemyManagerSettingsView(IAlchemyManagerSettingsViewModel vm)
    {
        this.InitializeComponent();
        DataContext = vm;
    }
}
