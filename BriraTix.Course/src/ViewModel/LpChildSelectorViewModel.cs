/*
 * Drives a panel for choosing a learning plan's child courses. MultiChildCollection holds parent
 * items with their child courses. Add enrolls the courses marked enrolled, and cancel clears every
 * mark. Adding sends each marked course to the enroll command, either inside an assignment item or
 * directly with its parent's priority, then updates parent check states; in self-service mode it
 * also publishes duration and course-list events. Both paths end in CloseSelectChild, which
 * refreshes learning-plan parents, removes a view from the control-panel region, drops the
 * collection and closes the child window. MultiChildCollection and SelectedLearningPlan must be
 * set before either command runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Course.Model;
using Prism.Commands;
using Prism.Events;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;
using Prism.Regions;
namespace BriraTix.Course.ViewModel
{
    public class LpChildSelectorViewModel : ObservableObject , ILpChildSelectorViewModel
    {
        private readonly ICourseViewModel _courseViewModel;
        private readonly IEnrollCourseCommand _enrollCourseCommand;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Created directly rather than resolved from the container, and shared by AddChildren and
        /// CloseSelectChild.
        /// </summary>
        private readonly CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private ObservableCollection<IMenuParentItem>? _multiChildCollection;
        private ITreeItem _selectedLearningPlan;
        public LpChildSelectorViewModel(IContainerProvider containerProvider, IRegionManager regionManager , ICourseViewModel courseViewModel , IEnrollCourseCommand enrollCourseCommand , IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _containerProvider = containerProvider;
            _courseViewModel = courseViewModel;
            _enrollCourseCommand = enrollCourseCommand;
            _objCourseCheckorUncheckMethods = new CourseCheckUncheckMethods();
        }
        /// <summary>
        /// Chooses how AddChildren enrolls: true wraps each course in an assignment item, false
        /// sends the course itself.
        /// </summary>
        public bool InAssignments { get; set; }
        #region Properties

        public ICommand AddCommand
        {
            // A new DelegateCommand is built on every read, and it runs AddChildren with no
            // CanExecute check.
            get { return new DelegateCommand(AddChildren); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(RemoveChildren); }
        }

        public ITreeItem SelectedLearningPlan
        {
            get { return _selectedLearningPlan; }
            set { _selectedLearningPlan = value; RaisePropertyChanged("SelectedLearningPlan"); }
        }

        public ObservableCollection<IMenuParentItem> MultiChildCollection
        {
            get
            {
                return _multiChildCollection;
            }
            set
            {
                _multiChildCollection = value;
                RaisePropertyChanged("MultiChildCollection");
            }
        }

        #endregion
        
        #region Add selected child to toc view
        private void AddChildren()
        {
            // Read once per add. Only a config value equal to "Yes", compared without regard to
            // case, turns on the self-service steps; any other value leaves them off.
            var isSelfServiceMode = Resolve<IQuatetroConfig>(_containerProvider).getConfigValue("//training_module//selfservice_mode").Equals("Yes", System.StringComparison.InvariantCultureIgnoreCase);
           foreach (var i in MultiChildCollection)
           {
               foreach (IMenuCourseItem course in i.ChildrenCourses)
               {                   
                   // Only courses already marked enrolled are processed; unmarked ones are skipped
                   // and leave their parent's flag as it was.
                   if (course.CourseEnrolled)
                   {
                       if (this.InAssignments)
                       {
                           // The result of Create on the resolved item is filled with the parent's
                           // tree item name and the course, then passed to the enroll command.
                           var ass=Resolve<IAssignmentItem>(_containerProvider).Create();
                           ass.LearningPlanName = i.TreeItem.ItemName;
                           ass.MenuCourseItem = course;                                                     
                           _enrollCourseCommand.Execute(ass);
                       }
                       else
                       {
                           // The parent's priority is copied onto the course before it is
                           // enrolled.
                           course.Priority = i.Priority;
                           _enrollCourseCommand.Execute(course);
                       }
                       if (isSelfServiceMode)
                       {
                           _eventAggregator.GetEvent<UpdateCourseDurationEvent>().Publish(course.CourseDuration);
                       }
                       // A parent is flagged enrolled as soon as any one of its children is;
                       // parents with no marked children keep their previous flag.
                       i.ParentEnrolled = true;
                       _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(course, true, true, _courseViewModel);     
                   }
               }              
           }
                       
            // Only a plan that is already enrolled is re-checked, and it stays enrolled only if
            // every parent is flagged. For example, two of three parents flagged sets it to false.
            // A plan that is not enrolled is never switched on here.
            if (SelectedLearningPlan.LibraryEnrolled)
            {
                SelectedLearningPlan.LibraryEnrolled = MultiChildCollection.All((x)=>x.ParentEnrolled);
            }
            if (isSelfServiceMode)
            {
                // Published once after all courses are handled, unlike the duration event, which
                // fires once per enrolled course.
                _eventAggregator.GetEvent<UpdateMyCoursesEvent>().Publish(true);
            }
            CloseSelectChild();
        }

        #endregion
        #region Close control panel no change to view

        /// <summary>
        /// Cancel clears every parent and course mark and the plan's library flag, and never calls
        /// the enroll command.
        /// </summary>
        private void RemoveChildren()
        {
            foreach (var i in MultiChildCollection)
            {
                i.ParentEnrolled = false;
                foreach (IMenuCourseItem course in i.ChildrenCourses)
                {
                    course.CourseEnrolled = false;
                }                
            }
            SelectedLearningPlan.LibraryEnrolled = false;

            CloseSelectChild();
        }
        #endregion
        #region Close Methods
        private void CloseSelectChild()
        {
            // Parent states are refreshed first on both the add and the cancel path.
            _objCourseCheckorUncheckMethods.UpdateLearningPlanParents(_courseViewModel);
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                var region = _regionManager.Regions["CPRegionName"];
                // Only the first view is removed, and only when the region exists and holds at
                // least one view.
                if (region.Views.Any())
                    region.Remove(region.Views.First());
            }
            // After this, a new collection must be assigned before either command can iterate
            // again.
            MultiChildCollection = null;
            Resolve<IShowChildWindow>(_containerProvider).CloseChildWindow(_containerProvider);
        }

        #endregion
    }
}
