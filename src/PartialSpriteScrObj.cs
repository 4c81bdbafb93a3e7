/*
 * Stores named sprite-part states as a Unity asset. The serialized AllStates list is the stored
 * data, and a non-serialized dictionary keyed by StateName is rebuilt from it on OnEnable or Awake
 * so states can be looked up by name. A lookup turns a state name into its active sprite keys, and
 * then into parts fetched from the serialized parts source. Adding a state writes to both the list
 * and the dictionary so they stay in step. The editor context menu forces a rebuild and saves the
 * asset.
 */
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

[CreateAssetMenu(fileName = "PartialSpriteScrObj", menuName = "Scriptable Objects/PartialSpriteScrObj")]
public class PartialSpriteScrObj : ScriptableObject
{
    /// <summary>
    /// The field is serialized as a concrete type so Unity can store it in the asset; callers reach
    /// it through the ISpritePartsSource interface instead.
    /// </summary>
    [SerializeField]
    private InUnitySpritePartsSource SpritePartsSource;

    public ISpritePartsSource  PartsSource { get => SpritePartsSource; }

    [SerializeField]
    private List<PartialSpriteState> AllStates = new List<PartialSpriteState>();

    /// <summary>
    /// This dictionary is not saved with the asset, so it starts out null after loading and must be
    /// rebuilt from AllStates.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<string, PartialSpriteState> States = default;

    #region Methods

    private void OnEnable()
    {
        RebuildDictionary();
    }

    private void Awake()
    {
        RebuildDictionary();
    }
    [ContextMenu("Force Rebuild Dictionary")]
    public void ReEnumerateParts()
    {
        RebuildDictionary(true);
        Debug.Log($"Rebuilt dictionary from AllStates. Number of states: {States.Count}");
#if UNITY_EDITOR
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
#endif
    }

    public void RebuildDictionary(bool force = false)
    {
        // The dictionary is rebuilt when AllStates exists and the dictionary is null or empty, or
        // whenever force is set. If two states share a StateName, ToDictionary throws an
        // ArgumentException.
        if ((AllStates != null && (States == null || States.Count == 0)) | force)
            States = AllStates.ToDictionary(x => x.StateName);
    }
    
    public IEnumerable<PartialSpriteState> GetAllStates() => AllStates;

    /// <summary>
    /// If the dictionary has not been built yet, the rebuild is forced before its keys are
    /// returned.
    /// </summary>
    public ICollection<string> GetAllkeys()
    {
        if ( States == null) 
            RebuildDictionary(true);
        return States.Keys;
    }

    public bool HasState(string stateName)
    {
        return States.ContainsKey(stateName);
    }

    public PartialSpriteState GetState(string stateName)
    {
        if (States == null)
            RebuildDictionary(true);
        return States[stateName];
    }

    /// <summary>
    /// This is a deferred iterator: the state lookup only runs on the first MoveNext, and parts are
    /// yielded in the order of ActiveSpriteKeys.
    /// </summary>
    public IEnumerable<SpritePartBase> GetPartsForState(string stateName)
    {
        PartialSpriteState state = States[stateName];
        foreach (string key in state.ActiveSpriteKeys)
        {
            yield return this.PartsSource.GetPart(key);
        }
    }

    /// <summary>
    /// A new name is added through TryAddState. An existing name gets its key array replaced in
    /// both the list entry and the dictionary entry, and the method returns true.
    /// </summary>
    public bool AddOrUpdateState(string StateName, params string[] StateKeys)
    {
        if ( !States.ContainsKey(StateName) ) 
            return TryAddState(StateName, StateKeys);
        else
        {
            var foundState = AllStates.Where(x => x.StateName == StateName).First();
            foundState.ActiveSpriteKeys = StateKeys;
            States[StateName].ActiveSpriteKeys = StateKeys;
            return true;
        }        
    }

    /// <summary>
    /// A duplicate name leaves both collections unchanged and returns false.
    /// </summary>
    public bool TryAddState(PartialSpriteState state)
    {
        if (!States.ContainsKey(state.StateName))
        {
            AllStates.Add(state);
            States.Add(state.StateName, state);
            return true;
        }
        else
            return false;

    }
    public bool TryAddState(string stateName, params string[] stateKeys)
    {
        PartialSpriteState state = new PartialSpriteState() 
        { StateName = stateName, ActiveSpriteKeys = stateKeys };
        return TryAddState(state);       

    }

    #endregion







}

/// <summary>
/// A serializable pair of a state name and the sprite keys that are active in that state.
/// </summary>
[System.Serializable]
public class PartialSpriteState
{
    public string StateName;
    public string[] ActiveSpriteKeys;
}
