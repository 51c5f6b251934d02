/*
 * Code-behind that loads its markup and binds it to the shared view-model instance, so it shows
 * the same state as the other views.
 */
namespace Alchemy.RealTimeFeedback.View;

using Prism.Ioc;
using BriraTix.Core.Interface;
using System.Windows;

/// <summary>
/// Interaction logic for MissedLastQuestion.xaml
/// </summary>
public partial class MissedLastQuestion
{
    public MissedLastQuestion(IContainerProvider containerProvider)
    {
        InitializeComponent();

        DataContext = containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
    }
}
