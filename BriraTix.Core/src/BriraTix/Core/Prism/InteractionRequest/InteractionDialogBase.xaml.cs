/*
 * Base control for interaction dialogs. It exposes a bindable MessageTemplate dependency property,
 * null by default, and turns Close() into a Closed event raised through the overridable OnClose.
 * An override that does not call the base method stops Closed from firing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Core.Prism.InteractionRequest;

public class InteractionDialogBase : UserControl
{
  public static readonly DependencyProperty MessageTemplateProperty =
    DependencyProperty.Register("MessageTemplate",
      typeof(DataTemplate), typeof(InteractionDialogBase), new PropertyMetadata(default(DataTemplate)));

  public event EventHandler Closed;

  public DataTemplate MessageTemplate
  {
    get => (DataTemplate)GetValue(MessageTemplateProperty);
    set => SetValue(MessageTemplateProperty, value);
  }

  public void Close()
  {
    OnClose(EventArgs.Empty);
  }

  protected virtual void OnClose(EventArgs e)
  {
    Closed?.Invoke(this, e);
  }
}
