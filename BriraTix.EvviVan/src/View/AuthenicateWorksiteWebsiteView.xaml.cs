using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;
namespace BriraTix.EvviVan.View;

public partial class AuthenicateWorksiteWebsiteView : UserControl
{
    public AuthenicateWorksiteWebsiteView(IAuthenicateWorksiteWebsiteViewModel vm)
    {
        this.InitializeComponent();
        DataContext = vm;
    }

    /// <summary>
    /// Passes the entered manager URL to the view model.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnNextButtonClick(object sender, RoutedEventArgs e)
    {
        // DataContext must still be the injected view model; any other object leaves context null
        // here.
        var context = (DataContext as IAuthenicateWorksiteWebsiteViewModel);
        // The text is passed exactly as typed, including when it is empty.
        context.OnNextButtonClick(managerUrlTextBox.Text);
    }
}
