/*
 * Loads the presentation view's markup and makes the view model passed to the constructor its
 * binding source.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Presentation.View;

/// <summary>
/// Interaction logic for PresentationView.xaml
/// </summary>
public partial class PresentationView : UserControl
{
	public PresentationView(IPresentationViewModel viewmodel)
	{
		InitializeComponent();
		// Bindings in the markup that name no other source resolve against this view model.
		DataContext = viewmodel;
	}
}
