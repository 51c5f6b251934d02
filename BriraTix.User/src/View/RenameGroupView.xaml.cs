using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

/// <summary>
/// Renames the group chosen in the manage dialog.
/// </summary>
public partial class RenameGroupView : UserControl
{
    public RenameGroupView(IEditGroupViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
