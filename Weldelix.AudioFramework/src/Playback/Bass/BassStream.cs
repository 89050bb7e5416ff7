/*
 * Opens an audio file as a BASS decoding stream with float samples, looping when the playback
 * asks. A decoding stream is meant to be fed into a mixer rather than played directly.
 */
using Weldelix.AudioFramework.Interfaces;

using Un4seen.Bass;

namespace Weldelix.AudioFramework.Playback.Bass
{
	using Bass = Un4seen.Bass.Bass;

    internal class BassStream : AudioStream
    {
		#region Constructors

		internal BassStream(IAudioPlayback playback)
		{
			BASSFlag flags = BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE;

			if (playback.Loop)
			{
				flags |= BASSFlag.BASS_SAMPLE_LOOP;
			}

            this.Handle = Bass.BASS_StreamCreateFile(playback.FileName, 0, 0, flags);
		}

		#endregion

		#region properties

		public override bool IsValid
		{
			// Handle 0 means creation failed and -1 means the stream was disposed; both count as
			// invalid.
			get { return (Handle != 0 && Handle != -1); }
		}

		#endregion

		#region non-overriden methods

		protected override void Dispose(bool disposing)
		{
			if (IsValid == false)
				return;

			Bass.BASS_StreamFree(Handle);
			// Setting the handle to -1 makes a second Dispose return early.
			Handle = -1;
		}

		#endregion
    }
}
