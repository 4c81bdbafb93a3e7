/*
 * Keeps the game's state and settings across scenes. LoadGameDataAsync reads the MessagePack save
 * at GameState.DefaultSavePath (a new state when there is none yet); SaveGameDataAsync writes it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MessagePack;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameState State = new GameState();
    public GameSettings Settings = new GameSettings();
    public bool isLoaded = false;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Returns false when the save exists but can't be read.
    /// </summary>
    public async Task<bool> LoadGameDataAsync()
    {
        try
        {
            string path = GameState.DefaultSavePath;
            State = File.Exists(path)
                ? MessagePackSerializer.Deserialize<GameState>(await File.ReadAllBytesAsync(path))
                : new GameState();
            isLoaded = true;
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("Could not read the save: " + ex.Message);
            return false;
        }
    }

    public async Task SaveGameDataAsync(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        await File.WriteAllBytesAsync(path, MessagePackSerializer.Serialize(State));
    }
}
