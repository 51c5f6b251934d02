/*
 * Code-behind that only builds the XAML; no DataContext is set here.
 */
using System.Windows.Controls;

namespace BriraTix.User.View;
    public partial class ManageEnrolledUsersInfoView : UserControl
    {
        public ManageEnrolledUsersInfoView() {
            InitializeComponent();
        }
    }
