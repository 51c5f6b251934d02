/*
 * Runs a popup where the user picks one child assignment of a parent course. LaunchPopup wraps the
 * parent in a one-item collection and opens a child window. It then puts a freshly resolved picker
 * view into the "CPRegionName" region and queues hiding of the window's close button.
 * OnLaunchChild reads the first selected child, closes the popup, and then publishes that child
 * through the event aggregator. OnCloseWindow clears the region and the collection, then closes
 * the child window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Kiosk.Model;
using BriraTix.Kiosk.View;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Kiosk.ViewModel;

public class AssignmentChildSelectorViewModel : ObservableObject
{
    private readonly IContainerProvider _containerProvider;

    private readonly IEventAggregator _eventAggregator;
    private readonly IRegionManager _regionManager;


    /// <summary>
    /// Holds only the parent passed to LaunchPopup, and is null after OnCloseWindow runs.
    /// </summary>
    private ObservableCollection<MyParentCourseItem> _parentCourseItem;

    public AssignmentChildSelectorViewModel(IContainerProvider containerProvider, IRegionManager regionManager,
        IEventAggregator eventAggregator, IEnrollCourseCommand enrollCourseCommand)
    {
        _eventAggregator = eventAggregator;
        _regionManager = regionManager;
        _containerProvider = containerProvider;
    }

    /// <summary>
    /// Each read of these properties builds a new command object.
    /// </summary>
    public ICommand LaunchChildCommand => new DelegateCommand(OnLaunchChild);
    public ICommand CancelCommand => new DelegateCommand(OnCloseWindow);

    public ObservableCollection<MyParentCourseItem> ParentCourseCollection
    {
        get => _parentCourseItem;
        set
        {
            _parentCourseItem = value;
            RaisePropertyChanged(nameof(ParentCourseCollection));
        }
    }

    public void LaunchPopup(MyParentCourseItem parent)
    {
        ParentCourseCollection = [parent];
        var childWindow = _containerProvider.Resolve<IShowChildWindow>();
        childWindow.InitializeChildWindow(_containerProvider, 400, 400, true, WindowStyle.SingleBorderWindow);
        var region = _regionManager.Regions["CPRegionName"];
        if (region.Views.Any()) region.Remove(region.Views.First());
        region.Add(_containerProvider.Resolve<AssignmentChildSelectorView>());
        childWindow.PopupChildWindow(false);
        var win = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
        // The hide is queued on the window's dispatcher so it runs after PopupChildWindow has
        // returned. If ChildWindow is not a Window, nothing is hidden.
        win?.Dispatcher.BeginInvoke(new Action(() =>
        {
            var closeButtonHider =
                new CloseButtonHider(win);
            closeButtonHider.Hide();
        }));
    }

    public void OnLaunchChild()
    {
        // If no child is selected, FirstOrDefault gives the default value, and that value is what
        // gets published.
        var selectedChild = ParentCourseCollection.FirstOrDefault().ChildrenCourses.FirstOrDefault(x => x.IsSelected);
        // Closing sets ParentCourseCollection to null, so the selection must be read before this
        // call.
        OnCloseWindow();
        _eventAggregator.GetEvent<CompositeEvents.ChildAssignmentSelectedEvent>().Publish(selectedChild);
    }

    public void OnCloseWindow()
    {
        // The region is only touched when it is registered, so closing never fails on a missing
        // region.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
            var region = _regionManager.Regions["CPRegionName"];
            if (region.Views.Any()) region.Remove(region.Views.First());
        }

        ParentCourseCollection = null;
        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
    }
}
