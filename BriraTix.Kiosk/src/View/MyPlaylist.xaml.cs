/*
 * Shows the playlist using the courses view model, which is resolved from the container after the
 * markup loads.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Kiosk.View;

/// <summary>
///     Interaction logic for MyPlaylist.xaml
/// </summary>
public partial class MyPlaylist
{
    public MyPlaylist(IContainerProvider containerProvider)
    {
        InitializeComponent();
        DataContext = containerProvider.Resolve<IMyCoursesViewModel>();
    }
}
