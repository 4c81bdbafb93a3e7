/*
 * Enables the Volume on this GameObject and sets its profile's chromatic aberration to full
 * strength once the scene starts.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PostProcessingManager : MonoBehaviour
{
    private Volume postProcessingVolume;
    void Awake()
    {
        // Awake runs before Start, so the Volume is cached before Start reads its profile.
        postProcessingVolume = GetComponent<Volume>();
        postProcessingVolume.enabled = true;
    }
    void Start()
    {
        ChromaticAberration chromaticAberration;
        postProcessingVolume.profile.TryGet<ChromaticAberration>(out chromaticAberration);

        chromaticAberration.active = true;
        // One is the top of this setting's range.
        chromaticAberration.intensity.value = 1f;
    }
    void Update()
    {
    }
}
