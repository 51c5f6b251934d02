using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IViewControlPanelCommand : ICommand
    {
        /// <summary>
        /// Set by the kiosk sign-in once the control panel may open without asking again.
        /// </summary>
        bool KioskControlPanelAuthenticationComplete { get; set; }
    }
}
