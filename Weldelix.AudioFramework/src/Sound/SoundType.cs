/*
 * Describes a named sound category with its own mute flag, a volume that starts at 1.0, and a
 * system flag. Create builds a type name by filling the resource format with this assembly's name
 * and the given name, and instantiates that type through its parameterless constructor. If no such
 * type is found, it returns a Custom carrying the name instead.
 */
using System;
using System.Reflection;
using Weldelix.AudioFramework.Properties;

namespace Weldelix.AudioFramework.Sound
{
    internal abstract class SoundType
    {
        internal SoundType(string name, bool isSystemType = false)
        {
            Name = name;
            Mute = false;
            Volume = 1.0d;
            IsSystemType = isSystemType;
        }

        internal bool IsSystemType { get; private set; }

        internal bool Mute { get; set; }

        internal double Volume { get; set; }

        internal string Name { get; private set; }

        internal static SoundType Create(string name)
        {
            var typeName = string.Format(Resources.SoundTypeFormat, Assembly.GetExecutingAssembly().GetName().Name, name);
            var type = Type.GetType(typeName);
            return type != null ? (SoundType)Activator.CreateInstance(type) : new Custom(name);
        }
    }
}
