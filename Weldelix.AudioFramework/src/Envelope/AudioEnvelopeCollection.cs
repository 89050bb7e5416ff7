/*
 * Keyed collection of envelopes whose keys come from each envelope's runtime type name. As a
 * result, lookups, checks and removals by name ignore case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Envelope
{
    public class AudioEnvelopeCollection : KeyedCollection<string, IAudioEnvelope>, IAudioEnvelopeCollection
    {
        #region Member
        private const string Suffix = "Envelope";
        private readonly object _syncLock = new object();
        #endregion

        #region ICollection<AudioEnvelope> members
        public void Add(IAudioEnvelope item)
        {
            if (!base.Contains(item))
            {
                lock (_syncLock)
                {
                    base.Add(item);
                }
            }
        }
        #endregion

        #region IAudioEnvelopeCollection members

        public bool Contains(string name)
        {
            // Null or empty names return false instead of reaching the base lookup, which also
            // makes Remove and the indexer ignore them.
            return (!String.IsNullOrEmpty(name) ? base.Contains(name.ToUpperInvariant()) : false);
        }

        public void Remove(string name)
        {
            if (this.Contains(name))
            {
                lock (_syncLock)
                {
                    base.Remove(name.ToUpperInvariant());
                }
            }
        }

        public IAudioEnvelope this[string name]
        {
            // Returns null instead of throwing when no envelope has the given name.
            get { return (this.Contains(name) ? base[name.ToUpperInvariant()] : null); }
        }

        #endregion

        protected override string GetKeyForItem(IAudioEnvelope item)
        {
            // Removes every occurrence of Envelope from the type name and upper-cases the rest. A
            // type named FadeEnvelope is keyed FADE, so Contains("fade") finds it.
            return item.GetType().Name.Replace(Suffix, String.Empty).ToUpperInvariant();
        }
    }
}
