/*
 * Scene singleton holding the choice menu's UI references, which ChoiceManager reads through
 * instance; any second copy destroys itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class ChoiceSystem : MonoBehaviour
{
    public static ChoiceSystem instance;

    public ChoiceMenuContainer choiceMenuContainer = new ChoiceMenuContainer();

    public void Awake()
    {
        if (instance == null) instance = this;
        else DestroyImmediate(gameObject);
    }

    void Update()
    {
    }
}
