/*
 * Builds file paths under Unity's persistent data folder: a Saves folder with one entry per save
 * identifier, and a single settings file.
 */
using System.IO;
using UnityEngine;

public class FilePaths
{
    /// <summary>
    /// Because of the trailing slash, Path.Join below adds no second separator.
    /// </summary>
    public static readonly string PersistantDataPath = Application.persistentDataPath + "/";
    public static readonly string StreamingAssetsPath = Application.streamingAssetsPath + "/";

    public static string GetSaveRootPath()
    {
        return Path.Join(PersistantDataPath, "Saves");
    }

    public static string GetSavePath(string SaveGUID)
    {
        return Path.Join(GetSaveRootPath(), SaveGUID);
    }
    
    public static string GetSettingsPath()
    {
        return Path.Join(PersistantDataPath, "BrokenReality.dat");
    }
}
