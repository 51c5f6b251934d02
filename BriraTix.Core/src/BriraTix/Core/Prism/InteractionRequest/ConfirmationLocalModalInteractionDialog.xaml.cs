/*
 * Code-behind for a confirmation dialog; the constructor loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;

namespace BriraTix.Core.Prism.InteractionRequest;

public partial class ConfirmationLocalModalInteractionDialog : InteractionDialogBase
{
  public ConfirmationLocalModalInteractionDialog()
  {
    InitializeComponent();
  }
}
