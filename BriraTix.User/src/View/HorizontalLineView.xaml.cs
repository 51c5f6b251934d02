using System.Windows.Controls;
namespace BriraTix.User.View;
/// <summary>
/// Interaction logic for HorizontalLineView.xaml
/// </summary>
public partial class HorizontalLineView : UserControl
{
    /// <summary>
    /// Needs no view model: the markup is an empty grid.
    /// </summary>
    public HorizontalLineView()
    {
        InitializeComponent();
    }
}
