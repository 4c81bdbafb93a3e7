/*
 * Turns button clicks and keyboard input into story advances, an auto-advance mode, a fast skip,
 * the history overlay and a save-then-return-home exit. Every advance goes through
 * storyManager.OnTap. BlockNext is a public property that other code can set, and while it is true
 * neither taps nor the skip and auto loops advance the story. The auto loop is kept in autoRoutine
 * so that a manual tap or a second Auto click can stop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal class InputManager : MonoBehaviour
{
    [SerializeField] private StoryManager storyManager;
    [SerializeField] private Button XButton, AutoButton, HistoryButton, SkipButton;

    private bool AutoSkip = false;
    private IEnumerator autoRoutine; // the running AutoCoroutine, so that it can be stopped
    [field: SerializeField] public bool BlockNext { get; set; } = false;
    [SerializeField] private AssetReference HomeScreenScene;
    private System.Threading.SynchronizationContext unityContext;


    // ReSharper disable once InconsistentNaming
    public static InputManager instance;
    private IEnumerator XCoroutine()
    {
        // Captured on the main thread inside the coroutine so that work after the background save
        // can be posted back to it, because Unity's scene API must run on the main thread.
        unityContext = System.Threading.SynchronizationContext.Current;
        OverlaySystem.instance.ShowLoadingOverlay();
        // Lasts longer than the overlay's 0.5 second fade-in, so saving starts behind a fully
        // shown overlay.
        yield return new WaitForSeconds(0.6f);
        var savePath = GameState.DefaultSavePath;
        // Moves the stored line back by one before saving, but never below zero.
        if(GameManager.instance.State.CurrentLine > 0) GameManager.instance.State.CurrentLine--;
        System.Threading.Tasks.Task.Run(async () =>
        {
            try
            {
                await GameManager.instance.SaveGameDataAsync(savePath);

                unityContext.Post(_ =>
                {
                    Addressables.LoadSceneAsync(HomeScreenScene);
                }, null);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                unityContext.Post(_ => OverlaySystem.instance.HideLoadingOverlay(), null); // the player can go on
            }
        });
    }

    public void XButtonClicked()
    {
        StartCoroutine(XCoroutine());
    }
    public void AutoButtonClicked()
    {
        if(AutoSkip)
        {
            AutoSkip = false;
            StopCoroutine(autoRoutine);
        }
        else
        {
            AutoSkip = true;
            StartCoroutine(autoRoutine = AutoCoroutine());
        }
    }
    public void HistoryButtonClicked()
    {
        OverlaySystem.instance.DialogueHistoryFadeIn();
    }
    public void SkipButtonClicked()
    {
        StartCoroutine(SkipCoroutine());
    }
    private IEnumerator SkipCoroutine()
    {
        // Taps every 0.01 seconds until something sets BlockNext; if BlockNext is already true,
        // the loop ends at once without tapping.
        while(!instance.BlockNext)
        {
            storyManager.OnTap();
            yield return new WaitForSeconds(0.01f);
        }
    }
    private IEnumerator AutoCoroutine()
    {
        while(AutoSkip)
        {
            // While blocked, the loop checks again each frame instead of tapping, so auto mode
            // carries on by itself once the block clears.
            if(instance.BlockNext) yield return null;
            else
            {
                storyManager.OnTap();
                yield return new WaitForSeconds(0.2f);
            }

        }
        yield return null;
    }
    private void Awake()
    {
        // Only the first instance wires up the buttons; a duplicate destroys its whole GameObject
        // immediately.
        if(instance == null)
        {
            //Add on click listeners for all the buttons
            XButton.onClick.AddListener(XButtonClicked);
            AutoButton.onClick.AddListener(AutoButtonClicked);
            HistoryButton.onClick.AddListener(HistoryButtonClicked);
            SkipButton.onClick.AddListener(SkipButtonClicked);

            //Create Instance
            instance = this;
        }
        else DestroyImmediate(gameObject);
    }

    public void JumpStoryTo(string destination) => storyManager.JumpTo(destination);
    private void Update()
    {
        // Debug keys: the arrow keys shift CurrentLine by one and log it, and R clears the
        // script-line cache and reloads; exceptions are logged with this component as context
        // rather than escaping Update.
        try{
        if(Input.GetKeyDown(KeyCode.Space)) SpaceOrTap();
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            GameManager.instance.State.CurrentLine--;
            Debug.Log($"CurrentLine Set to {GameManager.instance.State.CurrentLine}");
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            GameManager.instance.State.CurrentLine++;
            Debug.Log($"CurrentLine Set to {GameManager.instance.State.CurrentLine}");
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            storyManager.GetCurrentScriptLinesCache.Clear();
            storyManager.Reload();
        }
        }
        catch(Exception ex)
        {
            Debug.LogException(ex, this);
        }
    }
    public void OnTap()
    {
        // Skips the tap when Space went down this frame, because Update already handled that press
        // and the story would otherwise advance twice.
        if(!Input.GetKeyDown(KeyCode.Space)) 
            SpaceOrTap();
    }
    public void SpaceOrTap()
    {
        // Any manual advance cancels auto mode first, even when BlockNext then swallows the tap.
        if(AutoSkip)
        {
            AutoSkip = false;
            StopCoroutine(autoRoutine);
        }
        if(!BlockNext) storyManager.OnTap();
    }
}
