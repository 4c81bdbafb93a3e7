/*
 * Places character portraits on screen, each built from a named partial sprite in a chosen state,
 * and fades them in and out. CharacterPool maps each name to its one live portrait. A name is
 * removed from the pool as soon as its fade-out starts, so a new fade-in for the same name can
 * begin at once. Replacing a character already shown at the same place cross-fades: the old
 * portrait stays until the new one is fully opaque; elsewhere the old one fades out meanwhile.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CharacterDefinition
{
    public string CharacterName;
    public PartialSpriteScrObj PartialSprite;
}

public class CharacterSystem : MonoBehaviour
{
    public static CharacterSystem instance;

    [SerializeField]
    GameObject CharacterRootGameObject;

    [SerializeField]
    GameObject CharacterPrefab;

    [SerializeField]
    public List<CharacterDefinition> AvailableCharacters = new List<CharacterDefinition>();

    public Dictionary<string, GameObject> CharacterPool = new Dictionary<string, GameObject>();

    private void Awake()
    {
        if (instance == null) instance = this;
        else DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Names not in the pool are ignored; the object itself lives until the fade ends.
    /// </summary>
    public void FadeOutCharacter(string CharacterName, float fadeDuration = 0.5f)
    {
        if (CharacterPool.ContainsKey(CharacterName))
        {
            GameObject oldchar = CharacterPool[CharacterName];

            CanvasGroup canvGr = oldchar.GetComponent<CanvasGroup>();
            canvGr.DOFade(0, fadeDuration).onComplete = delegate
            {
                GameObject.Destroy(oldchar);
            };

            CharacterPool.Remove(CharacterName);
        }
    }

    public void FadeInCharacterWithStateAt(string CharacterName, string State, float x, float y, float fadeDuration = 0.5f)
    {
        internalFadeCharacterIn(CharacterName, State, x, y, fadeDuration);
    }



    private void internalFadeCharacterIn(string CharacterName, string State, float x, float y, float fadeDuration = 0.5f)
    {
        // make a new character object from the prefab
        GameObject tempChar = Instantiate(CharacterPrefab, CharacterRootGameObject.transform);

        // set initial state
        CanvasGroup canvGr = tempChar.GetComponent<CanvasGroup>();
        canvGr.alpha = 0;

        RectTransform rectTrans = tempChar.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = new Vector2(x, y);

        // render the initial sprites
        var partialSpriteRenderer = tempChar.GetComponent<PartialSpriteManager>();

        // The null-conditional keeps an unknown name from throwing here; instead the name is
        // logged and the half-built instance is discarded.
        var Definition = AvailableCharacters.Where(def => def.CharacterName == CharacterName).FirstOrDefault();

        var source = Definition?.PartialSprite;

        if (source == null)
        {
            Debug.LogError($"Character {CharacterName} not found in AvailableCharacters.");
            GameObject.Destroy(tempChar);
            return;
        }


        partialSpriteRenderer.PartialSpriteSource = source;
        partialSpriteRenderer.RenderPreview(partialSpriteRenderer.PartialSpriteSource.GetState(State).ActiveSpriteKeys);

        // This makes the instance active even if the prefab is saved inactive; alpha is still
        // zero, so nothing shows yet.
        tempChar.SetActive(true);


        GameObject oldChar = null;
        if (CharacterPool.ContainsKey(CharacterName))
        {
            // The old portrait leaves the pool now, so the Add below never meets a duplicate key.
            oldChar = CharacterPool[CharacterName];
            CharacterPool.Remove(CharacterName);
            var oldRect = oldChar.GetComponent<RectTransform>();
            if (oldRect.anchoredPosition.x != x || oldRect.anchoredPosition.y != y)
            {
                CanvasGroup canvGr2 = oldChar.GetComponent<CanvasGroup>();
                oldChar = null;
                canvGr2.DOFade(0, fadeDuration).onComplete = delegate
                {
                    GameObject.Destroy(canvGr2.gameObject);
                };
            }

        }

        // When x and y match the old position, the old portrait stays opaque under the new one for
        // the whole fade, 0.5 s by default, and is then destroyed. This gives a cross-fade without
        // a dip to the background.
        canvGr.DOFade(1, fadeDuration).onComplete = delegate
        {
            if (oldChar != null)
            {
                GameObject.Destroy(oldChar);
            }
        };


        CharacterPool.Add(CharacterName, tempChar);
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
