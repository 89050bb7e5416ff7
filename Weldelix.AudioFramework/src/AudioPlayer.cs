/*
 * Builds a player for the configured device and hands playback control to a mixer that the player
 * creates for itself. Create reads settings or takes them, builds a type name from the resource
 * format, the executing assembly's name and the device, and instantiates that type with the
 * settings, falling back to NullPlayer when no such type is found. The settings constructor
 * creates the mixer by reflection, passing the player itself, and registers one sound type per
 * configured name. Position, speed, balance, volume, mode and the position event all pass through
 * to the mixer's agent, while Play, Pause and Stop also raise the player's own mode-change event.
 */
using System;
using System.Reflection;
using Weldelix.AudioFramework.Configuration;
using Weldelix.AudioFramework.Envelope;
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Playback;
using Weldelix.AudioFramework.Playback.Null;
using Weldelix.AudioFramework.Properties;
using Weldelix.AudioFramework.Sound;
using Unity;

namespace Weldelix.AudioFramework {
    public abstract class AudioPlayer : AudioPlaybackAgent, IAudioPlayer {
        private IAudioPlaybackAgent _mixerPlaybackAgent;
        protected IAudioPlaybackAgent MixerPlaybackAgent {
            get {
                return _mixerPlaybackAgent;
            }
            private set {
                _mixerPlaybackAgent = value;
            }
        }

        private SoundTypeCollection _soundTypes;
        internal SoundTypeCollection SoundTypes {
            get {
                return _soundTypes;
            }
            set {
                _soundTypes = value;
            }
        }

        private Settings _settings;
        internal Settings Settings {
            get {
                return _settings;
            }
            set {
                _settings = value;
            }
        }

        [InjectionConstructor]
        protected AudioPlayer ()
        {
            SoundTypes = new SoundTypeCollection ();
            Mode = PlaybackMode.Stopped;
        }

        /// <summary>
        /// The mixer type needs a public constructor that accepts this player, and it must
        /// implement both IAudioMixer and IAudioPlaybackAgent, or creation or a cast throws.
        /// </summary>
        protected AudioPlayer (Settings settings, Type mixerType) : this ()
        {
            Settings = settings;

            Mixer = (IAudioMixer)Activator.CreateInstance (mixerType, this);
            MixerPlaybackAgent = (IAudioPlaybackAgent)Mixer;

            // Each configured name becomes one SoundType through SoundType.Create, so a name with
            // no matching class is registered as a Custom entry.
            foreach (var soundTypeName in Settings.SoundTypes) SoundTypes.Add (SoundType.Create (soundTypeName));
        }

        /// <summary>
        /// Handlers are stored on the mixer's agent rather than in this object, so they fire
        /// whenever the mixer raises its position event.
        /// </summary>
        public override event PlaybackEvent PlaybackPositionChanged {
            add {
                MixerPlaybackAgent.PlaybackPositionChanged += value;
            }
            remove {
                MixerPlaybackAgent.PlaybackPositionChanged -= value;
            }
        }

        public override double Position {
            get {
                return MixerPlaybackAgent.Position;
            }
            set {
                MixerPlaybackAgent.Position = value;
            }
        }

        public override double Speed {
            get {
                return MixerPlaybackAgent.Speed;
            }
            set {
                MixerPlaybackAgent.Speed = value;
            }
        }

        public override double Balance {
            get {
                return MixerPlaybackAgent.Balance;
            }
            set {
                MixerPlaybackAgent.Balance = value;
            }
        }

        public override double Volume {
            get {
                return MixerPlaybackAgent.Volume;
            }
            set {
                MixerPlaybackAgent.Volume = value;
            }
        }

        public override PlaybackMode Mode {
            get {
                return MixerPlaybackAgent.Mode;
            }
            // The mode is always read from the mixer, so the assignment made by
            // OnPlaybackModeChanged has nothing to store here.
            protected set {
            }
        }

        private IAudioMixer _mixer;
        public IAudioMixer Mixer {
            get {
                return _mixer;
            }
            protected set {
                _mixer = value;
            }
        }

        public ISoundTypeManager SoundTypeManager {
            get {
                return SoundTypes;
            }
        }

        /// <summary>
        /// The mixer acts first, then this player raises its mode-change event carrying the
        /// requested mode and the mixer's current position.
        /// </summary>
        public override void Play()
        {
            MixerPlaybackAgent.Play ();
            OnPlaybackModeChanged (PlaybackMode.Playing);
        }

        public override void Pause()
        {
            MixerPlaybackAgent.Pause ();
            OnPlaybackModeChanged (PlaybackMode.Paused);
        }

        public override void Stop()
        {
            MixerPlaybackAgent.Stop ();
            OnPlaybackModeChanged (PlaybackMode.Stopped);
        }

        /// <summary>
        /// IsMuted records the last requested state on the player itself.
        /// </summary>
        public override void Mute(bool state)
        {
            MixerPlaybackAgent.Mute (state);
            IsMuted = state;
        }

        /// <summary>
        /// Playbacks are queued on the mixer, not in this object's own PlaybackQueue.
        /// </summary>
        public override void Post(IAudioPlayback playback)
        {
            MixerPlaybackAgent.Post (playback);
        }

        /// <summary>
        /// Nothing to do, because posts never reach this object's queue.
        /// </summary>
        protected override void OnPlaybackPosted()
        {
        }

        /// <summary>
        /// Reads settings from configuration through SettingsReader and delegates to the settings
        /// overload.
        /// </summary>
        public static IAudioPlayer Create()
        {
            var settings = SettingsReader.ReadSettings ();
            return Create (settings);
        }

        public static IAudioPlayer Create(Settings settings)
        {
            // The resource format string is filled with this assembly's name and settings.Device
            // to form the player's type name.
            var typeName = string.Format (
                Resources.AudioPlayerTypeFormat,
                Assembly.GetExecutingAssembly ().GetName ().Name,
                settings.Device);
            // Type.GetType returns null when no such type exists, which selects NullPlayer; a
            // found type needs a public constructor taking Settings.
            var type = Type.GetType (typeName);

            return type != null ? (IAudioPlayer)Activator.CreateInstance (type, settings) : new NullPlayer (settings);
        }

        /// <summary>
        /// Disposes the mixer at most once and clears the reference; the disposing flag is not
        /// consulted.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Mixer != null) {
                Mixer.Dispose ();
                Mixer = null;
            }
        }
    }
}
