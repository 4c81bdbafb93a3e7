/*
 * Builds and shows a choice menu from ChoiceData and jumps the story when a choice is clicked.
 * ShowChoiceMenu creates one transparent button per item, blocks the InputManager's advance and
 * fades the buttons in one after another. A click destroys all buttons, lifts the block, hides the
 * menu and jumps to that item's destination.
 */
using System.Collections;
using System.Collections.Generic;
using MessagePack.Formatters;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ChoiceArchitect
{
    ChoiceMenuContainer cmContainer;

    List<GameObject> ChoiceItems = new List<GameObject>();
    // Constructor
    public ChoiceArchitect(ChoiceMenuContainer uiElements)
    {
        cmContainer = uiElements;
    }

    public void HideChoiceMenu()
    {
        InputManager.instance.BlockNext = false;
        cmContainer.root.SetActive(false);
    }

    public void ShowChoiceMenu(ChoiceData data)
    {
        for (int i = 0; i < data.choiceItems.Count; i++)
        {
            GameObject temp;
            if (i == 0)
            {
                temp = GameObject.Instantiate(cmContainer.choiceItemPrefab_Arrow, cmContainer.choiceList.transform);
            }
            else
            {
                temp = GameObject.Instantiate(cmContainer.choiceItemPrefab_Normal, cmContainer.choiceList.transform);
            }

            TextMeshProUGUI tempText = temp.GetComponentInChildren<TextMeshProUGUI>();
            tempText.text = data.choiceItems[i].choiceText;

            Button localButton = temp.GetComponentInChildren<Button>();
            // The destination is copied per iteration because the loop variable i is shared by all
            // closures; reading data.choiceItems[i] inside the listener would use its final value.
            string localDestination = data.choiceItems[i].destination;

            localButton.onClick.AddListener(delegate
            {
                foreach (GameObject item in ChoiceItems)
                {
                    GameObject.Destroy(item);
                }
                ChoiceItems.Clear();

                HideChoiceMenu();

                // call for story to jump to the destination
                InputManager.instance.JumpStoryTo(localDestination);
            });

            CanvasGroup canvGr = temp.GetComponent<CanvasGroup>();
            canvGr.alpha = 0;

            ChoiceItems.Add(temp);

        }
        InputManager.instance.BlockNext = true;
        cmContainer.root.SetActive(true);
        // This class is not a MonoBehaviour, so the InputManager runs the coroutine.
        InputManager.instance.StartCoroutine(FadeInCoroutine());
    }

    IEnumerator FadeInCoroutine()
    {
        // By index: a click clears the list, which ends the loop.
        for (int i = 0; i < ChoiceItems.Count; i++)
        {
            GameObject item = ChoiceItems[i];
            CanvasGroup canvGr = item.GetComponent<CanvasGroup>();
            canvGr.DOFade(1, 0.5f);
            yield return null;
            // Each button waits one frame plus 0.05 s after the previous one, so the third starts
            // about 0.1 s and two frames after the first.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
