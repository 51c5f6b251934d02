/*
 * Code-behind that builds the display settings admin view and binds it to the view model it is
 * given, which supplies every binding.
 */
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Display.View
{
    /// <summary>
    /// Interaction logic for DisplayAdminUpdate.xaml
    /// </summary>
    public partial class DisplayAdminUpdate : UserControl
    {
        public DisplayAdminUpdate(IDisplayAdminUpdateViewModel ViewModel)
        {
            InitializeComponent();

            this.DataContext = ViewModel;
        }
    }
}
