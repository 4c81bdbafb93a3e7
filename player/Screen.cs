// The screen as text: one line for each active object that shows something, in hierarchy order.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Render prints a header with the time and scene, then walks every root object and its descendants
/// in hierarchy order.
/// </summary>
public static class Screen
{
    /// <summary>
    /// N keeps at most two decimals with no trailing zeros (7 gives "7", 3.456 gives "3.46"); F2
    /// always keeps two (0.8 gives "0.80"). The invariant culture fixes the decimal point.
    /// </summary>
    static string N(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static string F2(float f) => f.ToString("F2", CultureInfo.InvariantCulture);

    public static string Render()
    {
        var sb = new StringBuilder($"--- t={F2(Time.time)} scene={EngineHost.CurrentScene}\n");
        // ToList walks a copy of the root list.
        foreach (var root in EngineHost.RootObjects.ToList()) Walk(root, 0, 1f, sb);
        return sb.ToString();
    }

    static void Walk(GameObject g, int depth, float alpha, StringBuilder sb)
    {
        if (!g.activeSelf) return;
        // Alpha multiplies down the tree: a 0.5 group inside a 0.5 group prints alpha=0.25. At 0
        // the object and all its children are skipped, just as inactive ones are.
        foreach (var cg in g.GetComponents<CanvasGroup>()) alpha *= cg.alpha;
        if (alpha <= 0) return;
        var shows = new List<string>();
        var text = g.GetComponent<TMP_Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            var c = text.color;
            // A color is printed only when some channel is below 1, so plain white opaque text
            // shows none.
            shows.Add("\"" + text.text.Replace("\n", "\\n") + "\"" +
                (c.r < 1 || c.g < 1 || c.b < 1 || c.a < 1 ? $" color=({F2(c.r)},{F2(c.g)},{F2(c.b)},{F2(c.a)})" : ""));
        }
        var img = g.GetComponent<Image>();
        if (img != null && img.enabled && img.sprite != null) shows.Add("image=" + img.sprite.name);
        var raw = g.GetComponent<RawImage>();
        if (raw != null && raw.enabled)
        {
            var size = ((RectTransform)g.transform).sizeDelta;
            // Draws are listed only when the texture is a RenderTexture; otherwise just the size
            // shows.
            var parts = raw.texture is RenderTexture rt
                ? rt.Draws.Select(d => $" {d.texture.name}({N(d.rect.x)},{N(d.rect.y)},{N(d.rect.width)},{N(d.rect.height)})")
                : new string[0];
            shows.Add($"raw={N(size.x)}x{N(size.y)}" + string.Concat(parts));
        }
        var slider = g.GetComponent<Slider>();
        if (slider != null) shows.Add("slider=" + F2(slider.value));
        var audio = g.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying && audio.clip != null) shows.Add("audio=" + audio.clip.name);
        var anim = g.GetComponent<Animator>();
        if (anim != null && anim.CurrentState != null) shows.Add("anim=" + anim.CurrentState);
        // Objects that show nothing print no line, but their children are still walked one level
        // deeper, so indentation follows nesting.
        if (shows.Count > 0)
        {
            sb.Append(' ', depth * 2).Append(g.name);
            if (alpha < 1) sb.Append(" alpha=").Append(F2(alpha));
            var pos = ((RectTransform)g.transform).anchoredPosition;
            if (pos.x != 0 || pos.y != 0) sb.Append($" pos=({N(pos.x)},{N(pos.y)})");
            var s = g.transform.localScale;
            if (s.x != 1 || s.y != 1 || s.z != 1) sb.Append($" scale=({N(s.x)},{N(s.y)})");
            sb.Append(' ').AppendJoin(' ', shows).Append('\n');
        }
        foreach (Transform child in g.transform) Walk(child.gameObject, depth + 1, alpha, sb);
    }
}
