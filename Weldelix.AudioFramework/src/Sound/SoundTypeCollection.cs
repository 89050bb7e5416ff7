using System.Collections.ObjectModel;
using System.Linq;
using Weldelix.AudioFramework.Interfaces;
using System;
using Weldelix.AudioFramework.Properties;

namespace Weldelix.AudioFramework.Sound
{	
	/// <summary>
	/// A collection of <see cref="SoundType"/>s.
	/// </summary>
	internal class SoundTypeCollection : KeyedCollection<string, SoundType>, ISoundTypeManager
	{
		/// <summary>
		/// Used to lock this collection for thread-safety.
		/// </summary>
		private readonly object _syncLock = new object();

		#region ICollection

		/// <summary>
		/// Adds a <see cref="SoundType"/> to the collection in a thread-safe fahion.
		/// </summary>
		/// <param name="item"></param>
		public new void Add(SoundType item)
		{
			// Is the item valid and is there not already an existing one?
			if (item != null && !Contains(item.Name))
				// We are good to go so lock and add the item (ever mindful that the base key and value are object).
				lock(_syncLock)
					base.Add(item);
		}

		/// <summary>
		/// Clears the collection of <see cref="SoundType"/>s in a thread-safe fashion.
		/// </summary>
		public new void Clear()
		{
			// Simply loop through a snapshot of the collection.
			foreach (var item in this.ToArray())
			{
				// Check to see if this is a system defined type or a custom one -
				// we don't want to clear system defined types since they are never user
				// modified.
				if(!item.IsSystemType)
					// Remove the item.
					Remove(item);
			}
		}

		/// <summary>
		/// Verifies the supplied key is not <see cref="String.Empty"/> (or <see cref="String.IsNullOrEmpty"/>)
		/// and performs a case-insensitive comparison.
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public new bool Contains(string typeName)
		{
			// Did we get anything?
			if (String.IsNullOrEmpty(typeName))
				// Nope, so tell the user with the standard framework exception.
				throw new AudioFrameworkException(new ArgumentNullException(typeName));

			// We already have a custom key comparer so just use it here, but provide it
			// with the proper casing.
			return (base.Contains(typeName.ToUpperInvariant()));
		}

		/// <summary>
		/// Removes a <see cref="SoundType"/> from the collection in a thread-safe fahion.
		/// </summary>
		/// <param name="item"></param>
		public new void Remove(SoundType item)
		{
			// Is the item valid and is there not already an existing one?
			if (Contains(item))
			{
				// We are good to go so lock and remove the item (ever mindful that the base key and value are object).
				lock (_syncLock)
					base.Remove(item);
			}
		}

		#endregion

		#region KeyedCollection

		/// <summary>
		/// Indexer method.
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public new SoundType this[string typeName]
		{
			// Keys are stored in upper case, so lookups are case-insensitive. An unknown name
			// returns null, but a null or empty name throws from Contains.
			get
			{
				// Check for an existing value and return it if so, otherwise return the base class instance.
				return (Contains(typeName)) ? base[typeName.ToUpperInvariant()] : null;
			}
		}

		/// <summary>
		/// Required by the subclassing to the KeyedCollection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected override string GetKeyForItem(SoundType item)
		{
			// Simply return the SoundType's Name field.
			return item.Name.ToUpperInvariant();
		}

		#endregion

		#region ISoundType

		/// <summary>
		/// Constructs and adds a <see cref="SoundType"/> to the collection.
		/// </summary>
		/// <param name="typeName"></param>
		public void AddSoundType(string typeName)
		{
			// Construct the SoundType and add it to the collection.
			Add(SoundType.Create(typeName));
		}
		
		/// <summary>
		/// Gets an array of the sound type names.
		/// </summary>
		/// <returns></returns>
		public string[] GetSoundTypes()
		{
			// Create a result holder of string the same size as the collection.
			var result = new string[Count];

			// Loop through the collection and populate the result.
			for (var i = 0; i < Count; i++)
				result[i] = this[i].Name;

			// Give 'em back what they want.
			return result;
		}

		/// <summary>
		/// Determines whether or not all sounds of a certain type are muted.
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public bool IsSoundTypeMuted(string typeName)
		{
			// First, vefity this value.
			VerifySoundTypeName(typeName);

			// Got it so now return the desired value.
			return this[typeName].Mute;
		}

		/// <summary>
		/// Mutes or unmutes all sounds of a certain type.
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="mute"></param>
		public void MuteSoundType(string typeName, bool mute)
		{
			// First, vefity this value.
			VerifySoundTypeName(typeName);

			// Got it so now return the desired value.
			this[typeName].Mute = mute;
		}

		/// <summary>
		/// Gets the specified <see cref="SoundType"/>'s volume.
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public double GetSoundTypeVolume(string typeName)
		{
			// First, vefity this value.
			VerifySoundTypeName(typeName);

			// Got it so now return the desired value.
			return this[typeName].Volume;
		}

		/// <summary>
		/// Sets the specified <see cref="SoundType"/>'s volume.
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="volume"></param>
		public void SetSoundTypeVolume(string typeName, double volume)
		{
			// First, vefity this value.
			VerifySoundTypeName(typeName);

			// Got it so now set the desired value.
			this[typeName].Volume = volume;
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Verifies the soundtype name in typeName is valid.
		/// </summary>
		/// <param name="typeName"></param>
		private void VerifySoundTypeName(string typeName)
		{
			// Does the collection contain an item with this key.
			if (!Contains(typeName))
				// We have a bad soundtypename so tell the consumer.
				throw new AudioFrameworkException(string.Format(Resources.SoundTypeNotSupported, typeName));
		}
		#endregion
		
	}
}
