// Stand-in for BepInEx's settings file: a small working replacement. Entries are bound to keys in a plain
// text file (`[Section]`, a `## description` line, `Key = Value`), read at bind, written after every change
// and read again by Reload.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration;

public class ConfigFile
{
    private readonly string _path;
    private readonly List<ConfigEntryBase> _entries = new();
    /// <summary>The file's values that no entry is bound to; they are written back as they were read.</summary>
    private Dictionary<(string Section, string Key), string> _orphans;

    public ConfigFile(string path)
    {
        _path = path;
        _orphans = Read();
    }

    /// <summary>The file's value for the key when it has one, else the default; the file is written after.</summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
    {
        var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
        TakeFromFile(entry);

        _entries.Add(entry);
        Save();
        return entry;
    }

    /// <summary>Reads the file again into every bound entry, then raises SettingChanged on each that changed.</summary>
    public void Reload()
    {
        _orphans = Read();
        var changed = _entries.Where(TakeFromFile).ToList();
        foreach (var entry in changed) entry.RaiseChanged();
    }

    internal void Save()
    {
        var bound = _entries.Select(entry => (entry.Section, Lines: new[] { "", "## " + entry.Description.Description, $"{entry.Key} = {entry.Text}" }));
        var orphans = _orphans.Select(orphan => (orphan.Key.Section, Lines: new[] { "", $"{orphan.Key.Key} = {orphan.Value}" }));

        var lines = new List<string>();
        foreach (var section in bound.Concat(orphans).GroupBy(item => item.Section))
        {
            lines.Add($"[{section.Key}]");
            lines.AddRange(section.SelectMany(item => item.Lines));
            lines.Add("");
        }

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
        File.WriteAllLines(_path, lines);
    }

    /// <summary>True when the file has a value for the entry and the entry took it as a change.</summary>
    private bool TakeFromFile(ConfigEntryBase entry)
    {
        if (!_orphans.TryGetValue((entry.Section, entry.Key), out var text)) return false;

        _orphans.Remove((entry.Section, entry.Key));
        return entry.Take(text);
    }

    private Dictionary<(string Section, string Key), string> Read()
    {
        var values = new Dictionary<(string, string), string>();
        if (!File.Exists(_path)) return values;

        var section = "";
        foreach (var line in File.ReadAllLines(_path).Select(line => line.Trim()))
        {
            var equals = line.IndexOf('=');
            if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
            else if (!line.StartsWith("#") && equals > 0) values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
        }

        return values;
    }
}

public class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues)
    {
        Description = description;
        AcceptableValues = acceptableValues;
    }

    public string Description { get; }

    public AcceptableValueBase AcceptableValues { get; }
}

public abstract class ConfigEntryBase
{
    protected ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
    {
        File = file;
        Section = section;
        Key = key;
        Description = description;
    }

    internal ConfigFile File { get; }
    internal string Section { get; }
    internal string Key { get; }
    internal ConfigDescription Description { get; }

    internal abstract string Text { get; }

    /// <summary>Takes a value written in the file, without saving or raising SettingChanged; true when it changed.</summary>
    internal abstract bool Take(string text);

    internal abstract void RaiseChanged();
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T _value;

    internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
        : base(file, section, key, description)
    {
        _value = defaultValue;
    }

    public event EventHandler SettingChanged;

    /// <summary>Passes through the acceptable values; a changed value saves the file and raises SettingChanged.</summary>
    public T Value
    {
        get => _value;
        set
        {
            if (!Take(value)) return;
            File.Save();
            RaiseChanged();
        }
    }

    internal override string Text => Convert.ToString(_value, CultureInfo.InvariantCulture);

    internal override bool Take(string text)
    {
        try
        {
            return Take((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
        }
        catch (Exception ex) when (ex is FormatException or OverflowException)
        {
            return false;
        }
    }

    internal override void RaiseChanged() => SettingChanged?.Invoke(this, EventArgs.Empty);

    private bool Take(T value)
    {
        object accepted = value;
        if (Description.AcceptableValues?.Accept(ref accepted) == false || Equals(accepted, _value)) return false;

        _value = (T)accepted;
        return true;
    }
}

public abstract class AcceptableValueBase
{
    /// <summary>False when the value is refused; a value that is let in may be changed on the way.</summary>
    internal abstract bool Accept(ref object value);
}

/// <summary>Pins a value to its bounds.</summary>
public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    private readonly T _min;
    private readonly T _max;

    public AcceptableValueRange(T minValue, T maxValue)
    {
        _min = minValue;
        _max = maxValue;
    }

    internal override bool Accept(ref object value)
    {
        if (_min.CompareTo(value) > 0) value = _min;
        else if (_max.CompareTo(value) < 0) value = _max;
        return true;
    }
}

/// <summary>Refuses a value outside the list.</summary>
public class AcceptableValueList<T> : AcceptableValueBase
{
    private readonly T[] _values;

    public AcceptableValueList(params T[] acceptableValues)
    {
        _values = acceptableValues;
    }

    internal override bool Accept(ref object value) => _values.Contains((T)value);
}
