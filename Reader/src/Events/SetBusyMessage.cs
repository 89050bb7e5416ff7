/*
 * Message toggling the busy state, with a flag for font sizing.
 */
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class SetBusyMessage : IMessage
    {
        public bool IsBusy { get; set; }
        public bool IsFontSizing { get; set; }
    }
}
