namespace BriraTix.Course.Commands;

using Core.Interface;
using Prism.Ioc;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using Core.Infrastructure;

/// <summary>
/// Defines the <see cref="MoveUpEnrolledCourseCommand" />
/// </summary>
public class MoveUpEnrolledCourseCommand : IMoveUpEnrolledCourseCommand
{
    #region Fields

    /// <summary>
    /// Defines the _courseViewModel
    /// </summary>
    private readonly ICourseViewModel _courseViewModel;

    /// <summary>
    /// Defines the _customLogger
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Defines the _presentationViewModel
    /// </summary>
    private readonly IPresentationViewModel _presentationViewModel;

    /// <summary>
    /// Defines the _containerProvider
    /// </summary>
    private readonly IContainerProvider _containerProvider;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="MoveUpEnrolledCourseCommand"/> class.
    /// </summary>
    /// <param name="containerProvider">The containerProvider<see cref="IContainerProvider"/></param>
    /// <param name="viewmodel">The viewmodel<see cref="ICourseViewModel"/></param>
    /// <param name="presentationVm">The presentationVm<see cref="IPresentationViewModel"/></param>
    public MoveUpEnrolledCourseCommand(IContainerProvider containerProvider, ICourseViewModel viewmodel, IPresentationViewModel presentationVm)
    {
        try
        {
            _containerProvider = containerProvider;
            _courseViewModel = viewmodel;
            _presentationViewModel = presentationVm;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// The CanExecute
    /// </summary>
    /// <param name="parameter">The parameter<see cref="object"/></param>
    /// <returns>The <see cref="bool"/></returns>
    public bool CanExecute(object? parameter) => true;

    /// <summary>
    /// Defines the CanExecuteChanged
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// The Execute
    /// </summary>
    /// <param name="listView">The listView<see cref="object"/></param>
    public void Execute(object listView)
    {
        try
        {
            // The parameter must be the ListView itself, because the selection index is read from
            // it.
            if (listView is not ListView lstView)
                return;

            int selectedIndex = lstView.SelectedIndex;

            // -1 means nothing is selected.
            if (selectedIndex < 0)
                return;

            // The shared enrolled list from the container. Indexes assume the ListView shows it in
            // the same order.
            ObservableCollection<IMenuCourseItem> courseEnrolledList = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

            if (courseEnrolledList.Count <= 0)
                return;

            // The first item cannot move up. It is only scrolled into view.
            if (selectedIndex == 0)
            {
                lstView.ScrollIntoView(lstView.Items[selectedIndex]);
                return;
            }

            // Taken courses are pinned. Neither the selected course nor the one above may be
            // taken. For example, in [A(taken), B] moving B up does nothing.
            if (courseEnrolledList[selectedIndex - 1].CourseTaken || courseEnrolledList[selectedIndex].CourseTaken)
                return;

            // Swapped in place through the indexer, so the list keeps its length and no other
            // position changes.
            IMenuCourseItem temp = courseEnrolledList[selectedIndex - 1];
            courseEnrolledList[selectedIndex - 1] = courseEnrolledList[selectedIndex];
            courseEnrolledList[selectedIndex] = temp;

            // Refreshes the default view so the ListView reflects the new order.
            CollectionViewSource.GetDefaultView(courseEnrolledList).Refresh();

            // Both view models move the selection with the item. For example, index 3 becomes 2.
            _courseViewModel.EnrolledIndexSelected = selectedIndex - 1;
            _presentationViewModel.EnrolledIndexSelected = selectedIndex - 1;

            lstView.ScrollIntoView(lstView.Items[selectedIndex - 1]);
        }
        catch (Exception ex)
        {
            _customLogger.LogExceptionMessage(ex);
        }
    }
}
