// Stand-in for the BepInEx mod loader's plug-in API: the plug-in attribute, the base class that gives a
// plug-in its settings file and log, and where the settings files live.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
        this.Name = Name;
    }

    public string GUID { get; }
    public string Name { get; }
}

public static class Paths
{
    /// <summary>The settings files' folder: BepInEx/config under the game's folder, unless the host points it elsewhere.</summary>
    public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin()
    {
        var info = GetType().GetCustomAttribute<BepInPlugin>();
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        Logger = new ManualLogSource(info.Name);
    }

    public ConfigFile Config { get; }

    protected ManualLogSource Logger { get; }
}
