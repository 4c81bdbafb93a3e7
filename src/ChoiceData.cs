/*
 * MessagePack-serializable choice menu: a key plus items that pair shown text with a story
 * destination; integer keys fix each field's slot in the binary form.
 */
using System.Collections.Generic;
using MessagePack;

[System.Serializable]
[MessagePackObject]
public class ChoiceItem
{
    [Key(0)] public string choiceItemKey;
    [Key(1)] public string choiceText;
    [Key(2)] public string destination;
}

[System.Serializable]
[MessagePackObject]
public class ChoiceData
{
    [Key(0)] public string Key;
    [Key(1)] public List<ChoiceItem> choiceItems = new List<ChoiceItem>();
}
