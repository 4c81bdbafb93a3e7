/*
 * Draws the chosen sprite parts into a private RenderTexture shown by previewImage. RenderPreview
 * sizes that texture to the RectTransform's pixel size and looks up each key in the parts source.
 * It then draws each sprite at its metadata position, scaled from the source canvas. Disable or
 * destroy frees the texture; the next RenderPreview recreates it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PartialSpriteManager : MonoBehaviour
{
    [SerializeField]
    public PartialSpriteScrObj PartialSpriteSource;

    [SerializeField] public RawImage previewImage;

    RenderTexture _rt;

    RectTransform _rectT;

    public PartialSpriteScrObj SpriteObject => PartialSpriteSource;

    void Awake() => _rectT = GetComponent<RectTransform>();

    void OnDisable() => ReleaseRT();
    void OnDestroy() => ReleaseRT();

    void ReleaseRT()
    {
        if (_rt != null)
        {
            // The texture is detached from the preview first so the RawImage does not keep a
            // destroyed texture.
            if (previewImage && previewImage.texture == _rt) previewImage.texture = null;
            _rt.Release();
            Destroy(_rt);
            _rt = null;
        }
    }

    void EnsureRT(int w, int h)
    {
        // A texture of the same size is reused; any size change frees it and allocates a new one.
        if (_rt != null && _rt.width == w && _rt.height == h) return;
        ReleaseRT();
        _rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32)
        {
            useMipMap = false,          // ← IMPORTANT
            autoGenerateMips = false,   // ← IMPORTANT
        };
        _rt.wrapMode = TextureWrapMode.Clamp;
        _rt.filterMode = FilterMode.Bilinear;
        _rt.Create();

        if (previewImage) previewImage.texture = _rt;
    }

    public IEnumerable<string> GetAllPartsKeys() => PartialSpriteSource.PartsSource.Keys();

    public void RenderPreview(params string[] activeSprites)
    {
        if (_rectT == null) _rectT = GetComponent<RectTransform>();

        // Round dimensions so RT region maps 1-1 to the rounded Mask rect
        float desiredW = Mathf.Max(1, Mathf.Ceil(_rectT.GetPixelWidth()));
        float desiredH = Mathf.Max(1, Mathf.Ceil(_rectT.GetPixelHeight()));

        // Ensure RT of matching size (reallocates when changed)
        EnsureRT((int)desiredW, (int)desiredH);

        List<SpritePartBase> parts = new List<SpritePartBase>(activeSprites.Length);
        // The order of activeSprites is the draw order, so later keys paint over earlier ones.
        foreach (string key in activeSprites) parts.Add(PartialSpriteSource.PartsSource.GetPart(key));

        RenderTexture prev = RenderTexture.active;
        RenderTexture.active = _rt;

        GL.PushMatrix();

        // Map GL pixel space to RT pixels with pixel-centers alignment
        GL.LoadPixelMatrix(0f, desiredW, desiredH, 0f);
        GL.Clear(true, true, Color.clear);

        int cw = PartialSpriteSource.PartsSource.GetCanvasWidth();
        int ch = PartialSpriteSource.PartsSource.GetCanvasHeight();
        // The smaller ratio keeps the whole canvas inside the texture. For example, a 400x300
        // texture and an 800x1200 canvas give s = min(0.5, 0.25) = 0.25, leaving the right side
        // empty.
        float s = Mathf.Min(desiredW / cw, desiredH / ch);

        foreach (var p in parts)
        {
            if (p == null) continue;
            Sprite spr = p.GetSprite();
            if (spr == null) continue;

            var tex = spr.texture;
            if (tex == null) continue;

            var r = spr.rect;
            // The sprite rect is normalized to the 0..1 range, so only this sprite's region of a
            // shared texture is drawn.
            Rect uv = new Rect(
                r.x / tex.width,
                r.y / tex.height,
                r.width / tex.width,
                r.height / tex.height
            );

            var pinfo = p.partInfo;
            float drawX = pinfo.Left * s;
            float drawY = pinfo.Top * s;
            float drawW = pinfo.Width * s;
            float drawH = pinfo.Height * s;

            // default blend = SrcAlpha/OneMinusSrcAlpha behaves like alpha over
            Graphics.DrawTexture(new Rect(drawX, drawY, drawW, drawH), tex, uv, 0, 0, 0, 0);
        }

        GL.PopMatrix();
        RenderTexture.active = prev;
    }

}
