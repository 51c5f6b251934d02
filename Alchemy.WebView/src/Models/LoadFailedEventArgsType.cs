/*
 * Presents load-failure data through one type whatever the source. EO's LoadFailedEventArgs is
 * flattened into a new LoadFailedEventArgsModel, while a LoadFailedEventArgsModel is stored as
 * given. All five properties then read that stored model.
 */
using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// This class allows either EventArgs to be passed into WebView_LoadFailed from WebViewControl or
/// WebViewRemoteControl.
/// It neglects downcasting or debuggers get confused.
/// </summary>
public class LoadFailedEventArgsType : EventArgs
{
    private readonly LoadFailedEventArgsModel _loadFailedEventArgsModel;

    /// <exception cref="ArgumentException"></exception>
    public LoadFailedEventArgsType(EventArgs eventArgs)
    {
        // An exact simple-name match decides the path. A null argument throws
        // NullReferenceException at GetType, and an unrecognized type throws ArgumentException.
        switch (eventArgs.GetType().Name)
        {
            case "LoadFailedEventArgs":
                // Each value is read from the EO arguments once. The nested task becomes a fresh
                // NavigationTaskModel with ID renamed to Id, so later reads never touch the EO
                // object.
                _loadFailedEventArgsModel = new LoadFailedEventArgsModel
                {
                    ErrorCode = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).ErrorCode,
                    ErrorMessage = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).ErrorMessage,
                    HttpStatusCode = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).HttpStatusCode,
                    Task = new NavigationTaskModel
                    {
                        HttpStatusCode = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).Task.HttpStatusCode,
                        ErrorCode = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).Task.ErrorCode,
                        Id = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).Task.ID,
                        Url = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).Task.Url
                    },
                    Url = (eventArgs as EO.WebBrowser.LoadFailedEventArgs).Url
                };
                break;

            case "LoadFailedEventArgsModel":
                // This is the same instance as the caller's model, not a copy.
                _loadFailedEventArgsModel = eventArgs as LoadFailedEventArgsModel;
                break;

            default:
                throw new ArgumentException("Argument must be LoadFailedEventArgs or LoadFailedEventArgsModel.");
        }
    }

    public EO.WebBrowser.ErrorCode ErrorCode => _loadFailedEventArgsModel.ErrorCode;

    public string ErrorMessage => _loadFailedEventArgsModel.ErrorMessage;

    public int HttpStatusCode => _loadFailedEventArgsModel.HttpStatusCode;

    public NavigationTaskModel Task => _loadFailedEventArgsModel.Task;

    public string Url => _loadFailedEventArgsModel.Url;
}
