/*
 * Drives a BASS mixer stream that combines a player's per-channel streams. Play opens the mixer if
 * none is open, then starts each channel, its mixer input and the mixer. Pause and Stop reverse
 * this, and Stop also frees the mixer, so the next Play builds a new one. Posted playbacks are
 * routed to the channel they name, and a peak meter reports levels in decibels through
 * OnPlaybackMeterNotify.
 */
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Properties;

using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.Misc;

using System;
using System.Diagnostics;
using System.Threading;

namespace Weldelix.AudioFramework.Playback.Bass
{
	using Bass = Un4seen.Bass.Bass;

	internal class BassMixer : AudioMixer
	{
		#region Member declarations

		private DSP_PeakLevelMeter _peakMeter;

		#endregion

        #region constructors

        public BassMixer(IAudioPlayer player)
			: base(player, typeof(BassChannel))
		{ }

        #endregion

        #region overriden methods

        public override void Play()
		{
			// Resuming from pause, or playing again, keeps the existing mixer stream. Only when no
			// mixer stream is open is a new one built.
			if (!IsValid)
				Open();

            // With AutoFade, resuming from pause slides the mixer volume back to 1 over 500 ms,
            // undoing the 0 that Pause's fade leaves set. The calling thread blocks for those 500
            // ms.
            if (Mode == PlaybackMode.Paused && AutoFade)
            { 
                Bass.BASS_ChannelSlideAttribute(this.Handle, BASSAttribute.BASS_ATTRIB_VOL, 1, 500);
                Thread.Sleep(500);
            }

			for (int i = 0; i < Channels.Length; i++)
			{
				this.GetChannelPlaybackAgent(i).Play();
                BassMix.BASS_Mixer_ChannelPlay(Channels[i].ChannelStream.Handle);
			}

			Bass.BASS_ChannelPlay(this.Handle, false);
		}

		public override void Pause()
		{
            // Fades the mixer volume to 0 over 100 ms and blocks for that time; the volume stays
            // at 0 until Play fades it back in.
            if (AutoFade)
            {
                Bass.BASS_ChannelSlideAttribute(this.Handle, BASSAttribute.BASS_ATTRIB_VOL, 0, 100);
                Thread.Sleep(100);
            }

			for (int i = 0; i < Channels.Length; i++)
			{
				this.GetChannelPlaybackAgent(i).Pause();
                BassMix.BASS_Mixer_ChannelPause(Channels[i].ChannelStream.Handle);
			}

			Bass.BASS_ChannelPause(this.Handle);
		}

		public override void Stop()
		{
            if (AutoFade)
            {
                Bass.BASS_ChannelSlideAttribute(this.Handle, BASSAttribute.BASS_ATTRIB_VOL, 0, 100);
                Thread.Sleep(100);
            }

			for (int i = 0; i < Channels.Length; i++)
			{
				this.GetChannelPlaybackAgent(i).Stop();
                // Channel streams are removed from the mixer rather than just paused. Close then
                // frees the mixer, so the next Play runs Open again.
                BassMix.BASS_Mixer_ChannelRemove(Channels[i].ChannelStream.Handle);
			}

            Bass.BASS_ChannelStop(this.Handle);
            this.Close();
		}

		public override void Mute(bool state)
		{
			// While muted, the volume attribute holds MinVolume, so the level to keep is taken
			// from PlaybackVolume instead. At 0.8, for example, Mute(true) keeps 0.8 and writes
			// MinVolume, and Mute(false) then writes 0.8 back.
			var volume = this.IsMuted ? this.PlaybackVolume : this.GetVolume();
			this.IsMuted = state;
			this.SetVolume(volume);
		}

		public override double Balance
		{
			get { return this.GetBalance(); }
			set { this.SetBalance(value); }
		}

		public override double Volume
		{
			get { return this.GetVolume(); }
			set { this.SetVolume(value); }
		}

		public override PlaybackMode Mode
		{
			get { return this.GetMixerPlaybackMode(); }
			protected set { throw new NotSupportedException(); }
		}

		public override bool IsValid
		{
			get { return (this.Handle != 0); }
		}

		protected override void OnPlaybackPosted()
		{
			while (this.HasPlayback)
			{
				this.RunPlayback(this.PlaybackQueue.Dequeue());
			}
		}

        #endregion

        #region non-overriden methods

        public override void Close()
		{
			// Zeroing the handle makes IsValid false, so a repeated Close does nothing and the
			// next Play reopens the mixer.
			if (Handle == 0)
				return;

            Bass.BASS_StreamFree(Handle);
			Handle = 0;
		}

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        private void Open()
		{
			Handle = BassMix.BASS_Mixer_StreamCreate(44100, 2, 
													 BASSFlag.BASS_SAMPLE_FLOAT);
            // A failed creation leaves Handle at 0 and throws with the BASS error code.
            if (Handle == 0)
				throw new AudioFrameworkException(string.Format(Resources.BassMixerStartFailure, Bass.BASS_ErrorGetCode()));

            _peakMeter = new DSP_PeakLevelMeter(Handle, 1) 
            { 
                CalcRMS = true 
            };

            _peakMeter.Notification += this.PeakMeterListener;
        }

        private void PeakMeterListener(object sender, EventArgs e)
        {
            // convert levels to 0% to 100%
            double leftPercent = ((double)_peakMeter.LevelL / short.MaxValue) * 100.0;
            // Levels are scaled against short.MaxValue, so full scale gives 100 percent and 0 dB.
            // A level of 16384 gives about 50 percent, or about -6 dB, and a level of 0 gives
            // negative infinity.
            double rightPercent = ((double)_peakMeter.LevelR / short.MaxValue) * 100.0;

            // convert to decibel (for nicer studio look)
            double leftDecibels = 20 * Math.Log10(leftPercent / 100);
            double rightDecibels = 20 * Math.Log10(rightPercent / 100);

            this.OnPlaybackMeterNotify(new PlaybackMeterEventArgs(leftDecibels, rightDecibels));
        }

        private void RunPlayback(IAudioPlayback playback)
		{
			var agent = (IAudioPlaybackAgent)this.Channels[playback.Channel];
            IAudioChannel channel = this.GetChannel(playback.Channel);

            agent.Volume = this.CalcVolume(playback);
			agent.Balance = this.CalcBalance(playback, this.Position - playback.Start);

			// Volume and balance are refreshed on every post, but the channel is restarted only
			// when it is idle or the file name has changed.
			if (!agent.HasPlayback || agent.Playback.FileName != playback.FileName)
			{
				Debug.WriteLine("Changing audio to: " + playback.FileName);
				 
                if (agent.HasPlayback)
                {
                    agent.Stop();
                    BassMix.BASS_Mixer_ChannelRemove(channel.ChannelStream.Handle);
                }

				agent.Post(playback);
				agent.Play();
				// Keeps a newly started channel in step with a paused mixer.
				if(this.Mode == PlaybackMode.Paused)
                    agent.Pause();
			}
		}
        
        private PlaybackMode GetMixerPlaybackMode()
		{
			switch (Bass.BASS_ChannelIsActive(Handle))
			{
				case BASSActive.BASS_ACTIVE_PLAYING:
					return PlaybackMode.Playing;
				case BASSActive.BASS_ACTIVE_STOPPED:
					return PlaybackMode.Stopped;
				case BASSActive.BASS_ACTIVE_PAUSED:
					return PlaybackMode.Paused;
				case BASSActive.BASS_ACTIVE_STALLED:
					return PlaybackMode.Playing;
				default:
					return PlaybackMode.Undefined;
			}
		}

		private double GetBalance()
		{
			float result = 0f;

			if (Handle != 0)
			{
				Bass.BASS_ChannelGetAttribute(Handle, BASSAttribute.BASS_ATTRIB_PAN, ref result);
			}

			return result;
		}

		private void SetBalance(double balance)
		{
			Bass.BASS_ChannelSetAttribute(Handle, BASSAttribute.BASS_ATTRIB_PAN, (float)balance);
		}

		private double GetVolume()
		{
			float result = 0f;

			if (Handle != 0)
			{
				Bass.BASS_ChannelGetAttribute(Handle, BASSAttribute.BASS_ATTRIB_VOL, ref result);
			}

			return result;
		}

		private void SetVolume(double volume)
		{
			double result = Player.Settings.MinVolume;

			if (IsMuted == false)	// don't mute
			{
                // Negative input becomes MinVolume and input above MaxVolume becomes MaxVolume.
                // With limits 0 and 1, for example, 1.5 is written as 1 and -0.2 as 0.
                result = volume < 0 ? Player.Settings.MinVolume :
                         volume > Player.Settings.MaxVolume ? Player.Settings.MaxVolume : volume;
			}

			Bass.BASS_ChannelSetAttribute(Handle, BASSAttribute.BASS_ATTRIB_VOL, (float)result);
			// Stores the requested, unclamped value so that Mute can restore it later.
			PlaybackVolume = volume;
		}

        #endregion
    }
}
