/*
 * Builds the XAML-defined content, then binds it to the injected IEditPlaylistViewModel so
 * bindings resolve against that model.
 */
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for RenamePlaylistView.xaml
    /// </summary>
    public partial class RenamePlaylistView 
    {
        public RenamePlaylistView(IEditPlaylistViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

    }
}
