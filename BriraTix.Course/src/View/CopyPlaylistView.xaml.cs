/*
 * Builds the copy-playlist control and binds its XAML to an edit-playlist view model supplied by
 * the caller.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Course.View;

/// <summary>
/// Interaction logic for CopyPlaylistView.xaml
/// </summary>
public partial class CopyPlaylistView : UserControl
{
    public CopyPlaylistView(
        IEditPlaylistViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
