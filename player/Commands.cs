// The player's input commands, one a line: tap, key NAME, click NAME [N], drag X1 Y1 X2 Y2, wait SECONDS.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Apply(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "tap": Click("Tap", 1); break;
            case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(w[1], true)); break;
            case "click":
                // NAME may hold spaces; a last word that is a number is N.
                int n = 1;
                bool hasN = w.Length > 2 && int.TryParse(w[^1], out n);
                Click(string.Join(' ', w[1..(hasN ? w.Length - 1 : w.Length)]), hasN ? n : 1);
                break;
            case "drag":
                EngineHost.MouseDown(new Vector2(F(w[1]), F(w[2])));
                EngineHost.Frame();
                EngineHost.MouseUp(new Vector2(F(w[3]), F(w[4])));
                EngineHost.Frame();
                break;
            case "wait": EngineHost.RunFor(F(w[1])); break;
            case "quit": break;
            default: Console.Error.WriteLine("Unknown command: " + line); break;
        }
    }

    // Clicks the Nth active button whose object name, label text or image sprite name is name.
    public static bool Click(string name, int n = 1)
    {
        var found = new List<Button>();
        foreach (var root in EngineHost.RootObjects) Find(root, name, found);
        if (found.Count < n)
        {
            Console.Error.WriteLine($"No button {name} ({n})");
            return false;
        }
        found[n - 1].onClick.Invoke();
        return true;
    }

    static void Find(GameObject g, string name, List<Button> found)
    {
        if (!g.activeSelf) return;
        var b = g.GetComponent<Button>();
        if (b != null)
        {
            var label = g.GetComponentInChildren<TMP_Text>();
            var img = g.GetComponent<Image>();
            if (g.name == name || (label != null && label.text == name) || (img != null && img.sprite != null && img.sprite.name == name))
                found.Add(b);
        }
        foreach (Transform child in g.transform) Find(child.gameObject, name, found);
    }
}
