/*
 * Code-behind that builds the XAML and binds it to the supplied IEnrollUserViewModel, with no
 * other logic.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;
    public partial class EnrollUserView : UserControl
    {
        public EnrollUserView(IEnrollUserViewModel viewmodel) {
            InitializeComponent();
            DataContext = viewmodel;
        }
    }
