/*
 * Reads the game's text files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FileManager
{
    /// <summary>
    /// StringReader splits on \n, \r or \r\n and drops the endings; empty text gives an empty list.
    /// </summary>
    public static List<string> ReadTextAsset(TextAsset asset)
    {
        var lines = new List<string>();
        using var reader = new StringReader(asset.text);
        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            lines.Add(line);
        return lines;
    }
}
