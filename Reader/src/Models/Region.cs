/*
 * Builds a soundtrack region from the attributes of one XML element, filling in defaults for the
 * optional ones. It then adds a volume or panning envelope for each automation that the element
 * yields.
 */
using System.Xml.Linq;
using Weldelix.AudioFramework.Envelope;
using Weldelix.AudioFramework.Interfaces;

namespace Reader.Models
{
    /// <summary>
    /// One soundtrack region of a book, read from a region element of its regions XML.
    /// </summary>
    public class Region
    {
        /// <summary>
        /// Each name is both the automation looked up in the element and the envelope type created
        /// from it.
        /// </summary>
        private static readonly string[] EnvelopeTypes = { "volume", "panning" };

        public int FirstWord { get; set; }
        public int LastWord { get; set; }
        public string File { get; set; }
        public string SoundType { get; set; }
        public int FadeIn { get; set; }
        public int FadeOut { get; set; }
        public bool Loop { get; set; }
        public double Volume { get; set; }
        public int Channel { get; set; }
        public IAudioEnvelopeCollection Envelopes { get; set; }

        public static Region FromXElement(XElement element)
        {
            // The word range is required: a missing firstWord or lastWord makes the int cast
            // throw, while a missing file or soundType only gives null. The optional attributes
            // default to no fade, no loop, volume 100 and channel 0.
            var region = new Region
            {
                FirstWord = (int)element.Attribute("firstWord"),
                LastWord = (int)element.Attribute("lastWord"),
                File = (string)element.Attribute("file"),
                SoundType = (string)element.Attribute("soundType"),
                FadeIn = (int?)element.Attribute("fadeIn") ?? 0,
                FadeOut = (int?)element.Attribute("fadeOut") ?? 0,
                Loop = (bool?)element.Attribute("loop") ?? false,
                Volume = (double?)element.Attribute("volume") ?? 100,
                Channel = (int?)element.Attribute("channel") ?? 0,
                Envelopes = new AudioEnvelopeCollection()
            };
            foreach (var type in EnvelopeTypes)
            {
                var automation = Automation.FromXElement(element, type);
                // A null automation adds no envelope, so Envelopes ends up with between zero and
                // two entries.
                if (automation != null)
                    region.Envelopes.Add(AudioEnvelope.Create(type, automation.Enabled, automation.Points));
            }
            return region;
        }
    }
}
