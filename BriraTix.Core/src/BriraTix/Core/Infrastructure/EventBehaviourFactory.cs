/*
 * CreateCommandExecutionEventBehaviour registers an attached ICommand property whose change
 * callback belongs to one ExecuteCommandOnRoutedEvent object. That object hooks the routed event
 * on each UIElement the property is set on. When the event fires, it reads the command back from
 * the sender and runs it if CanExecute allows.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Makes attached properties that run an ICommand when a routed event is raised on the element
    /// they are set on; the command receives the event arguments.
    /// </summary>
    public static class EventBehaviourFactory
    {
        public static DependencyProperty CreateCommandExecutionEventBehaviour(RoutedEvent routedEvent, string propertyName, Type ownerType)
        {
            // This one object serves every element that carries the property, so it holds no
            // per-element state beyond the event and the property.
            var behaviour = new ExecuteCommandOnRoutedEvent(routedEvent);
            return DependencyProperty.RegisterAttached(propertyName, typeof(ICommand), ownerType,
                new PropertyMetadata(null, behaviour.PropertyChanged));
        }

        private class ExecuteCommandOnRoutedEvent
        {
            private readonly RoutedEvent _routedEvent;
            /// <summary>
            /// Filled on the first value change, because RegisterAttached returns the property only
            /// after its metadata and callback exist.
            /// </summary>
            private DependencyProperty _property;

            public ExecuteCommandOnRoutedEvent(RoutedEvent routedEvent)
            {
                _routedEvent = routedEvent;
            }

            public void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                if (!(sender is UIElement element))
                {
                    return;
                }

                _property = e.Property;
                // Removing first keeps a second non-null value from adding a second handler, so
                // the command runs once per event; a null value just unhooks.
                element.RemoveHandler(_routedEvent, (RoutedEventHandler)OnEvent);
                if (e.NewValue != null)
                {
                    element.AddHandler(_routedEvent, (RoutedEventHandler)OnEvent);
                }
            }

            private void OnEvent(object sender, RoutedEventArgs e)
            {
                // The command is read when the event fires, so a new value takes effect without
                // rehooking; CanExecute and Execute both get the RoutedEventArgs.
                if (sender is DependencyObject element && element.GetValue(_property) is ICommand command &&
                    command.CanExecute(e))
                {
                    command.Execute(e);
                }
            }
        }
    }
}
