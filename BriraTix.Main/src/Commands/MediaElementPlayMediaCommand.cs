using System;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Mvvm;
using Application = System.Windows.Application;

namespace BriraTix.Main.Commands;

/// <summary>
/// The MediaElementPlayMediaCommand class represents a command that plays a media element when executed.
/// It implements the IMediaElementPlayMediaCommand interface and the ICommand interface.
/// </summary>
/// <remarks>
/// This class is responsible for executing the media element play command when invoked.
/// It updates the visibility of the play and pause buttons accordingly.
/// </remarks>
public class MediaElementPlayMediaCommand : IMediaElementPlayMediaCommand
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
    /// Constructs a new instance of the MediaElementPlayMediaCommand class.
    /// </summary>
    /// <param name="containerProvider">The container provider.</param>
    public MediaElementPlayMediaCommand(IContainerProvider containerProvider)
    {
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    #endregion
    
    #region Public Methods

    /// <summary>
    /// Executes the media element play command when invoked.
    /// </summary>
    /// <param name="sender">The sender object.</param>
    public void Execute(object? sender)
    {
        try
        {
            if (sender is MediaElement element)
            {
                // Assigned only when sender is a MediaElement, so a value from an earlier call can
                // remain.
                _vm = element.DataContext as IMainViewModel;

                // Play() runs before the button swap, so if it throws, the buttons keep their
                // previous state.
                element.Play();
            }

            // Outside the sender check. For a non-MediaElement sender, this still swaps the
            // buttons of the view model kept from an earlier call, or does nothing on the first
            // call.
            if (_vm is not null)
            {
                _vm.PlayButtonVisibility = Visibility.Collapsed;
                _vm.PauseButtonVisibility = Visibility.Visible;
            }
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }
    
    /// <summary>
    /// Determines if the media element can be played.
    /// </summary>
    /// <param name="param">The command parameter.</param>
    /// <returns>True if the media element can be played; otherwise, false.</returns>
    public bool CanExecute(object? param) => true;
   
    #endregion

    #region Public Events

    /// <summary>
    /// Event that is raised when the ability to execute the command changes.
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    #endregion
}
