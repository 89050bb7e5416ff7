namespace Weldelix.AudioFramework.Sound
{
	/// <summary>
	/// A sound type class used for effects.
	/// </summary>
	internal class Effect : SoundType
	{
		/// <summary>
		/// The true flag marks Effect as a system type, so SoundTypeCollection.Clear keeps it.
		/// </summary>
		public Effect() : base("Effect", true) { }
	}
}
