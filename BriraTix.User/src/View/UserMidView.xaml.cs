using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

/// <summary>
/// The buttons between the learner list and the enrolled list: remove, save and restore groups.
/// </summary>
public partial class UserMidView : UserControl
{
    public UserMidView(IUserViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
