using System.Collections;
using UnityEngine;

public class PAnimationManager : MonoBehaviour
{

    [SerializeField]
    private Animator PhoneAnimator;

    [SerializeField]
    private CanvasGroup PhoneUnderlayCanvasGroup;

    bool isPhoneOpen = false;
    bool isAnimating = false;

    public bool IsPhoneOpen => isPhoneOpen;
    public bool IsAnimating => isAnimating;


    // Called when the script instance is being loaded
    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    private IEnumerator FadeUnderlayOut()
    {
        float duration = 0.5f;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Lerp from 1 to 0 over the duration
            PhoneUnderlayCanvasGroup.alpha = 1f - Mathf.Clamp01(elapsedTime / duration);

            yield return null; // Wait for next frame
        }


        // Ensure the alpha is fully set to 0 at the end
        PhoneUnderlayCanvasGroup.gameObject.SetActive(false);
        PhoneUnderlayCanvasGroup.alpha = 0f;
    }

    private IEnumerator FadeUnderlayIn()
    {
        PhoneUnderlayCanvasGroup.gameObject.SetActive(true);
        float duration = 0.5f;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Lerp from 0 to 1 over the duration
            PhoneUnderlayCanvasGroup.alpha = Mathf.Clamp01(elapsedTime / duration);

            yield return null; // Wait for next frame
        }

        // Ensure the alpha is fully set to 1 at the end
        PhoneUnderlayCanvasGroup.alpha = 1f;
    }


    private IEnumerator OpenPhoneCoroutine()
    {
        isAnimating = true;
        PhoneAnimator.CrossFade("OpenAnimation", 0, 0, 0);

        _ = StartCoroutine(FadeUnderlayIn());

        yield return null; // The crossfade takes effect on the animator's next update
        yield return new WaitForSeconds(PhoneAnimator.GetCurrentAnimatorStateInfo(0).length);

        isAnimating = false;
        isPhoneOpen = true;
    }

    private IEnumerator ClosePhoneCoroutine()
    {
        isAnimating = true;
        PhoneAnimator.CrossFade("CloseAnimation", 0, 0, 0);
        _ = StartCoroutine(FadeUnderlayOut());

        yield return null; // The crossfade takes effect on the animator's next update
        yield return new WaitForSeconds(PhoneAnimator.GetCurrentAnimatorStateInfo(0).length);

        isAnimating = false;
        isPhoneOpen = false;
    }


    public void ClosePhone()
    {
        StopCoroutine(OpenPhoneCoroutine());
        StopCoroutine(ClosePhoneCoroutine());

        if (isPhoneOpen && !isAnimating)
            _ = StartCoroutine(ClosePhoneCoroutine());

    }

    public void OpenPhone()
    {
        StopCoroutine(OpenPhoneCoroutine());
        StopCoroutine(ClosePhoneCoroutine());

        if (!isPhoneOpen && !isAnimating)
            _ = StartCoroutine(OpenPhoneCoroutine());
    }
}
