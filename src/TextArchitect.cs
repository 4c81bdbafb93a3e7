/*
 * Types text into a TextMeshPro field a few characters a frame. Build replaces what is shown,
 * Append types after it; hurryUp makes it type much faster and ForceComplete shows it all at once.
 * It is no MonoBehaviour, so its coroutine runs on DialogueSystem.instance.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TextArchitect
{
    public enum BuildMethod { instant, typewriter }

    public BuildMethod buildMethod = BuildMethod.typewriter;
    public int charactersPerFrame = 2;
    public bool hurryUp = false;
    public bool isBuilding => building;

    private readonly TextMeshProUGUI tmpro;
    private Coroutine buildProcess;
    private bool building = false;
    private string preText = "";
    private string targetText = "";

    public TextArchitect(TextMeshProUGUI tmpro)
    {
        this.tmpro = tmpro;
    }

    public void Build(string text)
    {
        preText = "";
        targetText = text;
        StartBuilding();
    }

    public void Append(string text)
    {
        preText = tmpro.text;
        targetText = text;
        StartBuilding();
    }

    public void ForceComplete()
    {
        if (buildProcess != null)
            DialogueSystem.instance.StopCoroutine(buildProcess);
        tmpro.text = preText + targetText;
        building = false;
    }

    private void StartBuilding()
    {
        if (buildProcess != null)
            DialogueSystem.instance.StopCoroutine(buildProcess);
        hurryUp = false;
        building = true;
        buildProcess = DialogueSystem.instance.StartCoroutine(Building());
    }

    private IEnumerator Building()
    {
        int shown = buildMethod == BuildMethod.typewriter ? 0 : targetText.Length;
        tmpro.text = preText + targetText.Substring(0, shown);
        while (shown < targetText.Length)
        {
            yield return null;
            shown = Math.Min(targetText.Length, shown + charactersPerFrame * (hurryUp ? 5 : 1));
            tmpro.text = preText + targetText.Substring(0, shown);
        }
        building = false;
    }
}
