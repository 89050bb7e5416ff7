using System;
using System.Linq;
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Playback.Null;

namespace Weldelix.AudioFramework.Playback
{
	/// <summary>
	/// Cross-platform implementation of an AudioMixer.
	/// </summary>
	internal abstract class AudioMixer : AudioPlaybackAgent, IAudioMixer
	{				
		#region Public Properties

		/// <summary>
		/// Gets whether or not the audio mixer is valid.
		/// </summary>
		public abstract bool IsValid { get; }

		#endregion

		#region Protected Properties

		/// <summary>
		/// Gets or sets the collection of audio channels that are linked to the mixer.
		/// </summary>
		protected IAudioChannel[] Channels { get; private set; }

		/// <summary>
		/// Gets or sets a reference to the player that is using this mixer.
		/// </summary>
		protected AudioPlayer Player { get; private set; }

		/// <summary>
		/// Gets or sets the physical player position.
		/// </summary>
		protected double PlayerPosition { get; set; }

		/// <summary>
		/// Holds the whole-number position seen on the previous SetPosition, so a position-changed
		/// event is raised only when the integer part changes.
		/// </summary>
		protected double PreviousPosition { get; set; }

		#endregion

		/// <summary>
		/// Class constructor.
		/// </summary>
		protected AudioMixer()
		{
			// AutoFade starts off, and the overloaded constructor chains through here, so every
			// mixer begins without automatic fades.
			AutoFade = false;
		}

		/// <summary>
		/// Class overloaded constructor specifying the owing player.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="channelType"></param>
		protected AudioMixer(IAudioPlayer player, Type channelType) : this()
		{	
			// Save a reference to the player.
			Player = (AudioPlayer)player;

			// Create the array of channels that reside on the mixer.
			Channels = new IAudioChannel[Player.Settings.NumberOfChannels];
			
			// Loop through each channel and instantiate it.
			for (var channelNumber = 0; channelNumber < Channels.Length; channelNumber++)
				Channels[channelNumber] = (IAudioChannel)Activator.CreateInstance(channelType, Player, channelNumber);

			// Set speed to full rate.
			Speed = Player.Settings.PlaybackSpeed;
		}
		
		#region IAudioPlaybackAgent

		/// <summary>
		/// Gets or sets the current position of the audio playback agent.
		/// </summary>
		public sealed override double Position
		{
			// Queries the position of the mixer.
			get { return GetPosition(); }

			// Sets the position of the mixer.
			set { SetPosition(value); }
		}

		/// <summary>
		/// Gets or sets the playback speed.
		/// </summary>
		public sealed override double Speed { get; set; }		

		#endregion

		#region IAudioMixer

		/// <summary>
		/// Provides for registration of a client to get meter events.
		/// </summary>
		public event PlaybackMeterEvent PlaybackMeterOccurred = (x, y) => { };

        /// <summary>
		/// Number of actual channels associated with the mixer.
		/// </summary>
		public int ChannelCount
		{
			// The channel array is sized once from the player settings in the overloaded
			// constructor, so this count never changes for the mixer's lifetime.
			get { return Channels.Length; }
		}

		/// <summary>
		/// Turn fade in / out at starts/ends of playback events.
		/// </summary>
		public bool AutoFade { get; set; }

		/// <summary>
		/// Gets the specifed audio channel.
		/// </summary>
		/// <param name="channelNumber"></param>
		/// <returns></returns>
		public IAudioChannel GetChannel(int channelNumber)
		{
			// First, make sure the channel number is proper.
			if ((channelNumber >= 0) && (channelNumber < Channels.Length))
				// The channel number is valid so return the desired channel.
				return Channels[channelNumber];
			else
				// The number is beyond the range of available channels so he user has provided a bad number.
				throw new AudioFrameworkException(string.Format(Properties.Resources.InvalidChannelNumber, channelNumber, Channels.Length-1));
		}

		/// <summary>
		/// Provides for access to the handle of the underlying attachment to the native code.
		/// </summary>
		public int Handle { get; protected set; }

		#endregion

		#region IDisposable 

		/// <summary>
		/// Disposes off the attachemnt.
		/// </summary>
		public virtual void Close()
		{
			// Close and Dispose are one operation here, and callers may use either one.
			Dispose();
		}

		#endregion
		
		/// <summary>
		/// Gets the desired channel referenced as a playback agent.
		/// </summary>
		/// <param name="channelNumber"></param>
		/// <returns></returns>
		protected IAudioPlaybackAgent GetChannelPlaybackAgent(int channelNumber)
		{
			// Goes through GetChannel, so an out-of-range number throws AudioFrameworkException
			// instead of IndexOutOfRangeException.
			return (IAudioPlaybackAgent)GetChannel(channelNumber);
		}
		
		/// <summary>
		/// Handles a playback meter event.
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnPlaybackMeterNotify(PlaybackMeterEventArgs eventArgs)
		{
			// Simply forward the data to the subscribers.
			// Null delegate is defaulted at declaration.
			PlaybackMeterOccurred(this, eventArgs);
		}		
		
		/// <summary>
		/// Calculates the volume for the current playback position within the playback.
		/// </summary>
		/// <param name="playback"></param>
		/// <returns></returns>
		protected double CalcVolume(IAudioPlayback playback)
		{
			// Are all of the sounds of this type mute?
			if(Player.SoundTypeManager.IsSoundTypeMuted(playback.SoundType))
				// This type is muted so return mute for the volume.
				return 0;

			// First, convert the playback fade times from milliseconds to minutes.
			var fadeInTime = MillisecondsToMinutes(playback.FadeIn);
			// Fades are given in milliseconds but positions are in minutes; for example, a 3000 ms
			// fade is 0.05 minutes.
			var fadeOutTime = MillisecondsToMinutes(playback.FadeOut);
			// Factor in the speed for the fade times.
			var fadeInDuration = Speed * fadeInTime;
			// The duration is scaled by Speed; at speed 2 a 3000 ms fade-out spans 0.1 position
			// units.
			var fadeOutDuration = Speed * fadeOutTime;

			// Convert the volume to a percent and use it.
			var playbackVolume = playback.Volume / 100d;

			// Fade in volume percentage to ensure 1 by default.
			var fadeInPercent = 1d;
			// Fade out volume percentage to ensure 1 by default.
			var fadeOutPercent = 1d;

			// Check for common case of not fading and just return the playback volume.
			if ((Position >= playback.Start) && (Position <= playback.End + 1))
			{
				// Are we currently inside the fade in area?
				if ((playback.FadeIn > 0) && (Position <= playback.Start + fadeInDuration))
					// Calculate the current fade in factor for the playback.
					fadeInPercent = (Position - playback.Start)/fadeInDuration;
				
				// Are we currently inside the fade out area?
				if ((playback.FadeOut > 0) && (Position >= playback.End + 1 - fadeOutDuration))
					// Calculate the current fade out factor for the playback.
					fadeOutPercent = ((playback.End + 1) - Position) / fadeOutDuration;
			}

			// Determine the fade percent by determining the lesser of fade in/out factors.
			var fadePercent = (fadeInPercent < fadeOutPercent)?fadeInPercent:fadeOutPercent;

			// Check for existence of and active volume envelope.
			var volumeEnvelope = playback.Envelopes["Volume"];

			// By default, we want to use the default volume from the overall settings.
			double envelopePercent = Player.Settings.DefaultVolume;

			// Do we have an envelope and is it active?
			if ((volumeEnvelope != null) && (volumeEnvelope.Enabled))
				// Calculate the current factor for the envelope.
				envelopePercent = volumeEnvelope.ValueAt(Position - playback.Start);

			// We are done so return the combined volumes.
			return playbackVolume * fadePercent * envelopePercent * Player.SoundTypes[playback.SoundType].Volume;			
		}

		/// <summary>
		/// Calculates the balance for the supplied position within the playback.
		/// </summary>
		/// <param name="playback"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		protected double CalcBalance(IAudioPlayback playback, double position)
		{
			// Check for existence of and active balance / panning envelope.
			var balanceEnvelope = playback.Envelopes["Panning"];

			// By default, we want to use the default balance from the overall settings.
			double envelopePercent = Player.Settings.DefaultBalance;

			// Do we have an envelope and is it active?
			if ((balanceEnvelope != null) && (balanceEnvelope.Enabled))
				// Calculate the current factor for the envelope.
				envelopePercent = balanceEnvelope.ValueAt(position);

			// We are done so return the balance.
			return envelopePercent;			
		}		

		#region Protected Methods

		/// <summary>
		/// Gets the position of the mixer.
		/// </summary>
		/// <returns></returns>
		protected double GetPosition()
		{
			// Just return the controlling position.
			return PlayerPosition;
		}

		/// <summary>
		/// Sets the position of the mixer.
		/// </summary>
		/// <param name="value"></param>
		protected void SetPosition(double value)
		{
			// Save the position locally.
			PlayerPosition = value;			

			// Prints every position update to the debug output, so it can be noisy while playing.
			System.Diagnostics.Debug.WriteLine("Position: "+value);

			// Loop through the linked channels.
			for (var channel = 0; channel < Channels.Length; channel++)
				// Tell the channels about the mixer's position.
				GetChannelPlaybackAgent(channel).Position = value;

			// Check for a real change in the position.
			if(GetIntegerPosition() != PreviousPosition)
				OnPlaybackPositionChanged(GetIntegerPosition());

		    // Stores the truncated position after the event check, so the next call compares
		    // against the value just announced.
		    PreviousPosition = GetIntegerPosition();
		}

		/// <summary>
		/// Converts milliseconds to minutes.
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <returns></returns>
		protected double MillisecondsToMinutes(double milliseconds)
		{
			// Example: 90000 ms gives 1.5 minutes.
			return milliseconds / 60000;
		}
		
		/// <summary>
		/// Gets the integer portion of the position.
		/// </summary>
		/// <returns></returns>
		protected double GetIntegerPosition()
		{
			// The cast truncates toward zero, so 4.9 becomes 4 and -0.5 becomes 0.
			return (int)PlayerPosition;
		}

		#endregion

		#region Static Factories

		/// <summary>
		/// An constant that implements a null mixer.
		/// </summary>
		public static NullMixer Null = new NullMixer();

		#endregion
	}
}
