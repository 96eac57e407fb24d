// Stand-in for the BepInEx plug-in loader's API (BepInEx, BepInEx.Configuration, BepInEx.Logging):
// a small working replacement with the members the plug-in calls. The config file lands at
// BepInEx/config/<GUID>.cfg under the working directory; what a user writes there is read back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"), info);
            Logger = new ManualLogSource(info.Name);
        }

        protected ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string _path;
        private readonly string _header;
        private readonly Dictionary<string, string> _written = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        /// <summary>
        /// Reads the values already in the file at path, keyed by section and key.
        /// </summary>
        public ConfigFile(string path, BepInPlugin owner)
        {
            _path = path;
            _header = "## Settings of " + owner.Name + " " + owner.Version + " (" + owner.GUID + ")";
            if (!File.Exists(path)) return;

            string section = "";
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && eq > 0) _written[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// The entry takes the value the file holds, kept inside its acceptable range; a value that
        /// can't be read leaves the default. The file is then written with every bound entry.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(section, key, defaultValue, configDescription);
            if (_written.TryGetValue(section + "\n" + key, out string raw))
            {
                try
                {
                    entry.Value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), raw, true) : (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
                {
                }
            }
            // Binding the same section and key twice adds a second entry here, and the file then
            // lists it twice; BepInEx instead hands back the entry already bound for that section
            // and key.
            _entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            var text = new StringBuilder(_header).AppendLine();
            foreach (var group in _entries.GroupBy(e => e.Section))
            {
                text.AppendLine().AppendLine("[" + group.Key + "]");
                foreach (ConfigEntryBase entry in group)
                {
                    text.AppendLine().AppendLine("## " + entry.Description.Description);
                    text.AppendLine("# Default value: " + ToText(entry.DefaultValue));
                    if (entry.Description.AcceptableValues != null) text.AppendLine("# " + entry.Description.AcceptableValues.ToDescriptionString());
                    text.AppendLine(entry.Key + " = " + ToText(entry.BoxedValue));
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, text.ToString());
        }

        private static string ToText(object value)
        {
            return value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);

        public abstract string ToDescriptionString();
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Neither end is checked here, so a minimum at or above the maximum is accepted; BepInEx
        /// throws an ArgumentException for that, and an ArgumentNullException for a null end.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string ToDescriptionString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Acceptable value range: From {0} to {1}", MinValue, MaxValue);
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, object defaultValue, ConfigDescription description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        public string Section { get; }

        public string Key { get; }

        public object DefaultValue { get; }

        public ConfigDescription Description { get; }

        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, defaultValue, description)
        {
            Value = defaultValue;
        }

        /// <summary>
        /// A value outside the acceptable range is set to the nearest end of it.
        /// </summary>
        public T Value
        {
            get { return _value; }
            // Setting a value here only stores it, clamped: no change event is raised and the file
            // is not written again. In BepInEx a set raises SettingChanged and, by default, saves
            // the config file.
            set { _value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value); }
        }

        public override object BoxedValue
        {
            get { return _value; }
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName)
        {
            _sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Console.WriteLine("[Info   :" + _sourceName + "] " + data);
        }

        public void LogWarning(object data)
        {
            Console.WriteLine("[Warning:" + _sourceName + "] " + data);
        }
    }
}
