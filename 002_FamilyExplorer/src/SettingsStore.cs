/*
 * Reads and writes appSettings entries in a config file under the user's Documents folder, named
 * after the calling assembly. Two of those entries are cached in static fields the first time they
 * are read. LoadLines separately reads a text file line by line and returns null when the file is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Reflection;

sealed class SettingsStore
{
    static string primarySetting = null;
    static string secondarySetting = null;
    public static string[] LoadLines()
    {
        // The path is relative to the process working directory, so which file is found depends on
        // where the host was started.
        var path = @"..\..\userinfo.txt";
        string[] allLines;

        if (File.Exists(path))
        {
            IEnumerable<string> linesOftext = File.ReadLines(path);
            allLines = linesOftext.ToArray();
        }
        else
        {
            allLines = null;
        }

        return allLines;
    }
    public static string ReadSetting(string key)
    {
        Assembly assmeb = null;
        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
        assmeb = System.Reflection.Assembly.GetCallingAssembly();
        // For example, an assembly named Explorer maps to Explorer.dll.config in that Addins
        // folder.
        map.ExeConfigFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            @"Autodesk\Revit\Addins\2018\" + assmeb.GetName().Name + ".dll.config");
        // When the key is missing from appSettings, the indexer yields null and reading Value
        // throws.
        string value = ConfigurationManager.OpenMappedExeConfiguration
             (map, ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
        return value;
    }
    public static void WriteSetting(string key, string val)
    {
        Assembly assmeb = null;
        assmeb = System.Reflection.Assembly.GetCallingAssembly();
        ExeConfigurationFileMap _map = new ExeConfigurationFileMap();
        _map.ExeConfigFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            @"Autodesk\Revit\Addins\2018\" + assmeb.GetName().Name + ".dll.config");
        System.Configuration.Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(_map, ConfigurationUserLevel.None);

        // Adds the key when it is absent and otherwise overwrites it, so repeated writes keep a
        // single entry.
        if (cfg.AppSettings.Settings[key] == null)
            cfg.AppSettings.Settings.Add(key, val);
        else
            cfg.AppSettings.Settings[key].Value = val;
        cfg.Save(ConfigurationSaveMode.Modified);
        // The static caches are not cleared here, so GetPrimarySetting and GetSecondarySetting
        // keep returning a value they already read.
        ConfigurationManager.RefreshSection("appSettings");
    }
    public static string GetPrimarySetting()
    {
        // A null or empty cache triggers a fresh read, so an empty stored value is read again on
        // every call.
        if (!(string.IsNullOrEmpty(primarySetting)))
            return primarySetting;
        primarySetting = ReadSetting("Setup path");
        return primarySetting;
    }
    public static string GetSecondarySetting()
    {
        if (!(string.IsNullOrEmpty(secondarySetting)))
            return secondarySetting;
        secondarySetting = ReadSetting("ServerBaseUrl");
        return secondarySetting;
    }
}
