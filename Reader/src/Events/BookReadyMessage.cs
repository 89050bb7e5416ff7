/*
 * Message announcing that a book is loaded, carrying its file name.
 */
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class BookReadyMessage : IMessage
    {
        public string BookFileName { get; set; }
        public bool IsReady { get; set; }
    }
}
