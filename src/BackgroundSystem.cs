/*
 * Shows one background at a time. A new background instance fades in over the old one, and older
 * instances are destroyed only when the fade ends, so the screen never shows an empty gap. The
 * pool holds the shown instance between calls.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

[System.Serializable]
public class BackgroundDefinition
{
    public string Name;
    public PartialSpriteScrObj PartialSprite;
}

public class BackgroundSystem : MonoBehaviour
{
    public static BackgroundSystem instance;

    [SerializeField] public List<BackgroundDefinition> Backgrounds;

    [SerializeField] public GameObject MainGameBackgroundRootGameObject;
    [SerializeField] public GameObject BackgroundPrefab;

    Dictionary<string, GameObject> BackgroundPool = new Dictionary<string, GameObject>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void SetBackground(string BackgroundName, string StateName)
    {
        // instantiate the background prefab
        GameObject NewObj = Instantiate(BackgroundPrefab, MainGameBackgroundRootGameObject.transform);
        var partialSpriteRenderer = NewObj.GetComponent<PartialSpriteManager>();

        var cg = NewObj.GetComponent<CanvasGroup>();
        cg.alpha = 0f;

        // BackgroundName must match an entry; otherwise bg is null and the next line throws.
        var bg = Backgrounds.Where(x => x.Name.Equals(BackgroundName)).FirstOrDefault();

        partialSpriteRenderer.PartialSpriteSource = bg.PartialSprite;

        partialSpriteRenderer.RenderPreview(bg.PartialSprite.GetState(StateName).ActiveSpriteKeys);

        cg.DOFade(1, 0.5f).onComplete += delegate
        {
            // Every pooled instance is destroyed, so after any fade completes exactly one
            // background remains, keyed as Name_State, such as Forest_Night.
            foreach (var pooledBackground in BackgroundPool.Values)
            {
                GameObject.Destroy(pooledBackground);
            }
            BackgroundPool.Clear();

            BackgroundPool.Add(BackgroundName + "_" + StateName, NewObj);
        };

    }
}
