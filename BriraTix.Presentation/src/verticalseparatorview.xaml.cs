using System.Windows.Controls;

namespace BriraTix.Presentation.View;

/// <summary>
/// Interaction logic for VerticalSeparatorView.xaml
/// </summary>
public partial class VerticalSeparatorView : UserControl
{
	/// <summary>
	/// Parameterless, so XAML markup can instantiate this view directly.
	/// </summary>
	public VerticalSeparatorView()
	{
		InitializeComponent();
	}
}
