/*
 * Code-behind that loads its markup and binds it to the view-model instance registered under the
 * singleton name.
 */
namespace Alchemy.RealTimeFeedback.View;

using Prism.Ioc;
using BriraTix.Core.Interface;
using System.Windows;

/// <summary>
/// Interaction logic for CourseSummary.xaml
/// </summary>
public partial class CourseSummary
{
    public CourseSummary(IContainerProvider containerProvider)
    {
        InitializeComponent();

        DataContext = containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
    }
}
