/*
 * Code-behind that builds the presentation options admin view and sets the supplied view model as
 * its data context, so all bindings resolve against it.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Display.View
{
    /// <summary>
    /// Interaction logic for DisplayPresentationOptionsAdminUpdate.xaml
    /// </summary>
    public partial class DisplayPresentationOptionsAdminUpdate : UserControl
    {
        public DisplayPresentationOptionsAdminUpdate(IDisplayPresentationOptionsAdminUpdateViewModel ViewModel)
        {
            InitializeComponent();

            this.DataContext = ViewModel;
        }
    }
}
