/*
 * Reads one automation effect from XML: finds the first "effect" descendant whose "type" child
 * equals the requested type, then reads its "enabled" flag and the x/y points under its
 * "envelope". Any parse failure returns null rather than a partial object.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

#endregion

namespace Reader.Models
{
    public class Automation
    {
        public static Automation FromXElement(XElement element, string automationType)
        {
            try
            {
                var effects = from x in element.Descendants("effect")
            let m = new {x, type = x.Element("type")}
            where m.type != null && m.x != null && m.type.Value == automationType
            select m.x;
                // Only the first matching effect is used; later effects of the same type are
                // ignored.
                var effect = effects.FirstOrDefault();
                if (effect == null)
                    return null;
                // Points starts empty, so an effect without an envelope gives an empty list, not
                // null.
                var automation = new Automation
                {
                    AutomationType = automationType,
                    Points = new List<PointF>()
                };

                var enabled = false;
                // A missing or unparsable "enabled" value leaves Enabled false.
                bool.TryParse(effect.Element("enabled") != null ? effect.Element("enabled").Value : "false", out enabled);
                automation.Enabled = enabled;
                var envelope = effect.Element("envelope");
                if (envelope != null)
                {
                    // A point lacking x or y, or holding a non-numeric value, throws, and the
                    // catch returns null.
                    automation.Points = envelope.Descendants("point").Select(
                        point => new PointF
                        {
                            X = float.Parse(point.Element("x").Value),
                            Y = float.Parse(point.Element("y").Value)
                        }).ToList();
                }
                return automation;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool Enabled { get; set; }
        public string AutomationType { get; set; }

        public IEnumerable<PointF> Points { get; set; }
    }
}
