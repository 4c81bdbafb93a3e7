/*
 * Scene singleton that gives other code one entry point to the overlays. It forwards
 * loading-screen and dialogue-history calls to the managers set in the inspector, and it spawns
 * popup alerts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OverlaySystem : MonoBehaviour
{
    public static OverlaySystem instance;
    [SerializeField] private GameObject OverlayRoot;
    [SerializeField] private GameObject PopupAlertPrefab;
    [SerializeField] private LoadingOverlayManager loadingOverlayManager;
    [SerializeField] private DialogueHistoryManager dhman;

    private void Awake()
    {
        // A duplicate destroys itself immediately, so instance stays the first one.
        if(instance == null)
            instance = this;
        else
            DestroyImmediate(gameObject);
    }
    public void DialogueHistoryFadeIn()
    {
        dhman.FadeIn();
    }
    public void DialogueHistoryFadeOut()
    {
        dhman.FadeOut();
    }
    public void SetDialogueHistoryText(string text)
    {
        dhman.SetText(text);
    }
    public void UpdateLoadingInfo(LoadingOverlay_Info info) => loadingOverlayManager.UpdateLoadingInfo(info);
    public void ShowLoadingOverlay()
    {
        loadingOverlayManager.ShowLoadingScreen();
    }
    public void HideLoadingOverlay()
    {
        loadingOverlayManager.HideLoadingScreen();
    }
    public void DisplayAlert(string text, float timeout)
    {
        // Each call creates a new alert under OverlayRoot, so several alerts can be on screen at
        // once; the text and timeout are handed to that alert's PopupAlertManager.
        var newAlert = Instantiate(PopupAlertPrefab, OverlayRoot.transform);
        var pam = newAlert.GetComponent<PopupAlertManager>();
        pam.DisplayAlert(text, timeout);
    }
    private void Start()
    {

    }

    private void Update()
    {

    }
}
