/*
 * References set in the Inspector for the dialogue box: panel, name area, name text and line text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DialogueContainer
{
    public GameObject root;
    public GameObject nameRoot;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI dialogueText;
}
