using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

/// <summary>
/// Restoring the last group with clickers: members still to press on the left, members back in
/// the session on the right.
/// </summary>
public partial class RestoreRemoteGroupView : UserControl
{
    public RestoreRemoteGroupView(IRestoreRemoteGroupViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
