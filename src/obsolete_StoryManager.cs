/*
 * Declares an empty component whose NextAction takes an increment flag and does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class obsolete_StoryManager : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void NextAction(bool increment = true)
    {

    }
}
