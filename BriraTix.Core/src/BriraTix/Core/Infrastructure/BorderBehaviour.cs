/*
 * Declares attached ICommand properties for mouse enter and mouse leave. Each is registered
 * through EventBehaviourFactory with the matching UIElement routed event, its own property name
 * and BorderBehaviour as owner. The static Set and Get pairs store and read the command on any
 * DependencyObject, and Get returns null when the stored value is not an ICommand.
 */
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Core.Infrastructure
{
    public class BorderBehaviour
    {
        public static readonly DependencyProperty MouseEnterCommand = EventBehaviourFactory
            .CreateCommandExecutionEventBehaviour(UIElement.MouseEnterEvent, "MouseEnterCommand", typeof(BorderBehaviour));

        public static void SetMouseEnterCommand(DependencyObject o, ICommand value)
        {
            o.SetValue(MouseEnterCommand, value);
        }

        public static ICommand GetMouseEnterCommand(DependencyObject o)
        {
            return o.GetValue(MouseEnterCommand) as ICommand;
        }

        public static readonly DependencyProperty MouseLeaveCommand = EventBehaviourFactory
            .CreateCommandExecutionEventBehaviour(UIElement.MouseLeaveEvent, "MouseLeaveCommand", typeof(BorderBehaviour));

        public static void SetMouseLeaveCommand(DependencyObject o, ICommand value)
        {
            o.SetValue(MouseLeaveCommand, value);
        }

        public static ICommand GetMouseLeaveCommand(DependencyObject o)
        {
            return o.GetValue(MouseLeaveCommand) as ICommand;
        }
    }
}
