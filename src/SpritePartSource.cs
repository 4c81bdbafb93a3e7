using System;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

/// <summary>
/// Serializable sprite part that is a precusor for a Sprite Asset
/// 
/// Used to hold metadata struct and references to the Unity Sprites
/// </summary>
[Serializable]
public class InUnitySpritePart: SpritePartBase
{
	public Sprite sprite;
	public override Sprite GetSprite()
	{
		return sprite;
	}
}


[Serializable]
public abstract class SpritePartBase
{
    private string key;
    public SpritePartInfo partInfo;

	/// <summary>
	/// this will be defined internally outside of child classes!
	/// </summary>
    public string Key { get { return key; } }
    public virtual Sprite GetSprite()
	{
		throw new NotSupportedException();
	}
}

/// <summary>
/// reference sprite to place
/// </summary>
[Serializable]
public class SpritePartInfo
{
 
   	public string LogicalName;   // e.g. "hair_long"
	public string Key;           // e.g. "Sprites/Test/fe23/hair_long"
	public int Left;
    public int Top;
    public int ZIndex;
    public int Width;
    public int Height;
}

[Serializable]
public class SpritePartInfoList
{
    public int CanvasWidth;
    public int CanvasHeight;
    public List<SpritePartInfo> Parts;
}
