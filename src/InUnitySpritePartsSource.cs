using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MessagePack;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

/// <summary>
/// Sprite parts source backed by Unity Sprites and a JSON metadata asset
/// </summary>
[CreateAssetMenu(fileName = "InUnitySpriteSource", menuName = "Scriptable Objects/InUnitySpriteSource")]
public class InUnitySpritePartsSource : ScriptableObject, ISpritePartsSource
{
    [SerializeField]
    private List<Sprite> Sprites;
    [SerializeField]
    private TextAsset Metadata;

    [SerializeField]
    private List<InUnitySpritePart> Parts;

    [SerializeField]
    private Dictionary<string, InUnitySpritePart> PartsDict;


    [SerializeField]
	private int CanvasHeight;

    [SerializeField]
    private int CanvasWidth;

    public int GetCanvasHeight()
    {
        return CanvasHeight;
    }

    public int GetCanvasWidth()
    {
        return CanvasWidth;
    }

    public void RebuildDictionary()
    {
        if (Parts != null)
            PartsDict = Parts.ToDictionary(x => x.partInfo.Key,x=>x);
    }

    // Fires on Play start, recompile & asset re-import
    private void OnEnable()
    {
        if (Parts != null && (PartsDict == null || PartsDict.Count == 0))
            RebuildDictionary();
    }

#if UNITY_EDITOR
    // Fires on domain reload *or* asset reimport in the editor
    [InitializeOnLoadMethod]
    static void OnDomainReload()
    {
        // Gather Every InUnitySpritePartsSource in the project
        string[] partsSourceList = AssetDatabase.FindAssets("t:InUnitySpritePartsSource");
        foreach(string guid in partsSourceList)
        {
            //Convert guid to path
            var relative = AssetDatabase.GUIDToAssetPath(guid);
            var source = AssetDatabase.LoadAssetAtPath<InUnitySpritePartsSource>(relative);
            if (source != null)
                source.RebuildDictionary();
        }
    }

    // Callable from the inspector context menu:
    [ContextMenu("Auto-Populate Sprites from Folder")]
    public void AutoPopulateSprites()
    {
        // 1) Get this asset's folder
        string path = AssetDatabase.GetAssetPath(this); // e.g. "Assets/.../Title 1.asset"
        string folder = Path.GetDirectoryName(path); // "Assets/.../Resources/Sprites"

        // 2) Find all Sprite assets in that folder
        string[] guids = AssetDatabase.FindAssets("t:Sprite", new[] { folder });

        // 3) Load + convert to the platform-agnostic list
        Sprites = guids
            .Select(AssetDatabase.GUIDToAssetPath)
            .Select(AssetDatabase.LoadAssetAtPath<Sprite>)
            .Where(s => s != null)
            .ToList();

        Debug.Log($"[InUnitySpritePartsSource] Found {Sprites.Count} sprites in {folder}");

        // 4) Mark dirty & save so it sticks
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
    }
#endif

    // Callable from the inspector context menu:
    [ContextMenu("Re-Enumerate Parts")]
    public void ReEnumerateParts()
    {
        EnumerateParts();
        Debug.Log($"[InUnitySpritePartsSource] Enumerated {Parts.Count} parts from metadata.");
#if UNITY_EDITOR
            // mark dirty & save so it sticks
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
#endif
    }
    private void OnValidate()
    {
        // DO NOT call AssetDatabase here!
    }

    // This runs whenever the asset is (re)imported 
    private void Awake()
    {
        if (Metadata!=null)
            EnumerateParts();
    }

    private void EnumerateParts()
    {
        Parts.Clear();

        // Parse the JSON into platform-neutral struct
        var list = JsonUtility.FromJson<SpritePartInfoList>(Metadata.text);
        CanvasWidth = list.CanvasWidth;
        CanvasHeight = list.CanvasHeight;
        Parts = list.Parts.Select(fp => new InUnitySpritePart()
        {
            partInfo = fp,
            sprite = Sprites.FirstOrDefault(t => t.name == Path.GetFileNameWithoutExtension(fp.Key))

        }).OrderBy(x => x.partInfo.ZIndex).Reverse().ToList();


        // Build your dictionary keyed on the metadata's Key
        PartsDict = Parts.ToDictionary(x => x.partInfo.Key, x => x);
    }


    public IEnumerable<SpritePartBase> GetAllParts()
    {
        return Parts.Select(x => (SpritePartBase)x);
    }

    public SpritePartBase GetPart(string key)
    {
        return PartsDict[key];
    }

    public IEnumerable<string> Keys()
    {
        return PartsDict.Keys;
    }
}
