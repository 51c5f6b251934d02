/*
 * Builds the enrolled-courses info control and binds its XAML to a caller-supplied course view
 * model.
 */
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Course.View;

/// <summary>
/// Interaction logic for EnrolledCoursesInfoView.xaml
/// </summary>
public partial class EnrolledCoursesInfoView : UserControl
{
    public EnrolledCoursesInfoView(
        ICourseViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    /// <summary>
    /// The body is empty, so loading the control does no extra work.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }
}
