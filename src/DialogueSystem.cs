/*
 * Keeps one static instance that owns a DialogueContainer.
 */
using UnityEngine;

public class DialogueSystem : MonoBehaviour
{
    public static DialogueSystem instance;

    public DialogueContainer dialogueContainer = new DialogueContainer();

    public void Awake()
    {
        // The first instance to wake wins; any later copy removes its whole GameObject at once.
        if (instance == null)
            instance = this;
        else
            GameObject.DestroyImmediate(gameObject);

    }

    void Start()
    {
        
    }

   
    void Update()
    {
        
    }
}
