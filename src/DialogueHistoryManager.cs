/*
 * Shows and hides the dialogue history panel with half-second fades; SetText replaces the whole
 * shown history at once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class DialogueHistoryManager : MonoBehaviour
{

    [SerializeField] private TMP_Text textBox;
    [SerializeField] private CanvasGroup canvG;
    [SerializeField] private Button closeBtn;
    [SerializeField] private GameObject dialogueHistoryRootGameObject;

    void Awake()
    {
        // The panel starts hidden, and the close button fades it out.
        dialogueHistoryRootGameObject.SetActive(false);
        closeBtn.onClick.AddListener(FadeOut);
    }

    public void FadeOut()
    {
        // The root is deactivated only after the fade ends, so the panel stays visible while it
        // fades.
        canvG.DOFade(0, 0.5f).onComplete += delegate { dialogueHistoryRootGameObject.SetActive(false); };
    }

    public void FadeIn()
    {
        dialogueHistoryRootGameObject.SetActive(true);
        canvG.DOFade(1, 0.5f);
    }

    public void SetText(string text)
    {
        textBox.text = text;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
