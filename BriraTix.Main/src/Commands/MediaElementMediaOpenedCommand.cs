using System;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Mvvm;
using Application = System.Windows.Application;

namespace BriraTix.Main.Commands;

/// <summary>
/// The MediaElementMediaOpenedCommand class represents a command that is executed when a media element is opened.
/// It implements the IMediaElementMediaOpenedCommand interface and the ICommand interface.
/// </summary>
/// <remarks>
/// This class is responsible for executing the command when the media element is opened.
/// It retrieves the total duration of the media element and updates the ViewModel with the total time.
/// </remarks>
public class MediaElementMediaOpenedCommand : IMediaElementMediaOpenedCommand
{
    #region Private Read-Only Fields

    /// <summary>
    /// Represents an instance of the CustomLogger class.
    /// </summary>
    private readonly ICustomLogger _customLogger;

    #endregion

    #region Private Fields

    /// <summary>
    /// Represents an instance of the IMainViewModel type.
    /// </summary>
    private IMainViewModel? _vm;

    #endregion

    #region Public Constructors

    /// <summary>
    /// Constructs a new instance of the <see cref="MediaElementMediaOpenedCommand"/> class.
    /// </summary>
    /// <param name="containerProvider">The container provider.</param>
    public MediaElementMediaOpenedCommand(IContainerProvider containerProvider)
    {
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    #endregion
    
    #region Public Methods

    /// <summary>
    /// Executes the command when a media element is opened. Updates the ViewModel with the total time of the media.
    /// </summary>
    public void Execute(object? sender)
    {
        // Any exception here is logged and swallowed, so a failure leaves TotalTime unchanged
        // instead of reaching the user.
        try
        {
            // A sender that is not a MediaElement is ignored.
            if (sender is MediaElement element)
            {
                // Overwritten on every call, and null when the DataContext is not an
                // IMainViewModel.
                _vm = element.DataContext as IMainViewModel;

                // Stays zero when the duration is unknown, so such media shows "0:0:0".
                var totalTime = new TimeSpan();
                // HasTimeSpan is false for Automatic or Forever durations, and reading TimeSpan
                // then would throw.
                if (element.NaturalDuration.HasTimeSpan)
                    totalTime = element.NaturalDuration.TimeSpan;
                
                // Parts are not zero-padded and days are dropped. For example, 1 h 5 min 3 s shows
                // "1:5:3", and 25 h shows "1:0:0".
                if (_vm is not null) 
                    _vm.TotalTime = $"{totalTime.Hours}:{totalTime.Minutes}:{totalTime.Seconds}";
            }
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    /// <summary>
    /// Determines if the media element can be opened.
    /// </summary>
    /// <param name="param">The command parameter.</param>
    /// <returns>True if the media element can be opened; otherwise, false.</returns>
    public bool CanExecute(object? param) => true;

    #endregion

    #region Public Events

    /// <summary>
    /// Event that is raised when the ability to execute the command changes.
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    #endregion
}
