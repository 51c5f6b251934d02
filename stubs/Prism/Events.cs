// Stands in for the Prism library (not served here): Prism.Events, the event aggregator. A subscriber
// is held weakly (a static method strongly, having no target), and each subscription is called on the
// publisher's thread, on the application's UI thread or on the thread pool.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Prism's token is disposable and unsubscribes on Dispose; this one holds nothing and is
    /// matched by reference.
    /// </summary>
    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        private protected readonly List<Subscription> Subscriptions = new List<Subscription>();

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                Subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        private protected sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, ThreadOption threadOption)
            {
                ThreadOption = threadOption;
                // A static method has no target to hold weakly.
                if (action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public ThreadOption ThreadOption { get; }

            /// <summary>The subscriber's delegate, or null once its target has been collected.</summary>
            public Delegate GetAction()
            {
                if (_strong != null)
                {
                    return _strong;
                }
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }

            public bool Matches(Delegate action)
            {
                return _strong != null ? _strong.Equals(action) : ReferenceEquals(_target.Target, action.Target) && _method == action.Method;
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var subscription = new Subscription(action, threadOption);
            lock (Subscriptions)
            {
                Subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            var calls = new List<(Action<TPayload> Action, ThreadOption ThreadOption)>();
            lock (Subscriptions)
            {
                for (var i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    var action = (Action<TPayload>)Subscriptions[i].GetAction();
                    if (action == null)
                    {
                        Subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        // Inserting at the front keeps the calls in subscription order, oldest
                        // first; Prism's own publish collects them while walking the list
                        // backwards and so calls the newest subscriber first.
                        calls.Insert(0, (action, Subscriptions[i].ThreadOption));
                    }
                }
            }
            foreach (var (action, threadOption) in calls)
            {
                switch (threadOption)
                {
                    case ThreadOption.UIThread:
                        UiThread.Post(() => action(payload));
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                // One call removes one subscription of the action, the earliest.
                var index = Subscriptions.FindIndex(s => s.Matches(subscriber));
                if (index >= 0)
                {
                    Subscriptions.RemoveAt(index);
                }
            }
        }
    }

    /// <summary>The application's dispatcher; kept apart so that only the UI-thread path needs WPF.</summary>
    internal static class UiThread
    {
        public static void Post(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                // With no running WPF application the action runs at once on the publisher's
                // thread; Prism instead posts to the synchronization context captured when the
                // aggregator was made, and throws at subscription with the UI-thread option when
                // there was none.
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
