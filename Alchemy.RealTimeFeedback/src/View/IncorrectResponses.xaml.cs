/*
 * Code-behind that loads its markup and binds it to the shared view-model instance, so it shows
 * the same state as the other views.
 */
namespace Alchemy.RealTimeFeedback.View;

using Prism.Ioc;
using BriraTix.Core.Interface;
using System.Windows;

/// <summary>
/// Interaction logic for IncorrectResponses.xaml
/// </summary>
public partial class IncorrectResponses
{
    public IncorrectResponses(IContainerProvider containerProvider)
    {
        InitializeComponent();

        DataContext = containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
    }
}
