/*
 * Code-behind for a notification dialog; the constructor loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;

namespace BriraTix.Core.Prism.InteractionRequest;

public partial class NotificationLocalModalInteractionDialog : InteractionDialogBase
{
  public NotificationLocalModalInteractionDialog()
  {
    InitializeComponent();
  }
}
