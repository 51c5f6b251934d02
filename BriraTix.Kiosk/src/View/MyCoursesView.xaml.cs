/*
 * Shows the user's courses using a view model resolved from the container after the markup loads,
 * and hides both on-screen keyboards once the view has loaded.
 */
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Kiosk.View;

/// <summary>
///     Interaction logic for MyCoursesView.xaml
/// </summary>
public partial class MyCoursesView
{
    public MyCoursesView(IContainerProvider containerProvider)
    {
        InitializeComponent();
        DataContext = containerProvider.Resolve<IMyCoursesViewModel>();
    }

    private void MyCourses_Loaded(object sender, RoutedEventArgs e)
    {
        WindowHelper.HideOnScreenKeyboard();
        WindowHelper.HideVirtualKeyboard();
    }
}
