/*
 * Holds the audio configuration that XmlSerializer reads from XML: device, version, channel count,
 * default and limit volumes, balance, playback speed and a list of sound type names. Every
 * property is a plain get/set over its field with no range checks, so any value in the XML is kept
 * as given.
 */
using System;
using System.Xml.Serialization;

namespace Weldelix.AudioFramework.Configuration
{
    [Serializable()]
    public class Settings
    {
        #region Member Declarations

        private string _version;
        private string _device;
        private int _channelCount;
        private int _defaultVolume;
        private int _defaultBalance;
        private int _maxVolume;
        private int _minVolume;
        private int _playbackSpeed;
        private string[] _soundTypes;

        #endregion

        #region properties

        [XmlElement("Version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        [XmlElement("Device")]
        public string Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Bound to the XML element ChannelCount rather than NumberOfChannels, so the XML name and
        /// the property name differ.
        /// </summary>
        [XmlElement("ChannelCount")]
        public int NumberOfChannels
        {
            get { return _channelCount; }
            set { _channelCount = value; }
        }

        [XmlElement("DefaultVolume")]
        public int DefaultVolume
        {
            get { return _defaultVolume; }
            set { _defaultVolume = value; }
        }

        [XmlElement("DefaultBalance")]
        public int DefaultBalance
        {
            get { return _defaultBalance; }
            set { _defaultBalance = value; }
        }

        /// <summary>
        /// BassMixer.SetVolume clamps any requested volume above this value down to it.
        /// </summary>
        [XmlElement("MaxVolume")]
        public int MaxVolume
        {
            get { return _maxVolume; }
            set { _maxVolume = value; }
        }

        /// <summary>
        /// BassMixer.SetVolume writes this value while muted and for any requested volume below
        /// zero.
        /// </summary>
        [XmlElement("MinVolume")]
        public int MinVolume
        {
            get { return _minVolume; }
            set { _minVolume = value; }
        }

        [XmlElement("PlaybackSpeed")]
        public int PlaybackSpeed
        {
            get { return _playbackSpeed; }
            set { _playbackSpeed = value; }
        }

        /// <summary>
        /// Serialized as a SoundTypes element holding one SoundType element per name.
        /// </summary>
        [XmlArray("SoundTypes")]
        [XmlArrayItem("SoundType")]
        public string[] SoundTypes
        {
            get { return _soundTypes; }
            set { _soundTypes = value; }
        }

        #endregion
    }
}
