/*
 * Sets up the BASS library for the player. The static constructor hooks the device startup and
 * shutdown handlers and then initializes the device, so BASS is ready before any BassPlayer
 * instance exists.
 */
using Weldelix.AudioFramework.Configuration;
using Weldelix.AudioFramework.Properties;
using Unity;
using System;
using Un4seen.Bass;

namespace Weldelix.AudioFramework.Playback.Bass
{
	using Bass = Un4seen.Bass.Bass;

	internal class BassPlayer : AudioPlayer
	{
		static BassPlayer()
		{
			// The handlers are subscribed first so they are attached when Initialize runs.
			AudioPlaybackDevice<BassPlayer>.Startup += PlaybackDeviceStartup;
			AudioPlaybackDevice<BassPlayer>.Shutdown += PlaybackDeviceShutdown;

			AudioPlaybackDevice<BassPlayer>.Initialize();
		}

		public BassPlayer(Settings settings)
			: base(settings, typeof(BassMixer))
		{ }

		private static void PlaybackDeviceStartup()
		{
			BassNet.Registration("registration@licensee.example", "BASS_REGISTRATION_KEY");

			// Opens the default device (-1) at 44100 Hz, the same rate the mixer uses; failure
			// throws with the BASS error code.
			if (!Bass.BASS_Init(-1, 44100, (BASSInit)0, IntPtr.Zero))
			{
				throw new AudioFrameworkException
					(string.Format(Resources.BassDeviceStartFailure, Bass.BASS_ErrorGetCode()));
			}

            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, 200);
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_UPDATEPERIOD, 20);
		}

		private static void PlaybackDeviceShutdown()
		{
			Bass.BASS_Free();
		}
	}
}
