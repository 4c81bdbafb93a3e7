/*
 * Declares a MonoBehaviour whose Awake and Start hooks are empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoader : MonoBehaviour
{
    void Awake()
    {
        
    }

    void Start()
    {
        
    }
}
