/*
 * Declares a component whose Awake, Start and Update bodies are all empty.
 */
using UnityEngine;

public class Testing_GameFunctions : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
