/*
 * Code-behind that only builds the XAML and sets the supplied IEditGroupViewModel as its binding
 * context.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;
    public partial class CopyGroupView : UserControl
    {
        public CopyGroupView(IEditGroupViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
