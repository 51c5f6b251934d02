namespace BriraTix.Course.Commands;

using System;
using Core.Infrastructure;
using Core.Interface;
using Prism.Ioc;

/// <summary>
/// Defines the <see cref="RemoveLocalFilterCommand" />
/// </summary>
public class RemoveLocalFilterCommand : IRemoveLocalFilterCommand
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
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoveLocalFilterCommand"/> class.
    /// </summary>
    /// <param name="containerProvider">The containerProvider<see cref="IContainerProvider"/></param>
    /// <param name="courseviewmodel">The courseviewmodel<see cref="ICourseViewModel"/></param>
    public RemoveLocalFilterCommand(IContainerProvider containerProvider, ICourseViewModel courseviewmodel)
    {
        try
        {
            _courseViewModel = courseviewmodel;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// The CanExecute
    /// </summary>
    /// <param name="param">The param<see cref="object"/></param>
    /// <returns>The <see cref="bool"/></returns>
    public bool CanExecute(object? param) => true;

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
            // Clearing the locale removes the language filter. The search box is reset afterwards
            // in the same call.
            _courseViewModel.LocaleSelected = null;
            _courseViewModel.ResetSearchBox();
        }
        catch (Exception ex)
        {
            // Failures are only logged. No message is shown to the learner.
            _customLogger.LogExceptionMessage(ex);
        }
    }
}
