/*
 * Opens a Prism dialog registered under the given name with an empty parameter set. The dialog
 * result is passed to the optional callback when the dialog service reports it; if the callback is
 * null, the result is dropped.
 */
using System;
using System.Windows;
using Prism.Services.Dialogs;

namespace BriraTix.Core.Prism.InteractionRequest;

public class InteractionDialogAction
{
  private readonly IDialogService _dialogService;

  public InteractionDialogAction(IDialogService dialogService)
  {
    _dialogService = dialogService;
  }

  public void ShowDialog(string dialogName, Action<IDialogResult> callback, DataTemplate contentTemplate = null)
  {
    IDialogParameters parameters = new DialogParameters();

    _dialogService.ShowDialog(dialogName, parameters, result =>
      {
        if (callback != null)
        {
          callback(result);
        }
      }
    );
  }
}
