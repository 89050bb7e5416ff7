/*
 * Keeps a list of subscribed handlers for each message type and calls them when a message is
 * published. The lookup uses the type argument the caller gives, so handlers subscribed to another
 * type, such as a base or interface type, are not called. Both methods take the dictionary's lock.
 */
using System;
using System.Collections.Generic;

namespace Weldelix.EventAggregator
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();

        /// <summary>
        /// Handlers run on the publishing thread, in the order they subscribed.
        /// </summary>
        public void Publish<T>(T message) where T : IMessage
        {
            List<Delegate> handlers;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(typeof(T), out handlers))
                    return;
                // Handlers run on this copy outside the lock, so a handler that subscribes while
                // it runs does not change the list being enumerated, which would throw.
                handlers = new List<Delegate>(handlers);
            }
            foreach (Action<T> handler in handlers)
                handler(message);
        }

        public void Subscribe<T>(Action<T> handler) where T : IMessage
        {
            lock (_handlers)
            {
                List<Delegate> handlers;
                if (!_handlers.TryGetValue(typeof(T), out handlers))
                    _handlers.Add(typeof(T), handlers = new List<Delegate>());
                handlers.Add(handler);
            }
        }
    }
}
