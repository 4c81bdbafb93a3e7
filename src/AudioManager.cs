/*
 * Plays named sound clips through one AudioSource on a scene singleton; each key is looked up in
 * an inspector list, and a missing key is logged and ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class AudioClipDefinition
{
    public string Key;
    public AudioClip AudioClip;
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    [SerializeField] private List<AudioClipDefinition> AudioClips;
    private AudioSource audioSource;

    private void Awake()
    {
        if(instance == null)
            instance = this;
        else
            DestroyImmediate(gameObject);
    }
    public void PlayAudio(string Key)
    {
        // The AudioSource is fetched on first use, so it must sit on the same GameObject as this
        // component.
        if(audioSource == null) audioSource = GetComponent<AudioSource>();
        // If several entries share a key, the first one in the list wins.
        var ac = AudioClips.Where(x => x.Key == Key).FirstOrDefault();
        if(ac == null)
        {
            Debug.LogError("Could not find the requested audio clip " + Key);
            return;
        }
        audioSource.clip = ac.AudioClip;
        audioSource.Play();
    }
    public void StopAudio()
    {
        if(audioSource == null) audioSource = GetComponent<AudioSource>();
        audioSource.Stop();
    }
    private void Start()
    {

    }

    private void Update()
    {

    }
}
