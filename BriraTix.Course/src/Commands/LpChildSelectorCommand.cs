/*
 * Opens a child window in which the user picks among learning-plan parent items. Execute accepts
 * three kinds of parameter: a single IMenuParentItem, a single ITreeItem, or an
 * ObservableCollection<object> of tree items. From these it fills the view model's
 * MultiChildCollection and sorts it by Priority. It then places LpChildSelectorView in region
 * "CPRegionName", shows the 400x400 child window and hides that window's close button. If nothing
 * qualifies, or the parameter is of any other type, no window is opened.
 */
namespace BriraTix.Course.Commands;

using Core.Infrastructure;
using Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System.Collections.ObjectModel;
using View;

/// <summary>
/// Defines the <see cref="LpChildSelectorCommand" />
/// </summary>
public class LpChildSelectorCommand : ILpChildSelectorCommand
{
    #region Fields

    /// <summary>
    /// Defines the _customLogger
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Defines the _lpChildSelectorViewModel
    /// </summary>
    private readonly ILpChildSelectorViewModel _lpChildSelectorViewModel;

    /// <summary>
    /// Defines the _regionManager
    /// </summary>
    private readonly IRegionManager _regionManager;

    /// <summary>
    /// Defines the _containerProvider
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// Defines the _closeButtonHider
    /// </summary>
    private CloseButtonHider _closeButtonHider;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="LpChildSelectorCommand"/> class.
    /// </summary>
    /// <param name="rm">The rm<see cref="IRegionManager"/></param>
    /// <param name="logger">The logger<see cref="ICustomLogger"/></param>
    /// <param name="lpChildSelectorViewModel">The lpChildSelectorViewModel<see cref="ILpChildSelectorViewModel"/></param>
    /// <param name="containerProvider">The containerProvider<see cref="IContainerProvider"/></param>
    public LpChildSelectorCommand(IRegionManager rm, ICustomLogger logger,
        ILpChildSelectorViewModel lpChildSelectorViewModel, IContainerProvider containerProvider)
    {
        try
        {
            _regionManager = rm;
            _lpChildSelectorViewModel = lpChildSelectorViewModel;
            _containerProvider = containerProvider;
            _customLogger = logger;
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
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
    /// <param name="param">The param<see cref="object"/></param>
    public void Execute(object param)
    {
        try
        {
            // Reset first so that only the collection path below leaves this true; the
            // single-parent and single-tree-item paths report false.
            _lpChildSelectorViewModel.InAssignments = false;
            IMenuParentItem? selectedParentItem = param as IMenuParentItem;

            // A lone parent item is shown as it is, without the child-count, enrollment and filter
            // checks applied to tree items below; its TreeItem becomes the selected plan.
            if (selectedParentItem != null)
            {
                _lpChildSelectorViewModel.SelectedLearningPlan = selectedParentItem.TreeItem;
                _lpChildSelectorViewModel.MultiChildCollection = new ObservableCollection<IMenuParentItem> { selectedParentItem };
            }
            else
            {
                ObservableCollection<object> treeItems = new();
                // A single tree item is wrapped in a one-element collection so it goes through the
                // same loop as a collection parameter.
                ITreeItem? treeItem = param as ITreeItem;
                if (treeItem != null)
                {
                    treeItems.Add(treeItem);
                }
                else
                {
                    // Any other parameter, null included, ends the command here with only
                    // InAssignments changed.
                    var items = param as ObservableCollection<object>;
                    if (items == null)
                        return;

                    treeItems = items;

                    _lpChildSelectorViewModel.InAssignments = true;
                }
                _lpChildSelectorViewModel.MultiChildCollection = new ObservableCollection<IMenuParentItem>();
                foreach (var item in treeItems)
                {
                    // Overwritten on each pass, so with several tree items the last one processed
                    // stays as SelectedLearningPlan.
                    _lpChildSelectorViewModel.SelectedLearningPlan = (item as ITreeItem);
                    foreach (var parentItem in (item as ITreeItem).MenuParentItems.Where(parentItem => parentItem.ChildrenCourses.Any(childrenCourse => childrenCourse.CourseFiltered == false)))
                    {
                        // A parent is kept when it has at least one unfiltered child course, more
                        // than one child, and is not enrolled. ParentName deduplicates across tree
                        // items. For example, a parent named A with 3 children in two different
                        // plans is added once, from the first plan.
                        if (parentItem.ChildrenCount > 1 && !parentItem.ParentEnrolled && !_lpChildSelectorViewModel.MultiChildCollection.Any(x => x.ParentName == parentItem.ParentName))
                        {
                            _lpChildSelectorViewModel.MultiChildCollection.Add(parentItem);
                        }
                    }

                }

                //if LPs do not have multiple child then return no movement

                if (_lpChildSelectorViewModel.MultiChildCollection.Count == 0)
                {
                    // No qualifying parent means there is nothing to choose from, so the window is
                    // not shown.
                    return;
                }
            }

            // Both the single-parent and tree paths reach this sort, which builds a new collection
            // ordered by ascending Priority.
            _lpChildSelectorViewModel.MultiChildCollection = new ObservableCollection<IMenuParentItem>(_lpChildSelectorViewModel.MultiChildCollection.OrderBy(i => i.Priority));
            int width = 400, height = 400;
            var messages = _containerProvider.Resolve<IShowChildWindow>();
            messages.InitializeChildWindow(_containerProvider, width, height);

            var region = _regionManager.Regions["CPRegionName"];
            var view = _containerProvider.Resolve<LpChildSelectorView>();

            if (region.Views.Any())
            {
                // The region holds one view: an earlier one is removed before the new view is
                // added.
                region.Remove(region.Views.First());
            }

            region.Add(view);

            messages.PopupChildWindow(false);
            var window = _containerProvider.Resolve<IMessages>().ChildWindow as System.Windows.Window;
            // Hiding is queued on the window's dispatcher rather than run at once, after the popup
            // call above. If ChildWindow is not a Window, the close button is left alone.
            window?.Dispatcher.BeginInvoke(() =>
           {
               _closeButtonHider = new CloseButtonHider(window);
               _closeButtonHider.Hide();
           });
        }
        catch (Exception ex)
        {
            // Failures anywhere in Execute are logged and not rethrown, so a partly updated view
            // model can remain.
            _customLogger.LogExceptionMessage(ex);
        }
    }
}
