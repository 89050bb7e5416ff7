using System;

namespace Weldelix.EventAggregator
{
    /// <summary>
    /// Hands each published message to the handlers subscribed to its type.
    /// </summary>
    public interface IEventAggregator
    {
        void Publish<T>(T message) where T : IMessage;
        void Subscribe<T>(Action<T> handler) where T : IMessage;
    }
}
