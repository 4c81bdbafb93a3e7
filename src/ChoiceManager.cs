/*
 * Drives the choice menu's UI through the ChoiceMenuContainer held by the ChoiceSystem singleton.
 * It hides the menu, clears its items and forwards a selected choice's ID to a callback set by the
 * caller.
 */
using TMPro;
using UnityEngine;

public class ChoiceManager
{
    ChoiceSystem cSystem;

    ChoiceMenuContainer cmContainer { get => cSystem.choiceMenuContainer; }

    public bool isVisible { get => cmContainer.root.activeInHierarchy; }
    public System.Action<int> ChoiceCallback { get; set; } = null;

    public bool AutoReset { get; set; } = true;

    /// <summary>
    /// The singleton is read once here, so ChoiceSystem's Awake must have run before construction.
    /// </summary>
    public ChoiceManager()
    {
        cSystem = ChoiceSystem.instance;
    }


    public void SetChoiceMenuContent(string Title, bool TitleVisible, string Prompt)
    {

    }

    public void ResetChoiceBox()
    {

        HideChoiceBox();

        ClearChoiceList();

    }

    public void HideChoiceBox()
    {
        cmContainer.root.SetActive(false);
    }

    public void ClearChoiceList()
    {
        foreach (Transform child in cmContainer.choiceList.transform)
        {
            // Destroy is deferred to the end of the frame, so the children can be destroyed while
            // they are being iterated.
            GameObject.Destroy(child.gameObject);
        }
    }

    public void ResetMenuContent()
    {

    }



    private void OnChoiceSelected(string choiceText, int ID)
    {
        if (AutoReset) ResetChoiceBox();
        Debug.Log("Choice selected: " + choiceText + " ID: " + ID);
        ChoiceCallback.Invoke(ID);
    }
}
