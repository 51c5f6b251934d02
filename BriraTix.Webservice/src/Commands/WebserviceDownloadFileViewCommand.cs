/*
 * Opens the download file dialog: prepares a child window, puts a fresh WebserviceDownloadFileView
 * into the "CPRegionName" region, resets the download view model, then shows the window on top and
 * hides its close button. The wait cursor covers the whole sequence and is cleared in finally.
 * Exceptions are logged, not rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Webservice.Commands;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    internal class WebserviceDownloadFileViewCommand: IWebserviceDownloadFileViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly ICourseRepository _courseRepository;
        private readonly ITestRepository _testRepository;
        private readonly IQuestionRepository _questionRepository;
        private readonly IAnswerRepository _answerRepository;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Set only inside the dispatcher callback below; the field keeps the hider referenced
        /// after Execute returns.
        /// </summary>
        private CloseButtonHider _closeButtonHider;

        public WebserviceDownloadFileViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
            _courseRepository = containerProvider.Resolve<ICourseRepository>();
            _testRepository = containerProvider.Resolve<ITestRepository>();
            _questionRepository = containerProvider.Resolve<IQuestionRepository>();
            _answerRepository = containerProvider.Resolve<IAnswerRepository>();
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object x)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var child = _containerProvider.Resolve<IShowChildWindow>();
                // Initialization comes before the region is filled and before the window is shown.
                child.InitializeChildWindow(_containerProvider,400, 400, true, WindowStyle.SingleBorderWindow);
                var region = _regionManager.Regions["CPRegionName"];
                var view = _containerProvider.Resolve<WebserviceDownloadFileView>();                  
                // Removes the first existing view so the new one replaces it rather than joining
                // it.
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
                region.Add(view);
                    
                // The refresh and the two resets run after the view is in the region and before
                // the window pops up.
                _containerProvider
                    .Resolve<IWebserviceDownloadFileViewModel>()
                    .RefreshCourseList();
                _containerProvider
                    .Resolve<IWebserviceDownloadFileViewModel>()
                    .ResetDownloadingMessage();
                _containerProvider
                    .Resolve<IWebserviceDownloadFileViewModel>()
                    .ResetDownloadAllEnabled();
                child.PopupChildWindow(false);
                child.SetTopmost(true);
                // Without a Window in IMessages.ChildWindow the close button stays visible.
                // BeginInvoke queues the hiding on that window's dispatcher, so it runs after
                // Execute returns and outside this try/catch.
                if(_containerProvider.Resolve<IMessages>().ChildWindow is Window childWindow)
                    childWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _closeButtonHider = new CloseButtonHider(childWindow);
                        _closeButtonHider.Hide();
                    }));
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            finally
            {
                // Runs on success and failure alike, so the cursor override is cleared even when
                // an exception was logged.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
