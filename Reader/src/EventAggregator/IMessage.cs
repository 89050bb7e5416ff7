namespace Weldelix.EventAggregator
{
    /// <summary>
    /// Marks a class as a message that the event aggregator carries.
    /// </summary>
    public interface IMessage
    {
    }
}
