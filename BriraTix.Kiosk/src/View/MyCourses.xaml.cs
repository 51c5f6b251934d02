/*
 * Code-behind that loads the control's XAML, then binds it to a view model resolved from the Prism
 * container.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Windows.Controls;

namespace BriraTix.Kiosk.View;

/// <summary>
/// MyCourses.xaml code behind, </summary>
public partial class MyCourses : UserControl
{
    public MyCourses(IContainerProvider containerProvider)
    {
        InitializeComponent();
        DataContext = containerProvider.Resolve<IMyCoursesViewModel>();
    }
}
