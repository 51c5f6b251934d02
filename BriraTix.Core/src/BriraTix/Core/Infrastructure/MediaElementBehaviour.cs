/*
 * Attached property meant for a MediaElement: a command set on it is tied to the MediaOpened event
 * through EventBehaviourFactory, and the static Set/Get pair lets XAML assign it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.Core.Infrastructure
{
    public class MediaElementBehaviour
    {
        public static readonly DependencyProperty MediaOpenedCommand = EventBehaviourFactory.CreateCommandExecutionEventBehaviour(MediaElement.MediaOpenedEvent, "MediaOpenedCommand", typeof(MediaElementBehaviour));
        public static void SetMediaOpenedCommand(DependencyObject o, ICommand value) => o.SetValue(MediaOpenedCommand, value);
        public static ICommand GetMediaOpenedCommand(DependencyObject o) => o.GetValue(MediaOpenedCommand) as ICommand;
    }
}
