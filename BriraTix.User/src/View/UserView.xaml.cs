using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

/// <summary>
/// The participant screen: learner list on the left, the session's enrolled learners on the right
/// (regions filled by UserModule).
/// </summary>
public partial class UserView : UserControl
{
    public UserView(IUserViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
