/*
 * Per-level settings parsed from config lines: gold and silver times plus main-building resource
 * amounts keyed by type.
 */
using System.Collections.Generic;

public class LevelConfig
{
	public string 										Name;
    public float GoldTime;
    public float SilverTime;
    public Dictionary<ResourceManager.ResourceType, int> MainBuildingResources =
		new Dictionary<ResourceManager.ResourceType, int>();

	public LevelConfig()
	{

	}
	
	/// <summary>
	/// Lists the name, then one type=amount line per resource; the times are not included.
	/// </summary>
	public override string ToString()
	{
		var result = string.Empty;
		result += "Name: "+Name+"\n";

        foreach (var keyVal in MainBuildingResources)
        {
            result += keyVal.Key + "=" + keyVal.Value + "\n";
        }

        return result;
    }
}
