using System;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Mvvm;
using Application = System.Windows.Application;

namespace BriraTix.Main.Commands;

/// <summary>
/// The MediaElementPauseMediaCommand class represents a command that pauses the playback of a media element when executed.
/// It implements the IMediaElementPauseMediaCommand interface and the ICommand interface.
/// </summary>
/// <remarks>
/// This class is responsible for executing the command that pauses the playback of a media element when executed.
/// </remarks>
public class MediaElementPauseMediaCommand : IMediaElementPauseMediaCommand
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
    /// Constructs a new instance of the MediaElementPauseMediaCommand class.
    /// </summary>
    /// <param name="containerProvider">The container provider.</param>
    public MediaElementPauseMediaCommand(IContainerProvider containerProvider)
    {
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    #endregion
    
    #region Public Methods

    /// <summary>
    /// Executes the command that pauses the playback of a media element when executed.
    /// </summary>
    public void Execute(object? sender)
    {
        try
        {
            // A sender that is not a MediaElement does nothing: no pause and no button swap.
            if (sender is MediaElement element)
            {
                // Overwritten on every call, and null when the DataContext is not an
                // IMainViewModel.
                _vm = element.DataContext as IMainViewModel;

                // Buttons swap before Pause() runs. If Pause() throws, Play already shows while
                // the error is only logged.
                if (_vm is not null)
                {
                    _vm.PlayButtonVisibility = Visibility.Visible;
                    _vm.PauseButtonVisibility = Visibility.Collapsed;
                }
                
                // Pause still happens when there is no view model; only the button state is
                // skipped.
                element.Pause();
            }
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    /// <summary>
    /// Determines if the media element can be paused.
    /// </summary>
    /// <param name="param">The command parameter.</param>
    /// <returns>True if the media element can be paused; otherwise, false.</returns>
    public bool CanExecute(object? param) => true;

    #endregion

    #region Public Events

    /// <summary>
    /// Event that is raised when the ability to execute the command changes.
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    #endregion
}
