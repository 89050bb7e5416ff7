using System.Windows.Forms;
using Weldelix.EventAggregator;

namespace Reader.Events
{
    public class ReadingSpeedMessage : IMessage
    {
        public int Speed { get; set; }
    }
}
