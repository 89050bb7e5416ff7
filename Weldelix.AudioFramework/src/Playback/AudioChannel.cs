using System;
using System.Linq;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback
{
	/// <summary>
	/// Cross-platform implementation of an AudioChannel.
	/// </summary>
	internal abstract class AudioChannel : AudioPlaybackAgent, IAudioChannel
	{
		#region Public Properties

		/// <summary>
		/// Gets a reference to the player that owns the channel.
		/// </summary>
		public AudioPlayer Player { get; protected set; }

		/// <summary>
		/// Gets the channel number of this channel.
		/// </summary>
		public int ChannelNumber { get; protected set; }		

		#endregion		

		#region Protected Properties

		/// <summary>
		/// Stores a reference to the current stream.
		/// </summary>
		public IAudioStream ChannelStream { get; protected set; }

		#endregion

		/// <summary>
		/// A constructor for an audio channel.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="channelNumber"></param>
		protected AudioChannel(AudioPlayer player, int channelNumber)
		{
			// Save a reference to the owning player.
			Player = player;

			// Save the channel number.
			ChannelNumber = channelNumber;

			// Initialize the channel stream to null.
			ChannelStream = AudioStream.Null;
		}
		
		/// <summary>
		/// Gets or sets the current position of the audio playback agent.
		/// </summary>
		public override double Position
		{
			// Queries the position of the mixer.
			get { return GetPosition(); }

			// Sets the position of the mixer.
			set { SetPosition(value); }
		}

		#region Private Methods

		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <returns></returns>
		protected double GetPosition()
		{
			// Returns the value last stored by SetPosition; it is not read back from the audio
			// stream.
			return PlaybackPosition;
		}

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="value"></param>
		protected void SetPosition(double value)
		{
			// The position is stored before the range check, so it is kept even when the channel
			// stops.
			PlaybackPosition = value;
			// Checks the truncated position against the playback range, whose End is inclusive;
			// 7.9 counts as inside a range that ends at 7. With no playback, or a position outside
			// the range, the channel stops.
			if (!HasPlayback || !Playback.Contains((int)value))
			{
				Stop();
			}
		}

		/// <summary>
		/// Covnerts the position in minutes to seconds.
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		protected double PositionToSeconds(double position)
		{
			// Multiply the current playback position by 60 (sec/min) and
			// then divide it by the speed of the player.
			return (position * 60d) / Player.Speed;
		}

		#endregion	
	}
}
