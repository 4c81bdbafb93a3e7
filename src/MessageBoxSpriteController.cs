/*
 * Runs a fading message box. SetMessage fills the text and shows or hides the cancel button.
 * FadeIn and FadeOut tween the CanvasGroup alpha over half a second. Either button fades the box
 * out, then reports its result through OnResultCallback.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public  class MessageBoxSpriteController:MonoBehaviour
{

    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private Button OKBtn;

    [SerializeField]
    private Button CancelBtn;

    [SerializeField]
    private CanvasGroup ThisCanvasGroup;

    public Action<MessageBoxResult> OnResultCallback;

    public void FadeIn()
    {
        ThisCanvasGroup.DOFade(1f,0.5f);
    }
    public void FadeOut()
    {
        ThisCanvasGroup.DOFade(0f, 0.5f);
    }
    // Ensures references are set
    private void Awake()
    {
        // Empty serialized references fall back to components on this GameObject; OKBtn and
        // CancelBtn have no fallback and must be assigned.
        if (text == null) text=GetComponent<TMP_Text>();
        if (ThisCanvasGroup == null) ThisCanvasGroup = GetComponent<CanvasGroup>();


        OKBtn.onClick.AddListener( () => {
            // The result is reported only once the fade completes, and only if a callback is set.
            ThisCanvasGroup.DOFade(0f, 0.5f).OnComplete(() => {
                OnResultCallback?.Invoke(MessageBoxResult.OK); } );
        });
        CancelBtn.onClick.AddListener( () => {
            ThisCanvasGroup.DOFade(0f, 0.5f).OnComplete(() => {
                OnResultCallback?.Invoke(MessageBoxResult.Cancel); } );

        });
    }

    public void SetMessage(string message,bool CancelVisible)
    {
        if (message!=null)
        {
            text.text = message;
        }
        if (CancelVisible) CancelBtn.gameObject.SetActive(true);
        else CancelBtn.gameObject.SetActive(false);
    }
    void Start()
    {
    }

    void Update()
    {
       
    }
}
