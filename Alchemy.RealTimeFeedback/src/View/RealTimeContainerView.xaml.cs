/*
 * Code-behind that loads its markup and binds it to the shared view-model instance, so it shows
 * the same state as the other views.
 */
namespace Alchemy.RealTimeFeedback.View;

using Prism.Ioc;
using BriraTix.Core.Interface;
using System.Windows;

/// <summary>
/// Interaction logic for RealTimeContainerView.xaml
/// </summary>
public partial class RealTimeContainerView
{
    public RealTimeContainerView(IContainerProvider containerProvider)
    {
        InitializeComponent();

        DataContext = containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
    }
}
