/*
 * Turns XML text into a Settings object with XmlSerializer. The text comes either from the
 * DefaultSettings resource string or from a string the caller supplies, and any failure is wrapped
 * in AudioFrameworkException.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Weldelix.AudioFramework.Properties;

namespace Weldelix.AudioFramework.Configuration
{
    internal class SettingsReader
    {
        public static Settings ReadSettings()
        {
            try
            {
                using (StringReader reader = new StringReader(Resources.DefaultSettings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    return (Settings)serializer.Deserialize(reader);
                }
            }
            catch(Exception e)
            {
                // Every failure, from resource lookup to malformed XML, surfaces as
                // AudioFrameworkException built from the caught exception.
                throw new AudioFrameworkException(e);
            }
        }

        public static Settings ReadSettings(string settings)
        {
            try
            {
                // A null string makes StringReader throw inside the try, so that case is wrapped
                // as well.
                using (StringReader reader = new StringReader(settings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    return (Settings)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                throw new AudioFrameworkException(e);
            }
        }
    }
}
