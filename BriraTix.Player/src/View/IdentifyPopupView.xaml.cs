/*
 * Identify popup code-behind: InitializeComponent builds the markup, then the player view model
 * becomes its data context.
 */
using BriraTix.Core.Interface;
using System.Windows;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for IdentifyPopupView.xaml
    /// </summary>
    public partial class IdentifyPopupView
    {
        public IdentifyPopupView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
