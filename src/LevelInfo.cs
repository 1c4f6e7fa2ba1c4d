/*
 * Holds one level's name and best time as XML attributes.
 */
#region

using System.Xml.Serialization;

#endregion

[XmlRoot("LevelInfo")]
public class LevelInfo
{
    [XmlAttribute("levelName")] public string LevelName;

    [XmlAttribute("bestTime")] public float BestTime=-1f;

}
