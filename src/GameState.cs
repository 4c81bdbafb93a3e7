/*
 * The saved progress of the story: the script and line, its labels, the last background and the
 * choices that the script built.
 */
using System.Collections.Generic;
using MessagePack;

[MessagePackObject]
public class GameState
{
    public static string DefaultSavePath => FilePaths.GetSavePath("autosave");

    [Key(0)] public string CurrentScript;
    [Key(1)] public int CurrentLine;
    [Key(2)] public Dictionary<string, int> Labels = new Dictionary<string, int>();
    [Key(3)] public (string, string) LastBackground;
    [Key(4)] public Dictionary<string, ChoiceData> ChoiceDataDict = new Dictionary<string, ChoiceData>();
}
