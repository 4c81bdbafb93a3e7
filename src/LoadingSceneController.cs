/*
 * Drives the loading screen. On Start it clears the cache for the essentials label, initializes
 * Addressables, applies any catalog updates, and downloads the label's dependencies while
 * reporting bytes. It then asks GameManager to load saved data and, if that succeeds, loads the
 * next scene. All progress lives in CurrentProgress: each step edits it and raises OnProgress,
 * whose handler from Awake stores it and calls UpdateStatus to refresh the UI. Any exception along
 * the way is caught and logged in Start.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using TMPro;
using System.Collections.Generic;
public class LoadingSceneController : MonoBehaviour
{
    [SerializeField]
    private AssetLabelReference EssentialsLabelReference;
    
    [SerializeField]
    private Slider LoadingSlider;
    [SerializeField]
    private GameObject SliderRootGameObject;
    [SerializeField] 
    private GameObject DetailedInfoRootGameObject;
    [SerializeField]
    CanvasGroup CanvasGroupToFade;
    [SerializeField]
    int DetailsTextMaxLines = 6;
    [SerializeField]
    AssetReference SceneToLoadAfterDone;
    public TMP_Text PhaseTmpro;
    public TMP_Text DetailsTmpro;
    public TMP_Text BytesTextTmpro;
    public TMP_Text Percent0100Tmpro;
    public TMP_Text LargeTitleTmpro;
    private Progress CurrentProgress;
    public MessageBox messageBox;
    /// <summary>
    /// Skips the assignment when the text is unchanged, because this runs on every progress tick.
    /// </summary>
    protected void UpdateIfChanged(TMP_Text field, string value)
    {
        if (field.text != value) field.text = value;
    }
    private void UpdateStatus()
    {

       
        // slider
        if (CurrentProgress.Percent01 > 0f)
        {
            SliderRootGameObject.SetActive(true);
            DetailedInfoRootGameObject.SetActive(true);
            LoadingSlider.value = CurrentProgress.Percent01;
        }
        else
        {
            SliderRootGameObject.SetActive(false);
            DetailedInfoRootGameObject.SetActive(false);
        }
        UpdateIfChanged(PhaseTmpro, CurrentProgress.Phase);
        UpdateIfChanged(LargeTitleTmpro, CurrentProgress.LargeTitleText);

        // truncate details
        var lines = CurrentProgress.Details.Split('\n');
        if (lines.Length > DetailsTextMaxLines)
            CurrentProgress.Details = string.Join("\n",
                lines, lines.Length - DetailsTextMaxLines, DetailsTextMaxLines);

        UpdateIfChanged(DetailsTmpro, CurrentProgress.Details);
        // 1048576 is 1024 × 1024, so the bytes are shown in MiB with three decimals; 5242880 bytes
        // reads as 5.000.
        UpdateIfChanged(BytesTextTmpro,
            $"{CurrentProgress.DownloadedBytes / 1048576.0:F3} / {CurrentProgress.TotalBytes / 1048576.0:F3} MB");
        UpdateIfChanged(Percent0100Tmpro,
            $"{CurrentProgress.Percent01 * 100f:F2}%");
    }

    private event Action<Progress> OnProgress;

    private async Task<long> InitializeDownloadAsync(CancellationToken ct = default)
    {
        CurrentProgress.LargeTitleText = "Loading essential assets...";
        CurrentProgress.Phase = "Initializing";
        // The cached bundles for the essentials label are cleared before Addressables is
        // initialized.
        var clear = Addressables.ClearDependencyCacheAsync(EssentialsLabelReference.RuntimeKey, true);
        clear.Completed += obj => { Debug.Log($"Cleared cache for {EssentialsLabelReference.RuntimeKey}"); };
        await clear.Task;

        // init
        CurrentProgress.Percent01 = 0f;
        OnProgress?.Invoke(CurrentProgress);
        var init = Addressables.InitializeAsync();
        await init.Task;
        ct.ThrowIfCancellationRequested();

        // check and update catalogs
        CurrentProgress.Phase = "Checking for updates";
        var check = Addressables.CheckForCatalogUpdates();
        List<string> cats = new();
        // The result is captured in the callback; null or empty means there are no catalogs to
        // update.
        check.Completed += obj => { cats = obj.Result; };
        await check.Task;
        ct.ThrowIfCancellationRequested();
        if (cats != null && cats.Count > 0)
        {
            CurrentProgress.Phase = "Getting update info";
            OnProgress?.Invoke(CurrentProgress);
            var upd = Addressables.UpdateCatalogs(cats);
            await upd.Task;
        }
        ct.ThrowIfCancellationRequested();

        // size
        CurrentProgress.Phase = "Calculating download size";
        var sizeH = Addressables.GetDownloadSizeAsync(EssentialsLabelReference.RuntimeKey);
        await sizeH.Task;
        long totalBytes = sizeH.Result;
        Addressables.Release(sizeH);
        // A size of zero or less returns early and skips the download, so Percent01 stays 0 and
        // the slider stays hidden.
        if (totalBytes <= 0) return 0;
        ct.ThrowIfCancellationRequested();


        // download
        CurrentProgress.Phase = "Downloading";
        // The handle is not released automatically, so its status can still be read after IsDone;
        // it is released once its status is read.
        var dl = Addressables.DownloadDependenciesAsync(new object[] { EssentialsLabelReference.RuntimeKey }, Addressables.MergeMode.Union, false);
        while (!dl.IsDone)
        {
            ct.ThrowIfCancellationRequested();
            var dlStatus = dl.GetDownloadStatus();
            // The downloaded fraction is mapped into 0.01–0.98, so the slider appears as soon as
            // downloading starts; half the bytes gives 0.01 + 0.97 × 0.5 = 0.495.
            CurrentProgress.Percent01 = Mathf.Lerp(0.01f, 0.98f, dlStatus.TotalBytes > 0 ? (float)dlStatus.DownloadedBytes / dlStatus.TotalBytes : 0f);
            CurrentProgress.TotalBytes = dlStatus.TotalBytes;
            CurrentProgress.DownloadedBytes = dlStatus.DownloadedBytes;
            OnProgress?.Invoke(CurrentProgress);
            // Yields between polls so the UI can refresh while the download runs.
            await Task.Yield();
        }
        // A failed download throws, and the catch in Start logs it.
        bool succeeded = dl.Status == AsyncOperationStatus.Succeeded;
        Addressables.Release(dl);
        if (!succeeded)
            throw new Exception("Addressables download failed");

        OnProgress?.Invoke(CurrentProgress);
        return totalBytes;
    }

    /// <summary>
    /// Resetting Percent01 to 0 hides the slider again. On failure, error texts are shown and false
    /// is returned, so Start stops without loading the next scene.
    /// </summary>
    private async Task<bool> LoadGameStateAsync(CancellationToken ct = default)
    {
        CurrentProgress.LargeTitleText = "Loading Game...";
        CurrentProgress.Phase = "Please wait...";
        CurrentProgress.Percent01 = 0;
        OnProgress?.Invoke(CurrentProgress);


        ct.ThrowIfCancellationRequested();

        bool LoadSuccess = await GameManager.instance.LoadGameDataAsync();

        if (!LoadSuccess)
        {
            CurrentProgress.LargeTitleText = "Loading failed.";
            CurrentProgress.Phase = "Error loading game data.";
            OnProgress?.Invoke(CurrentProgress);
        }


        return LoadSuccess;
    }



    void Awake()
    {
        // Details must not be null, because UpdateStatus splits it on its first call.
        CurrentProgress = new Progress
        {
            Percent01 = 0,
            DownloadedBytes = 0,
            TotalBytes = 0,
            Details = "",
            Phase = ""
        };
        OnProgress += (Progress progress) =>
        {
            CurrentProgress = progress;
            UpdateStatus();
        };

    }

    async void Start()
    {
        try

        {
            LoadingSlider.value = 0;
            LoadingSlider.interactable = false;
            SliderRootGameObject.SetActive(false);
            DetailedInfoRootGameObject.SetActive(false);
            UpdateStatus();
            // The call passes no token, so the cancellation checks inside never fire here.
            await InitializeDownloadAsync();
            bool gameload = await LoadGameStateAsync();
            if (!gameload)
                return;

            // Single mode replaces this loading scene, and the scene activates as soon as it is
            // loaded; a failure is only logged.
            var loader = Addressables.LoadSceneAsync(SceneToLoadAfterDone, LoadSceneMode.Single, true);
            loader.Completed += op =>
                {
                    if (op.Status != AsyncOperationStatus.Succeeded)
                    {
                        
                        Debug.LogException(op.OperationException);
                    }
                };


            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to initialize loading screen.");
                Debug.LogException(ex);
            }
        
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Lowers alpha by 0.01 per step, so a fade from 1 takes about 100 steps, each lasting at least
    /// 0.01 s.
    /// </summary>
    System.Collections.IEnumerator ProgressBarFadeOut()
    {
        while (CanvasGroupToFade.alpha > 0)
        {
            CanvasGroupToFade.alpha -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }
    
    System.Collections.IEnumerator ProgressBarFadeIn()
    {
        while (CanvasGroupToFade.alpha < 1f)
        {
            CanvasGroupToFade.alpha += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }
}
