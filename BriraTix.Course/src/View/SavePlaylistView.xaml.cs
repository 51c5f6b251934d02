/*
 * Builds the XAML-defined content and sets the injected ISavePlaylistViewModel as DataContext,
 * which the view's bindings resolve against by default.
 */
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for SavePlaylistView.xaml
    /// </summary>
    public partial class SavePlaylistView
    {
        public SavePlaylistView(ISavePlaylistViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
