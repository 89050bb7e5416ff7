/*
 * Contract for a collection of envelopes that are looked up and removed by name, as implemented by
 * AudioEnvelopeCollection.
 */
namespace Weldelix.AudioFramework.Interfaces
{
    public interface IAudioEnvelopeCollection
    {
        void Add(IAudioEnvelope item);
        void Clear();
        bool Contains(string name);
        void Remove(string name);
        IAudioEnvelope this[string name] { get; }
    }
}
