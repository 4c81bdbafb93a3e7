/*
 * Drives the loading screen: it fades the root in and out with DOTween, fills in its texts and
 * shows a progress bar. UpdateLoadingInfo copies only the non-null fields, so a caller can change
 * one text and keep the others, and it picks the bar's state from Progress01. Both hide tweens use
 * their canvas group as target, so the matching show can cancel them with DOKill before their
 * completion callbacks run.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering;

public class LoadingOverlay_Info
{
    public string LoadingText;
    public string LoadingDescriptionText;
    public string LoadingDialogueText;
    public string LoadingDialogueName;
    /// <summary>
    /// A value of zero or below hides the progress bar.
    /// </summary>
    public float Progress01 = 0;
}

public class LoadingOverlayManager : MonoBehaviour
{
    [SerializeField] private GameObject LoadingScreenRoot;
    [SerializeField] private CanvasGroup LoadingScreenRootCanvasGroup;
    [SerializeField] private TMP_Text LoadingTextTmpro;
    [SerializeField] private TMP_Text LoadingDescriptionTextTmpro;
    [SerializeField] private TMP_Text LoadingScreenDialogueTmpro;
    [SerializeField] private TMP_Text LoadingScreenDialogueNameTmpro;
    [SerializeField] private Slider LoadingProgressSlider;
    [SerializeField] private CanvasGroup LoadingProgressbarCanvasGroup;

    public void UpdateLoadingInfo(LoadingOverlay_Info LI)
    {
        if(LI.LoadingText != null) LoadingTextTmpro.text = LI.LoadingText;
        if(LI.LoadingDescriptionText != null) LoadingDescriptionTextTmpro.text = LI.LoadingDescriptionText;
        if(LI.LoadingDialogueText != null) LoadingScreenDialogueTmpro.text  = LI.LoadingDialogueText;
        if(LI.LoadingDialogueName != null) LoadingScreenDialogueNameTmpro.text  = LI.LoadingDialogueName;
        // Example: 0.4 fades the bar to full alpha and sets the slider to 0.4; a later 0 fades the
        // bar out and resets the slider once that fade ends.
        if(LI.Progress01 > 0)
        {
            ShowLoadingProgressbar();
            LoadingProgressSlider.value = LI.Progress01;
        }
        else
        {
            HideLoadingProgressbar();
        }
    }
    private void HideLoadingProgressbar()
    {
        // Fades to zero over 0.3 seconds; the slider keeps its value until the fade completes.
        DOTween.To(
            () => LoadingProgressbarCanvasGroup.alpha,
            x => LoadingProgressbarCanvasGroup.alpha = x,
            0f,
            0.3f
        ).SetTarget(LoadingProgressbarCanvasGroup).onComplete += () =>
        {
            LoadingProgressSlider.value = 0; //Reset the progress for next loading
        };
    }
    private void ShowLoadingProgressbar()
    {
        LoadingProgressbarCanvasGroup.DOKill(); // a running hide must not reset the new progress
        DOTween.To(
            () => LoadingProgressbarCanvasGroup.alpha,
            x => LoadingProgressbarCanvasGroup.alpha = x,
            1f,
            0.3f
        );
    }
    public void ShowLoadingScreen()
    {
        LoadingScreenRootCanvasGroup.DOKill(); // a running hide must not deactivate the root
        LoadingScreenRoot.SetActive(true);
        LoadingScreenRootCanvasGroup.DOFade(1, 0.5f);
    }
    public void HideLoadingScreen()
    {
        DOTween.To(
            () => LoadingScreenRootCanvasGroup.alpha,
            x => LoadingScreenRootCanvasGroup.alpha = x,
            0f,
            0.5f
        ).SetTarget(LoadingScreenRootCanvasGroup).onComplete += () =>
        {
            // The root is deactivated only after the 0.5 second fade finishes, so the fade stays
            // visible.
            LoadingScreenRoot.SetActive(false);
        };
    }
    private void Awake()
    {
        // Starts inactive and fully transparent with default texts, so the first ShowLoadingScreen
        // fades in from zero.
        LoadingScreenRoot.SetActive(false);
        LoadingScreenRootCanvasGroup.alpha = 0;
        LoadingTextTmpro.text = "Loading...";
        LoadingDescriptionTextTmpro.text = "";
        LoadingScreenDialogueTmpro.text = "";
        LoadingScreenDialogueNameTmpro.text = "";
        LoadingProgressSlider.value = 0;
        LoadingProgressbarCanvasGroup.alpha = 0;
    }
    private void Start()
    {

    }

    private void Update()
    {

    }
}
