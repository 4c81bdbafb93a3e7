/*
 * Serializable pairing of a phone app's icon sprite and name.
 */
using UnityEngine;

[System.Serializable]
public class InGameCellphoneAppIconObj
{
    public Sprite Icon;
    public string AppName;
}
