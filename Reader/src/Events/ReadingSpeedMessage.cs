/*
 * Message carrying a new integer reading speed to subscribers.
 */
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class ReadingSpeedMessage : IMessage
    {
        public int Speed { get; set; }
    }
}
