/*
 * Message announcing that the page document has finished loading.
 */
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class DocumentLoadedMessage : IMessage
    {
        public bool IsLoaded { get; set; }
    }
}
