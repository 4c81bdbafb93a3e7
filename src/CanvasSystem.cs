/*
 * Keeps one scene-wide reference to the main canvas; a second copy destroys itself on Awake,
 * leaving the first as instance.
 */
using UnityEngine;

public class StoryMathHelper
{

}

public class CanvasSystem : MonoBehaviour
{
    public static CanvasSystem instance;

    [SerializeField]
    public GameObject MainCanvas;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            DestroyImmediate(gameObject);
    }

    private void Start()
    {

    }


    private void Update()
    {
    }
}
