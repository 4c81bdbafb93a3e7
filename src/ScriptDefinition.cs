/*
 * Serializable pairing of a script name with its text asset.
 */
using UnityEngine;

[System.Serializable]
public class ScriptDefinition
{
    public string name;
    public TextAsset scriptAsset;
}
