// Stand-in for Prism.Core (not served here): event aggregator with weakly held subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    // Disposing the token ends its subscription.
    public class SubscriptionToken : IDisposable
    {
        readonly Action _unsubscribe;

        internal SubscriptionToken(Action unsubscribe) => _unsubscribe = unsubscribe;

        public void Dispose() => _unsubscribe();
    }

    public abstract class EventBase
    {
        readonly List<(WeakReference Target, MethodInfo Method, Type Type)> _subscriptions = new List<(WeakReference, MethodInfo, Type)>();

        protected SubscriptionToken Add(Delegate action)
        {
            var subscription = (action.Target == null ? null : new WeakReference(action.Target), action.Method, action.GetType());
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return new SubscriptionToken(() => { lock (_subscriptions) _subscriptions.Remove(subscription); });
        }

        protected void Remove(Delegate action)
        {
            // Every matching subscription goes; Prism's Unsubscribe removes only the first match.
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Method == action.Method && s.Target?.Target == action.Target);
        }

        // Drops subscribers that were collected and returns delegates for the living ones.
        protected List<Delegate> Subscribers()
        {
            var live = new List<Delegate>();
            lock (_subscriptions)
                _subscriptions.RemoveAll(s =>
                {
                    var target = s.Target?.Target;
                    if (s.Target != null && target == null) return true;
                    live.Add(Delegate.CreateDelegate(s.Type, target, s.Method));
                    return false;
                });
            return live;
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Add(action);
        public void Publish() { foreach (Action a in Subscribers()) a(); }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Add(action);
        public void Unsubscribe(Action<TPayload> subscriber) => Remove(subscriber);
        public void Publish(TPayload payload) { foreach (Action<TPayload> a in Subscribers()) a(payload); }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e)) _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }
}
