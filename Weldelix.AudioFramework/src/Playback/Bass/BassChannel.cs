using Weldelix.AudioFramework.Interfaces;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Weldelix.AudioFramework.Playback.Bass
{
	using Bass = Un4seen.Bass.Bass;

	#region BASS-specific implementation
	
	/// <summary>
	/// The BASS specific implementation of an AudioChannel.
	/// </summary>
	internal class BassChannel : AudioChannel
	{

		#region Public Methods

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="channelNumber"></param>
		public BassChannel(AudioPlayer player, int channelNumber) : base(player, channelNumber){}

		/// <summary>
		/// Play method that starts playback.
		/// </summary>
		public override void Play()
		{
			// Is the stream valid?
			if (ChannelStream.IsValid)
			{
				// Add the stream to the mixer.
				BassMix.BASS_Mixer_StreamAddChannel(Player.Mixer.Handle, ChannelStream.Handle, BASSFlag.BASS_DEFAULT);
				// Adjust the position to align the position with the beginning of the audio.
				AdjustChannelPosition();
				// Start the mixer if it is not already playing.
				if (Bass.BASS_ChannelIsActive(Player.Mixer.Handle) != BASSActive.BASS_ACTIVE_PLAYING)
					Bass.BASS_ChannelPlay(Player.Mixer.Handle, false);
			}
		}

		/// <summary>
		/// Pauses playback of this channel.
		/// </summary>
		public override void Pause()
		{
		}

		/// <summary>
		/// Stops the playback of this channel.
		/// </summary>
		public override void Stop()
		{
			// Dequeue the current playback item.
			var playback = PlaybackQueue.Dequeue();

			// Did we get a valid playback?
			if (playback != null)
			{
				// Only playbacks that were actually dequeued are logged; an empty queue leaves the
				// stream alone.
				System.Diagnostics.Debug.WriteLine("Stopped playing: " + playback.FileName);
				// First, set the stream's volume to fade the playback; the channel keeps its volume
				// for the playback posted next.
				Bass.BASS_ChannelSetAttribute(ChannelStream.Handle, BASSAttribute.BASS_ATTRIB_VOL, (float)Player.Settings.MinVolume);
				// Close and destroy the stream related to the current playback.
				ChannelStream.Close();
				// Reset the stream to null.
				ChannelStream = AudioStream.Null;
			}
		}

		/// <summary>
		/// Mutes the channel.
		/// </summary>
		/// <param name="mute"></param>
		public override void Mute(bool mute)
		{
			// Save the mute state.
			IsMuted = mute;
			
			// We must respect whatever the current volume is.
			SetVolume(PlaybackVolume);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the balane for the channel stream.
		/// </summary>
		public override double Balance
		{
			// Reads the pan from BASS when the stream is valid, otherwise returns the cached
			// value.
			get { return GetBalance(); }
			set { SetBalance(value); }
		}

		/// <summary>
		/// Gets or sets the volume for the channel stream.
		/// </summary>
		public override double Volume
		{
			// Reads the volume from BASS when the stream is valid, otherwise returns the cached
			// value.
			get { return GetVolume(); }
			set { SetVolume(value); }
		}
		
		/// <summary>
		/// Gets or sets the playback mode.
		/// </summary>
		public override PlaybackMode Mode { get; protected set; }

		#endregion
				
		#region Protected/Private Methods

		/// <summary>
		/// Handles the detection of new playback and prepares for playback.
		/// </summary>
		protected override void OnPlaybackPosted()
		{
			// First, create a new stream based on the playback.
			ChannelStream = new BassStream(Playback);

			// Check the validity of the newly created stream.
			if (ChannelStream.IsValid)
			{
				// Match the mute state of this channel.
				Mute(IsMuted);

				// Match the balance of the channel.
				SetBalance(PlaybackBalance);
			}
			else
			{
				// Set the stream to null since this one is bad.
				ChannelStream = AudioStream.Null;
			}
		}

		/// <summary>
		/// Gets the current balance of the channel stream.
		/// </summary>
		/// <returns></returns>
		private double GetBalance()
		{
			// Is the current stream valid?
			if (ChannelStream.IsValid)
			{
				// Create an float to get the balance.
				var balance = 0f;

				// Call the AddOn to get the balance.
				Bass.BASS_ChannelGetAttribute(ChannelStream.Handle, BASSAttribute.BASS_ATTRIB_PAN, ref balance);

				// Store the value locally and publish it as well.
				PlaybackBalance = balance;
			}

			// We are done so return the balance value.
			return PlaybackBalance;
		}

		/// <summary>
		/// Sets the balance of the channel stream.
		/// </summary>
		/// <param name="value"></param>
		private void SetBalance(double value)
		{
			// Is the current stream valid?
			if (ChannelStream.IsValid)
			{
				// Pass the value to the AddOn.
				Bass.BASS_ChannelSetAttribute(ChannelStream.Handle, BASSAttribute.BASS_ATTRIB_PAN, (float)value);
			}
			
			// Save the value locally.
			PlaybackBalance = value;
		}

		/// <summary>
		/// Gets the current volume level of the channel.
		/// </summary>
		/// <returns></returns>
		private double GetVolume()
		{
			// Is the current stream valid?
			if (ChannelStream.IsValid)
			{
				// Create a variable to retrieve the volume.
				var volume = 0f;

				// Call the AddOn to get the volume.
				Bass.BASS_ChannelGetAttribute(ChannelStream.Handle, BASSAttribute.BASS_ATTRIB_VOL, ref volume);

				// Store the value locally and publish it.
				PlaybackVolume = volume;
			}

			// We are done so return the volume value.
			return PlaybackVolume;
		}

		/// <summary>
		/// Sets the volume of the channel stream.
		/// </summary>
		/// <param name="value"></param>
		private void SetVolume(double value)
		{
			// Is the current stream valid?
			if (ChannelStream.IsValid)
			{
				// Create a calculated volume.
				double calcVolume;

				// Are we mute?
				if (IsMuted)
					// Set the volume to match the player's minimum volume.
					calcVolume = Player.Settings.MinVolume;
				else
					// Clip this value.
					calcVolume = (value < 0) ? Player.Settings.MinVolume : (value > Player.Settings.MaxVolume) ? Player.Settings.MaxVolume : value;
				
				// Pass the value to the AddOn.
				Bass.BASS_ChannelSetAttribute(ChannelStream.Handle, BASSAttribute.BASS_ATTRIB_VOL, (float) calcVolume);
			}

			// Save the value locally.
			PlaybackVolume = value;
		}
		
		/// <summary>
		/// Ensures the correct start point of the stream based on the owning playback.
		/// </summary>
		private void AdjustChannelPosition()
		{
			// Create a double to hold the converted playback start value.
			double convertedPosition;

			// Get the length of the audio file in bytes.
			var audioPositionBytes = Bass.BASS_ChannelGetLength(ChannelStream.Handle);

			// Convert the length to seconds.
			var audioPositionSeconds = Bass.BASS_ChannelBytes2Seconds(ChannelStream.Handle, audioPositionBytes);

			// Add protection for a divide by zero.
			try
			{
				// Get the time/position from the requested playback start.
				convertedPosition = PositionToSeconds(Position-Playback.Start);

				// The following is used to protect against array out of bounds.
				if (convertedPosition > audioPositionSeconds)
				{
					// Check for looping.
					if (Playback.Loop)
						// Set the current position based on the length of the audio and the converted position without exceeding the length of the audio.
						convertedPosition -= audioPositionSeconds * (int)(convertedPosition / audioPositionSeconds);
					else
						// Simply set the current position to the end of the audio.
						convertedPosition = audioPositionSeconds;
				}
			}
			catch
			{
				// Simply set the current position to the end of the audio.
				convertedPosition = audioPositionSeconds;
			}
			// The seconds value is turned back into bytes for the stream, and the position is set
			// through BassMix because the stream plays inside the mixer.
			BassMix.BASS_Mixer_ChannelSetPosition(ChannelStream.Handle, Bass.BASS_ChannelSeconds2Bytes(ChannelStream.Handle, convertedPosition));
		}
		#endregion

	}

	#endregion

}
