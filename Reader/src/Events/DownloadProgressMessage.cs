/*
 * Carries the state of one download; the view model keeps it and the view passes it to the page as
 * JSON.
 */
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class DownloadProgressMessage : IMessage
    {
        public int ID { get; set; }
        public bool IsSample { get; set; }
        public string Filename { get; set; }
        public string TempFilename { get; set; }
        public int Percentage { get; set; }
    }
}
