using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One language column of a tab-separated text table. The first row names the columns
/// (key, then one column per language); each further row is a key and its texts.
/// </summary>
public class Lang
{
    Dictionary<string, string> texts = new Dictionary<string, string>();

    public Lang(string resPath, string table)
    {
        TextAsset ta = Resources.Load<TextAsset>(resPath);
        string[] lines = ta.text.Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split('\t');
        int column = System.Array.IndexOf(header, table);

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].TrimEnd('\r').Split('\t');
            if (column > 0 && column < cells.Length)
            {
                texts[cells[0]] = cells[column].Replace("\\n", "\n");
            }
        }
    }

    /// <summary>
    /// A missing key returns the key itself.
    /// </summary>
    public string getString(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
