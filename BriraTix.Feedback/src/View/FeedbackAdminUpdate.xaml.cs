/*
 * Hosts the feedback admin settings screen. The container supplies the view model, which becomes
 * the data context once the XAML has loaded.
 */
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Feedback.View
{
    /// <summary>
    /// Interaction logic for FeedbackAdminUpdate.xaml
    /// </summary>
    public partial class FeedbackAdminUpdate
    {
        public FeedbackAdminUpdate(IFeedbackAdminUpdateViewModel ViewModel)
        {
            InitializeComponent();
            DataContext = ViewModel;
        }
    }
}
