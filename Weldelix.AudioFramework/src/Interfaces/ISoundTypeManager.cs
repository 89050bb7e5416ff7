/*
 * Per-sound-type controls keyed by type name: registering, listing and clearing types, plus muting
 * and volume for each type.
 */
namespace Weldelix.AudioFramework.Interfaces
{
    public interface ISoundTypeManager
    {
        void AddSoundType(string typeName);
        void Clear();
        bool Contains(string typeName);
        string[] GetSoundTypes();
        bool IsSoundTypeMuted(string typeName);
        void MuteSoundType(string typeName, bool mute);
        double GetSoundTypeVolume(string typeName);
        void SetSoundTypeVolume(string typeName, double volume);
    }
}
