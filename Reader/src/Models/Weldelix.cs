/*
 * Drives an audio player from the book's soundtrack regions. ParseRegions reads the regions from
 * the loader, registers each new sound type with the player and extracts each region's file to a
 * temporary path. After that, setting the word index, playing, muting or changing a volume each
 * posts a playback for every region whose word range contains the current word. Until ParseRegions
 * runs, the region list is empty and nothing is posted.
 */
using System.Collections.Generic;
using System.Linq;
using Weldelix.AudioFramework;
using Weldelix.AudioFramework.Playback;

namespace Reader.Models
{
    /// <summary>
    /// The soundtrack of the open book. The player's position is the word being read and its
    /// speed the reading speed in words per minute.
    /// </summary>
    public class Weldelix
    {
        private readonly WeldelixLoader _loader;
        private readonly IAudioPlayer _player = AudioPlayer.Create();
        /// <summary>
        /// Maps a region's file entry to its extracted path, so a file shared by several regions is
        /// extracted only once.
        /// </summary>
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();
        private List<Region> _regions = new List<Region>();
        private int _wordIndex;

        public Weldelix(WeldelixLoader loader)
        {
            _loader = loader;
        }

        /// <summary>
        /// Reads the open book's regions and extracts their audio files.
        /// </summary>
        public void ParseRegions()
        {
            var regions = _loader.Regions();
            // A book without a regions entry gives null from the loader, and so an empty list.
            _regions = regions == null ? new List<Region>() : regions.Root.Elements("region").Select(Region.FromXElement).ToList();
            _files.Clear();
            foreach (var region in _regions)
            {
                // Regions often share a sound type, and this check registers each type only once.
                if (!_player.SoundTypeManager.Contains(region.SoundType))
                    _player.SoundTypeManager.AddSoundType(region.SoundType);
                if (!_files.ContainsKey(region.File))
                    _files.Add(region.File, _loader.ExtractToTemp(region.File));
            }
        }

        public string[] RegionsTypes()
        {
            return _regions.Select(r => r.SoundType).Distinct().ToArray();
        }

        /// <summary>
        /// Channels whose region no longer covers the word stop; the regions that cover it are posted.
        /// </summary>
        public int WordIndex
        {
            get { return _wordIndex; }
            set
            {
                // The field must be set before PostRegions runs, because PostRegions picks regions
                // by reading the field.
                _wordIndex = value;
                _player.Position = value;
                PostRegions();
            }
        }

        public int ReadingSpeed
        {
            // The player's speed is truncated to a whole number of words per minute.
            get { return (int)_player.Speed; }
            set { _player.Speed = value; }
        }

        public void Play()
        {
            PostRegions();
            _player.Play();
        }

        public void Pause()
        {
            _player.Pause();
        }

        public void Stop()
        {
            _player.Stop();
        }

        /// <summary>
        /// Turns a sound type off, or on again.
        /// </summary>
        public void Mute(string soundType)
        {
            var soundTypes = _player.SoundTypeManager;
            // Each call flips the current muted state, so a second call on the same type undoes
            // the first.
            soundTypes.MuteSoundType(soundType, !soundTypes.IsSoundTypeMuted(soundType));
            PostRegions();
        }

        public void SetSoundTypeVolume(string soundType, int percentage)
        {
            // A percentage becomes a fraction, so 50 is sent as 0.5.
            _player.SoundTypeManager.SetSoundTypeVolume(soundType, percentage / 100d);
            PostRegions();
        }

        private void PostRegions()
        {
            // Both ends are inclusive, so a region covering words 10 to 20 is posted for each
            // index from 10 through 20.
            foreach (var region in _regions.Where(r => r.FirstWord <= _wordIndex && _wordIndex <= r.LastWord))
            {
                _player.Post(new AudioPlayback(region.FirstWord, region.LastWord)
                {
                    FileName = _files[region.File],
                    SoundType = region.SoundType,
                    FadeIn = region.FadeIn,
                    FadeOut = region.FadeOut,
                    Loop = region.Loop,
                    Volume = region.Volume,
                    Channel = region.Channel,
                    Envelopes = region.Envelopes
                });
            }
        }
    }
}
