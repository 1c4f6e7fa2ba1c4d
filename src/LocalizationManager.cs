using System.Collections.Generic;
using System.IO;

using UnityEngine;

/// <summary>
/// Holds every text of the game, read once in Awake from a "key=value" text resource; other code
/// reaches it through GetInstance, which returns null until Managers.Init has made it.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    private const string StringsResource = "Localization/strings";

    private const string CommentKey = "#";
    private const string AdviceKey = "advice.";

    private static LocalizationManager _instance;

    private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

    private int _adviceCount;

    /// <summary>
    /// One more than the number of advice keys (advice.1, advice.2, ... without a gap). Util.GetAdvice
    /// draws below it with Random.Range, so every advice key can come up.
    /// </summary>
    public int AdviceCount
    {
        get { return _adviceCount; }
    }

    private void Awake()
    {
        _instance = this;

        ReadStrings();
    }

    public static LocalizationManager GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// A key with no text comes back unchanged, which is how callers tell that it is missing.
    /// </summary>
    public string Get(string key)
    {
        string text;
        if (key != null && _strings.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    /// <summary>
    /// The text broken into lines of about charsPerLine characters by Util.SplitText; 0 leaves it
    /// on one line.
    /// </summary>
    public string Get(string key, int charsPerLine)
    {
        var text = Get(key);
        if (charsPerLine > 0)
        {
            text = Util.SplitText(text, charsPerLine);
        }
        return text;
    }

    /// <summary>
    /// Lines look like "key=value". Blank lines and lines starting with '#' are skipped, so are lines
    /// with no '='. Only the first '=' splits, and "\n" in a value becomes a line break. A repeated
    /// key keeps its last text.
    /// </summary>
    private void ReadStrings()
    {
        var stringsFile = (TextAsset) Resources.Load(StringsResource);
        using (var reader = new StringReader(stringsFile.text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(line) || line.StartsWith(CommentKey))
                {
                    continue;
                }
                var separator = line.IndexOf('=');
                if (separator < 0)
                {
                    continue;
                }
                var key = line.Substring(0, separator).Trim();
                var text = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                _strings[key] = text;
            }
        }

        // Counts from advice.1 up to the first number without a text.
        _adviceCount = 1;
        while (_strings.ContainsKey(AdviceKey + _adviceCount))
        {
            _adviceCount++;
        }
        Logger.Log("= Read Strings = " + _strings.Count);
    }
}
