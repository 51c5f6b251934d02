/*
 * Gives load-completed handlers one type whether the source event carried EO's
 * LoadCompletedEventArgs or a LoadCompletedEventArgsModel. The constructor settles which one it
 * has, and the properties read the stored model.
 */
using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// This class allows either EventArgs to be passed into OnLoadCompleted from WebViewControl or
/// WebViewRemoteControl.
/// It neglects downcasting or debuggers get confused.
/// </summary>
public class LoadCompletedEventArgsType : EventArgs
{
    private readonly LoadCompletedEventArgsModel _loadCompletedEventArgsModel;

    /// <exception cref="ArgumentException"></exception>
    public LoadCompletedEventArgsType(EventArgs eventArgs)
    {
        // Only the two exact simple type names are accepted; anything else, including a renamed
        // subclass, reaches default and throws ArgumentException.
        switch (eventArgs.GetType().Name)
        {
            case "LoadCompletedEventArgs":
                // The EO task is copied field by field into a new NavigationTaskModel, with ID
                // mapped to Id, so the result holds no reference to EO's task object.
                _loadCompletedEventArgsModel = new LoadCompletedEventArgsModel
                {
                    HttpStatusCode = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).HttpStatusCode,
                    Task = new NavigationTaskModel
                    {
                        HttpStatusCode = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).Task.HttpStatusCode,
                        ErrorCode = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).Task.ErrorCode,
                        Id = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).Task.ID,
                        Url = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).Task.Url
                    },
                    Url = (eventArgs as EO.WebBrowser.LoadCompletedEventArgs).Url
                };
                break;

            case "LoadCompletedEventArgsModel":
                // Kept by reference, so edits to the passed model show through.
                _loadCompletedEventArgsModel = eventArgs as LoadCompletedEventArgsModel;
                break;

            default:
                throw new ArgumentException("Argument must be LoadCompletedEventArgs or LoadCompletedEventArgsModel");
        }
    }

    public int HttpStatusCode => _loadCompletedEventArgsModel.HttpStatusCode;

    public NavigationTaskModel Task => _loadCompletedEventArgsModel.Task;

    public string Url => _loadCompletedEventArgsModel.Url;
}
