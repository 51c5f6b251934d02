using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.EvviVan.View;

/// <summary>
/// Interaction logic for EvviVanView.xaml
/// </summary>
public partial class EvviVanView : UserControl
{
    /// <summary>
    /// Bindings resolve against the injected view model once DataContext is assigned below.
    /// </summary>
    public EvviVanView(IEvviVanViewModel ViewModel)
    {
        this.InitializeComponent();
        this.DataContext = ViewModel;
    }
}
