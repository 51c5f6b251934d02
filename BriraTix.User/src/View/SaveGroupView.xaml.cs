using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

/// <summary>
/// Saves the session's enrolled learners as a group under the typed name.
/// </summary>
public partial class SaveGroupView : UserControl
{
    public SaveGroupView(ISaveGroupViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
