// NGUI replacement: a small working stand-in for the members of the NGUI UI library that the game
// calls, written from the game's callers. Widgets hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
    public int height;
}

/// <summary>Added to a widget by Get; the host's click calls onClick.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        return listener ? listener : go.AddComponent<UIEventListener>();
    }
}

public class UITweener : MonoBehaviour
{
    public void ResetToBeginning()
    {
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

/// <summary>Lays out its active children in a row on the update after repositionNow is set.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public bool repositionNow;

    private void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        var i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf) child.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>Scrolls back to the start of the list.</summary>
    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>On the interface camera; the host sets hoveredObject to the widget under a touch.</summary>
public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    public static Camera currentCamera;

    private void Awake()
    {
        currentCamera = GetComponent<Camera>();
    }
}

/// <summary>
/// Texts by key from the game's text table, Resources/Localization.csv (KEY, then one column per
/// language named in the first row).
/// </summary>
public static class Localization
{
    private static Dictionary<string, string[]> table;
    private static string[] languages;

    public static string language { get; set; }

    public static string Get(string key)
    {
        if (table == null) Load();
        string[] row;
        var column = Array.IndexOf(languages, language);
        if (key == null || !table.TryGetValue(key, out row) || column < 1 || column >= row.Length) return key;
        return row[column];
    }

    private static void Load()
    {
        table = new Dictionary<string, string[]>();
        var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv"), Encoding.UTF8);
        languages = SplitCsv(lines[0]);
        for (var i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0) continue;
            var row = SplitCsv(lines[i]);
            table[row[0]] = row;
        }
    }

    private static string[] SplitCsv(string line)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        var quoted = false;
        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') cell.Append(line[++i]);
            else if (c == '"') quoted = !quoted;
            else if (c == ',' && !quoted)
            {
                cells.Add(cell.ToString());
                cell.Clear();
            }
            else cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells.ToArray();
    }
}
