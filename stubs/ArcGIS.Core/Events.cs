// Stand-in for the ArcGIS Pro SDK's event subscriptions (ArcGIS.Core.Events): the token a
// subscription returns and the subscribers of one event, to whom a raised event is delivered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ArcGIS.Core.Events
{
    public class SubscriptionToken
    {
    }

    /// <summary>
    /// The subscribers of one event. Publish delivers the event to each, in the order they
    /// subscribed, and completes when their handlers have.
    /// </summary>
    public class EventSubscribers<TArgs>
    {
        private readonly List<KeyValuePair<SubscriptionToken, Func<TArgs, Task>>> _subscribers =
            new List<KeyValuePair<SubscriptionToken, Func<TArgs, Task>>>();

        public SubscriptionToken Subscribe(Func<TArgs, Task> handler)
        {
            var token = new SubscriptionToken();
            lock (_subscribers)
            {
                _subscribers.Add(new KeyValuePair<SubscriptionToken, Func<TArgs, Task>>(token, handler));
            }

            return token;
        }

        public SubscriptionToken Subscribe(Action<TArgs> handler) =>
            Subscribe(args =>
            {
                handler(args);
                return Task.CompletedTask;
            });

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Key == token);
            }
        }

        public Task Publish(TArgs args)
        {
            List<Func<TArgs, Task>> handlers;
            lock (_subscribers)
            {
                handlers = _subscribers.Select(s => s.Value).ToList();
            }

            return Task.WhenAll(handlers.Select(handler => handler(args)));
        }
    }
}
