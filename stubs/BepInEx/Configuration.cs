// Stand-in for BepInEx's config system (BepInEx.Configuration): a settings file of sections and
// "key = value" lines, read at bind and on reload, written with every bound entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string Section, string Key), string> _fileValues = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            _path = configPath;
            ReadFile();
        }

        /// <summary>Raised by Reload, once the values were read again from disk.</summary>
        public event EventHandler ConfigReloaded;

        /// <summary>The value comes from the file where the file has it; the same section and key give the same entry.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = _entries.OfType<ConfigEntry<T>>().FirstOrDefault(e => e.Section == section && e.Key == key);
            if (entry != null) return entry;
            entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            if (_fileValues.TryGetValue((section, key), out var text)) entry.SetFromText(text);
            _entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>Reads the file again into the bound entries, without raising their SettingChanged.</summary>
        public void Reload()
        {
            ReadFile();
            foreach (var entry in _entries)
            {
                if (_fileValues.TryGetValue((entry.Section, entry.Key), out var text)) entry.SetFromText(text);
            }
            ConfigReloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Sections and keys are written in name order, so the order of Bind calls does not matter.</summary>
        public void Save()
        {
            var text = new StringBuilder();
            foreach (var section in _entries.GroupBy(e => e.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (var entry in section.OrderBy(e => e.Key, StringComparer.Ordinal))
                {
                    text.AppendLine($"## {entry.Description}")
                        .AppendLine($"# Default value: {entry.DefaultText}")
                        .AppendLine($"{entry.Key} = {entry.ValueText}")
                        .AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, text.ToString());
        }

        private void ReadFile()
        {
            _fileValues.Clear();
            if (!File.Exists(_path)) return;
            var section = "";
            foreach (var raw in File.ReadAllLines(_path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && line.Contains('='))
                    _fileValues[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, string description)
        {
            Section = section;
            Key = key;
            Description = description;
        }

        internal string Section { get; }
        internal string Key { get; }
        internal string Description { get; }
        internal abstract string DefaultText { get; }
        internal abstract string ValueText { get; }
        internal abstract void SetFromText(string text);

        /// <summary>Booleans in lower case, numbers in the invariant culture, enums by name.</summary>
        protected static string ToText(object value) => value switch
        {
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? ""
        };
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile _file;
        private readonly T _defaultValue;
        private T _value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
            : base(section, key, description)
        {
            _file = file;
            _defaultValue = _value = defaultValue;
        }

        /// <summary>Raised when a new value is set; the file is saved first.</summary>
        public event EventHandler SettingChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                _file.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override string DefaultText => ToText(_defaultValue);
        internal override string ValueText => ToText(_value);

        internal override void SetFromText(string text) =>
            _value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
