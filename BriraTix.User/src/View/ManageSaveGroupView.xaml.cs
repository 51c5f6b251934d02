/*
 * Code-behind that builds the XAML and binds it to the supplied IManageSaveGroupViewModel.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;    
public partial class ManageSaveGroupView : UserControl
    {
        public ManageSaveGroupView(IManageSaveGroupViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
