/*
 * Shows the EvviVan settings screen with the injected view model as data context, and keeps four
 * password boxes in step with string properties on that view model. The constructor copies the
 * stored values into the boxes once, and a shared change handler copies each later edit back,
 * choosing the property by which box raised the event.
 */
using BriraTix.Core.Interface;
using BriraTix.EvviVan.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.EvviVan.View;

/// <summary>
/// Interaction logic for EvviVanView.xaml
/// </summary>
public partial class EvviVanView : UserControl
{
    /// <summary>
    /// Set only when the view model is the concrete EvviVanViewModel; otherwise it stays null and
    /// both the initial copy and the change handler do nothing.
    /// </summary>
    private readonly EvviVanViewModel _viewModel;

    public EvviVanView(IEvviVanViewModel ViewModel)
    {
        this.InitializeComponent();
        this.DataContext = ViewModel;
        // A password box cannot be bound, so the stored passwords are copied in once and every
        // edit is copied back.
        _viewModel = ViewModel as EvviVanViewModel;
        if (_viewModel != null)
        {
            DownloadPasswordBox.Password = _viewModel.AlchmeySettingsDownloadPasswordValue;
            ConfirmDownloadPasswordBox.Password = _viewModel.AlchmeySettingsConfirmDownloadPasswordValue;
            UploadPasswordBox.Password = _viewModel.EvviVanUploadCmdPasswordValue;
            ConfirmUploadPasswordBox.Password = _viewModel.EvviVanUploadCmdConfirmPasswordValue;
        }
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (_viewModel == null) return;
        if (sender == DownloadPasswordBox) _viewModel.AlchmeySettingsDownloadPasswordValue = DownloadPasswordBox.Password;
        else if (sender == ConfirmDownloadPasswordBox) _viewModel.AlchmeySettingsConfirmDownloadPasswordValue = ConfirmDownloadPasswordBox.Password;
        else if (sender == UploadPasswordBox) _viewModel.EvviVanUploadCmdPasswordValue = UploadPasswordBox.Password;
        else _viewModel.EvviVanUploadCmdConfirmPasswordValue = ConfirmUploadPasswordBox.Password;
    }
}
