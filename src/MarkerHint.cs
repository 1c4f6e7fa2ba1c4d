using UnityEngine;

/// <summary>
/// The record a map marker's hint shows: the current profile's best time on the marker's level and
/// the medal that time earns.
/// </summary>
public class MarkerHint : MonoBehaviour
{
    public enum MedalType
    {
        NONE, GOLD, SILVER, BRONZE
    }

    /// <summary>
    /// -1 while the level has no recorded time.
    /// </summary>
    public float bestTime = -1;

    public MedalType medal = MedalType.NONE;

    /// <summary>
    /// Reads the record once, when the marker first shows. A stored time of 0 or less counts as no
    /// record, as in ProfileSystem.SaveProgress.
    /// </summary>
    private void Start()
    {
        // The hint's title: the level's name by its place on the map.
        BaseBehaviour.GetBaseBehaviour(gameObject).description = ConfigManager.GetScneneNameWithOrder(GetComponent<MapMarker>());
        ConfigManager.LevelInfo level = ConfigManager.GetLevelInfo(GetComponent<MapMarker>());
        Profile profile = ProfileSystem.GetInstance().GetCurrentProfile();
        if (level == null || profile == null)
        {
            return;
        }

        LevelInfo saved = profile.GetLevelInfo(level.Name);
        if (saved == null || saved.BestTime <= 0)
        {
            return;
        }

        bestTime = saved.BestTime;
        medal = GetMedal(level.Name, bestTime);
    }

    /// <summary>
    /// Gold up to the level's gold time, silver up to its silver time, bronze after that; without a
    /// level config the times are 250 and 400, as in ActionMenu.
    /// </summary>
    private static MedalType GetMedal(string levelName, float time)
    {
        float goldTime = 250;
        float silverTime = 400;
        LevelConfig config = ConfigManager.GetInstance().GetLevel(levelName);
        if (config != null)
        {
            goldTime = config.GoldTime;
            silverTime = config.SilverTime;
        }

        if (time <= goldTime)
        {
            return MedalType.GOLD;
        }
        if (time <= silverTime)
        {
            return MedalType.SILVER;
        }
        return MedalType.BRONZE;
    }
}
