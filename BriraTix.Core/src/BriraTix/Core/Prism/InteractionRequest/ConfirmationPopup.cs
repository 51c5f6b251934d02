/*
 * Holds a title, a message and two button captions as plain settable strings.
 */
namespace BriraTix.Core.Prism.InteractionRequest;

public class ConfirmationPopup
{
  public string Title { get; set; }

  public string Message { get; set; }

  public string ButtonSubmit { get; set; }

  public string ButtonCancel { get; set; }
}
