using System;

namespace Weldelix.AudioFramework.Interfaces
{
	/// <summary>
	/// An event argument for audio play/stop support.
	/// </summary>
	public class PlaybackEventArgs : EventArgs
	{
		/// <summary>
		/// Gets a reference to the playback agent.
		/// </summary>
		public IAudioPlayback Playback { get; internal set; }

		/// <summary>
		/// Gets the unit value of this playback position event.
		/// </summary>
		public double Position { get; internal set; }

		/// <summary>
		/// Gets the <see cref="PlaybackMode"/> for this event.
		/// </summary>
		public PlaybackMode Mode { get; internal set; }

		/// <summary>
		/// Gets the <see cref="Exception"/>, if any, associated 
		/// with a playback error.
		/// </summary>
		public Exception ErrorException { get; internal set; }

		/// <summary>
		/// Internal constructor.
		/// </summary>
		internal PlaybackEventArgs()
			: base()
		{
			// Any constructor that chains to this one and does not set Mode leaves it Undefined.
			Mode = PlaybackMode.Undefined;
		}

		/// <summary>
		/// Internal constructor (for error handling).
		/// </summary>
		/// <param name="playback"></param>
		/// <param name="exception"></param>
		internal PlaybackEventArgs(IAudioPlayback playback, Exception exception) : this()
		{
			// Save the playback.
			Playback = playback;

			// Save the exception.
			ErrorException = exception;
		}

		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="state"></param>
		internal PlaybackEventArgs(PlaybackMode state)
			: base() { Mode = state; }

		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="position"></param>
		internal PlaybackEventArgs(double position)
			: this() { Position = position; }
	}
}
