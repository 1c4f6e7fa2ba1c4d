/*
 * Loads key=value settings once at startup, from a config.txt beside the game's data folder or
 * else from a bundled text resource, and answers lookups for them through a static instance. Awake
 * opens the stream, and ReadConfig routes each line by its prefix to game parameters, per-level
 * configs or per-action resource lists; the stream is then disposed. The getters read only the
 * dictionaries filled in that pass. A fixed static table also maps map-marker names to level
 * order, scene name and an optional comics scene, and these are used to build localization title
 * keys.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using UnityEngine;


public class ConfigManager : MonoBehaviour
{
    /// <summary>
    /// Resources path without extension, used only when the external file cannot be opened.
    /// </summary>
    private const string ConfigFileResource = "Config/config";

    /// <summary>
    /// Line prefixes are checked with StartsWith against the raw line, so leading spaces stop a
    /// match; '#' marks a comment line.
    /// </summary>
    private const string CommentKey = "#";
    private const string GameKey = "game";
    private const string LevelKey = "level";
    private const string HintKey = "hint";
    private const string ScaleKey = "scale";
    private const string EmmiterKey = "emitter";
    private const string ActionsKey = "actions";

    /// <summary>
    /// Dot-separated key segments recognised by FillLevelConfig, as in level.3.time.gold.
    /// </summary>
    private const string MainBuildingKey = "main";

    private const string TimeKey = "time";
    private const string TimeGoldKey = "gold";
    private const string TimeSilverKey = "silver";

    /// <summary>
    /// Set in Awake; each new ConfigManager replaces it, and GetInstance returns null before any
    /// Awake has run.
    /// </summary>
    private static ConfigManager instance;

    private TextAsset _configFile;
    /// <summary>
    /// Shared by ReadConfigFile, ReadConfig and DisposeFiles, which Awake calls in that order.
    /// </summary>
    private StreamReader _textStream;

    /// <summary>
    /// Filled once by ReadConfig; _levels keys are prefix plus number such as 'level3', while
    /// _actions keys are the whole left side of the line.
    /// </summary>
    private readonly Dictionary<string, LevelConfig> _levels = new Dictionary<string, LevelConfig>();
    private readonly Dictionary<string, ActionsConfig> _actions = new Dictionary<string, ActionsConfig>();
    private readonly GameConfig _game = new GameConfig();

    /// <summary>
    /// Action values split on both ',' and ':', so 'X:3,Y:2' yields four items read as name/amount
    /// pairs.
    /// </summary>
    private static readonly char[] ResourceRequreSeparators = new[] {',', ':'};
    private static readonly char[] VectorSeparators = new[] {','};
    private static readonly char[] LevelNameSeparators = new[] {'.'};
    /// <summary>
    /// Lines with no '=' or with more than one '=' are skipped by ReadConfig.
    /// </summary>
    private static readonly char[] Separators = new[] {'='};

    /// <summary>
    /// Keyed by the MapMarker scene name; Order follows the marker number, while Name is the level
    /// scene, which need not share it (Marker26 holds level37). Entries 17, 38 and 39 also name a
    /// comics scene.
    /// </summary>
    public static readonly Dictionary<string, LevelInfo> Markers= new Dictionary<string, LevelInfo>
    {
        {"Marker1", new LevelInfo(1, "level1",true)},
        {"Marker2", new LevelInfo(2, "level2",true)},
        {"Marker3", new LevelInfo(3, "level3",true)},
        {"Marker4", new LevelInfo(4, "level4",true)},
        {"Marker5", new LevelInfo(5, "level5",true)},
        {"Marker6", new LevelInfo(6, "level6",true)},
        {"Marker7", new LevelInfo(7, "level7",true)},
        {"Marker8", new LevelInfo(8, "level8",true)},
        {"Marker9", new LevelInfo(9, "level9",true)},
        {"Marker10", new LevelInfo(10, "level10",true)},
        {"Marker11", new LevelInfo(11, "level11",true)},
        {"Marker12", new LevelInfo(12, "level12",true)},
        {"Marker13", new LevelInfo(13, "level13",true)},
        {"Marker14", new LevelInfo(14, "level14",true)},
        {"Marker15", new LevelInfo(15, "level15",true)},

        {"Marker16", new LevelInfo(16, "level16",true)},
		
        {"Marker17", new LevelInfo(17, "level17",true,"Comics2")},

        {"Marker18", new LevelInfo(18, "level18",true)},
        {"Marker19", new LevelInfo(19, "level19",true)},
        {"Marker20", new LevelInfo(20, "level20",true)},
        {"Marker21", new LevelInfo(21, "level21",true)},
        {"Marker22", new LevelInfo(22, "level22",true)},
        {"Marker23", new LevelInfo(23, "level23",true)},
        {"Marker24", new LevelInfo(24, "level24",true)},
        {"Marker25", new LevelInfo(25, "level25",true)},
        {"Marker26", new LevelInfo(26, "level37",true)},
        {"Marker27", new LevelInfo(27, "level26",true)},
        {"Marker28", new LevelInfo(28, "level27",true)},
        {"Marker29", new LevelInfo(29, "level28",true)},
        {"Marker30", new LevelInfo(30, "level29",true)},
        {"Marker31", new LevelInfo(31, "level30",true)},
        {"Marker32", new LevelInfo(32, "level31",true)},
        {"Marker33", new LevelInfo(33, "level32",true)},
        {"Marker34", new LevelInfo(34, "level33",true)},
        {"Marker35", new LevelInfo(35, "level34",true)},
        {"Marker36", new LevelInfo(36, "level35",true)},
        {"Marker37", new LevelInfo(37, "level36",true)},
       
        {"Marker38", new LevelInfo(38, "level38",true,"Comics3")},
        {"Marker39", new LevelInfo(39, "level39",true,"Comics4")},

        {"Marker40", new LevelInfo(40, "level40",true)},
        {"Marker41", new LevelInfo(41, "level41",true)},
        {"Marker42", new LevelInfo(42, "level42",true)},
        {"Marker43", new LevelInfo(43, "level43",true)},
        {"Marker44", new LevelInfo(44, "level44",true)},
        {"Marker45", new LevelInfo(45, "level45",true)},
        {"Marker46", new LevelInfo(46, "level46",true)},
        {"Marker47", new LevelInfo(47, "level47",true)},
        {"Marker48", new LevelInfo(48, "level48",true)},
        {"Marker49", new LevelInfo(49, "level49",true)},
        {"Marker50", new LevelInfo(50, "level50",true)},
        {"Marker51", new LevelInfo(51, "level51",true)},
        {"Marker52", new LevelInfo(52, "level52",true)},
        {"Marker53", new LevelInfo(53, "level53",true)},
        {"Marker54", new LevelInfo(54, "level54",true)},
        {"Marker55", new LevelInfo(55, "level55",true)}
    };

    /// <summary>
    /// Static description of one marker entry; neither constructor sets Marker.
    /// </summary>
    public class LevelInfo
    {
        public int Order;
        public string Name;
        public bool IsActive;
        public MapMarker Marker;
        public string Comics;

        public LevelInfo(int order, string name, bool isActive)
        {
            Order = order;
            Name = name;
            IsActive = isActive;
        }

        /// <summary>
        /// Same as the three-argument form but also stores the comics scene name, which otherwise
        /// stays null.
        /// </summary>
        public LevelInfo(int order, string name, bool isActive, string comicsScene)
        {
            Order = order;
            Name = name;
            IsActive = isActive;
            Comics = comicsScene;
        }
    }

    /// <summary>
    /// Reads the whole config synchronously, ahead of Start on scene objects, so other scripts can
    /// query it in Start; DontDestroyOnLoad keeps the data across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;

        ReadConfigFile();
        ReadConfig();

        DisposeFiles();
    }

    private void Start()
    {
    }
    /// <summary>
    /// Releases the reader after parsing; nothing reads it again.
    /// </summary>
    private void DisposeFiles()
    {
        if (_textStream != null)
        {
            _textStream.Dispose();
            _textStream.Close();
        }
    }
    /// <summary>
    /// Tries config.txt in the folder above Application.dataPath first; any exception while opening
    /// it, such as a missing file, falls back to the bundled resource, read from its bytes as
    /// UTF-8.
    /// </summary>
    private void ReadConfigFile()
    {
        try
        {
            var path = Application.dataPath + "/../config.txt";
            _textStream = new StreamReader(path, System.Text.Encoding.UTF8);
            Logger.Log("= Get Config From External Path =" + path);
        }
        catch (System.Exception e)
        {
            Logger.Log(e);
            Logger.Log("= Get Config From Resources =");
            _configFile = (TextAsset) Resources.Load(ConfigFileResource);
            _textStream = new StreamReader(new MemoryStream(_configFile.bytes), System.Text.Encoding.UTF8);
        }
    }
    public static ConfigManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Returns null when no level line named this level.
    /// </summary>
    public LevelConfig GetLevel(string name)
    {
        LevelConfig level = null;
        _levels.TryGetValue(name, out level);

        return level;
    }
    /// <summary>
    /// Values are strings, except scale keys, which hold a Vector3; missing keys give null.
    /// </summary>
    public object GetGameParam(string key)
    {
        object val = null;
        _game.Parameters.TryGetValue(key, out val);

        return val;
    }

    /// <summary>
    /// Each non-comment line with exactly one '=' is matched on its prefix; a line with an unknown
    /// prefix is ignored.
    /// </summary>
    private void ReadConfig()
    {
        string line;
        while ((line = _textStream.ReadLine()) != null)
        {
            if (string.IsNullOrEmpty(line) || line.StartsWith(CommentKey))
            {
                continue;
            }
            var splited = line.Split(Separators);
            if (splited.Length != 2)
            {
                continue;
            }
            if (line.StartsWith(GameKey))
            {
                UpdateGameConfig(splited[0], splited[1]);
            }
            if (line.StartsWith(LevelKey))
            {
                // For 'level.3.time.gold=45.5', splited[0] is 'level.3.time.gold' and the name is
                // 'level3'; a bare key such as 'level' yields an empty name, which is still
                // registered.
                var levelName = GetLevelName(splited[0]);
                var level = GetLevel(levelName);
                // The level is created on its first line, so later lines for the same level add to
                // it.
                if (level == null)
                {
                    level = new LevelConfig();
                    level.Name = levelName;
                    _levels.Add(levelName, level);
                }
                FillLevelConfig(level, splited[0], splited[1]);
            }
            if (line.StartsWith(ActionsKey))
            {
                UpdateActionConfig(splited[0], splited[1]);
            }
        }
        Logger.Log("= Read Config =");
    }

    /// <summary>
    /// Acts only on keys with at least four segments: main.&lt;type&gt; adds an integer amount, and
    /// time.gold or time.silver sets a float parsed with invariant culture; other keys are ignored.
    /// In the earlier example, 45.5 becomes GoldTime. The key is not trimmed, so a space before '='
    /// leaves 'gold ' unmatched.
    /// </summary>
    static void FillLevelConfig(LevelConfig config, string key, string value)
    {
        if (!key.StartsWith(LevelKey))
        {
            return;
        }
        var splited = key.Split(LevelNameSeparators);
        if (splited.Length < 3)
        {
            return;
        }
        if (splited[2].Equals(MainBuildingKey) && splited.Length > 3)
        {
            // Type name parsing ignores case; an unknown name, or a type repeated for the same
            // level, throws.
            var resType = (ResourceManager.ResourceType) System.Enum.Parse(typeof (ResourceManager.ResourceType), splited[3], true);
            config.MainBuildingResources.Add(resType, int.Parse(value));
            return;
        }
        if (splited[2].Equals(TimeKey) && splited.Length > 3)
        {
            if (splited[3].Equals(TimeGoldKey))
            {
                config.GoldTime = float.Parse(value, CultureInfo.InvariantCulture);
            }
            if (splited[3].Equals(TimeSilverKey))
            {
                config.SilverTime = float.Parse(value, CultureInfo.InvariantCulture);
            }
            return;
        }
    }

    private void UpdateGameConfig(string key, string value)
    {
        // Scale values need at least three comma parts, so '1,2,0.5' becomes Vector3(1, 2, 0.5),
        // and fewer parts store nothing. Unlike other keys, the scale key is stored untrimmed.
        if (key.StartsWith(GameKey + "." + ScaleKey))
        {
            var splited = value.Split(VectorSeparators);
            if (splited.Length > 2)
            {
                _game.Parameters.Add(key, new Vector3(float.Parse(splited[0], CultureInfo.InvariantCulture), float.Parse(splited[1], CultureInfo.InvariantCulture), float.Parse(splited[2], CultureInfo.InvariantCulture)));
            }
            return;
        }
        // Other keys and values are stored trimmed as strings; a repeated key makes Dictionary.Add
        // throw.
        _game.Parameters.Add(key.Trim(), value.Trim());
    }

    /// <summary>
    /// Repeated lines with the same action key add to one config, and each resource type in them
    /// must be new to that config.
    /// </summary>
    private void UpdateActionConfig(string key, string value)
    {
        ActionsConfig config = null;
        _actions.TryGetValue(key, out config);

        if (config == null)
        {
            config = new ActionsConfig();
            _actions.Add(key, config);
        }
        var resListStr = value.Split(ResourceRequreSeparators);
        // Steps by two over name/amount items; an odd item count makes i + 1 run past the array
        // and throw.
        for (var i = 0; i < resListStr.Length; i += 2)
        {
            var resKeyStr = resListStr[i].Trim();
            var resVleStr = resListStr[i + 1].Trim();
            var resTypeKey = (ResourceManager.ResourceType) System.Enum.Parse(typeof (ResourceManager.ResourceType), resKeyStr, true);
            config.ResourceTypeAndAmount.Add(resTypeKey, int.Parse(resVleStr));
        }
    }

    /// <summary>
    /// Joins the first two dot segments without the dot, so 'level.12.main.x' gives 'level12';
    /// returns empty when the prefix or the second segment is missing.
    /// </summary>
    static string GetLevelName(string line)
    {
        if (!line.StartsWith(LevelKey))
        {
            return string.Empty;
        }
        var splited = line.Split(LevelNameSeparators);
        if (splited.Length < 2)
        {
            return string.Empty;
        }
        return splited[0] + splited[1];
    }

    /// <summary>
    /// Debug dump; levels print through LevelConfig.ToString.
    /// </summary>
    public void Print()
    {
        Logger.Log(" = Game =");
        foreach (var keyVal in _game.Parameters)
        {
            Logger.Log("key=" + keyVal.Key + " val=" + keyVal.Value);
        }
        Logger.Log(" = Levels =");
        foreach (var keyVal in _levels)
        {
            Logger.Log("key=" + keyVal.Key + " val=" + keyVal.Value);
        }
    }

    /// <summary>
    /// Missing keys give -1; the stored value must be a string, so the Vector3 of a scale key makes
    /// the cast throw.
    /// </summary>
    public float GetFloatGameParam(string key)
    {
        var val = GetGameParam(key);
        return val != null ? float.Parse((string) val, CultureInfo.InvariantCulture) : -1;
    }
    public float GetFloatGameParam(string key, float def)
    {
        var val = GetGameParam(key);
        return val != null ? float.Parse((string) val, CultureInfo.InvariantCulture) : def;
    }
    /// <summary>
    /// Missing keys give Vector3.one; the value must be the Vector3 of a scale key, or the cast
    /// throws.
    /// </summary>
    public Vector3 GetVector3GameParam(string key)
    {
        var val = GetGameParam(key);
        return val != null ? (Vector3) val : Vector3.one;
    }
    public Vector3 GetVector3GameParam(string key, Vector3 def)
    {
        var val = GetGameParam(key);
        return val != null ? (Vector3) val : def;
    }
    public Dictionary<ResourceManager.ResourceType, int> GetActionConfig(string key)
    {
        ActionsConfig config = null;
        _actions.TryGetValue(key, out config);

        return config != null ? config.ResourceTypeAndAmount : null;
    }

    /// <summary>
    /// Logs the lookup first, then returns null for a missing key.
    /// </summary>
    public string GetString(string key)
    {
        Logger.Log("Key="+key+" val= "+GetGameParam(key));
        return (string) GetGameParam(key);
    }

    /// <summary>
    /// Missing or empty values give false; otherwise bool.Parse accepts 'true' or 'false' in any
    /// case and throws on other text.
    /// </summary>
    public bool GetBool(string key)
    {
        var val = (string) GetGameParam(key);
        if (string.IsNullOrEmpty(val))
        {
            return false;
        }
        return bool.Parse(val);
    }

    /// <summary>
    /// Searches Markers linearly by scene name and returns 'level' plus the marker order, so
    /// 'level37' gives 'level26' through Marker26. Unknown names give an empty string.
    /// </summary>
    public static string GetSceneNameWithOrderByLevelName(string loadedLevelName)
    {
        foreach (var kvPair in Markers)
        {
            if (kvPair.Value.Name.Equals(loadedLevelName))
            {
                return LevelKey + kvPair.Value.Order;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Looks up the marker's SceneName and returns null when it is absent.
    /// </summary>
    public static LevelInfo GetLevelInfo(MapMarker marker)
    {
        LevelInfo info;
        Markers.TryGetValue(marker.SceneName, out info);
        return info;
    }

    /// <summary>
    /// Localizes 'level&lt;order&gt;.title', so Marker26 gives the key 'level26.title'; an unknown
    /// marker gives an empty string.
    /// </summary>
    public static string GetScneneNameWithOrder(MapMarker marker)
    {
        var info = GetLevelInfo(marker);
        return info == null ? string.Empty : LocalizationManager.GetInstance().Get(LevelKey + info.Order + ".title");
    }

    /// <summary>
    /// Builds the same title key from a level scene name but does not localize it; an unknown name
    /// yields just '.title'.
    /// </summary>
    public static string GetLevelTitle(string loadedLevelName)
    {
        var levelNameWithOrder = GetSceneNameWithOrderByLevelName(loadedLevelName);
        string locConfigKey = levelNameWithOrder + ".title";
        return locConfigKey;
    }
}
