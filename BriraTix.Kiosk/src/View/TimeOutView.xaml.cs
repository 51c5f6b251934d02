/*
 * Loads the control's XAML, then binds it to the injected logout-timer view model.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Kiosk.View;
public partial class TimeOutView : UserControl
{
    public TimeOutView(IUserLogoutTimerViewModel vm)
    {
        InitializeComponent();
        this.DataContext = vm;
    }
}
