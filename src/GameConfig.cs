/*
 * Keyed bag of game settings, filled by ConfigManager's line parser.
 */
using System.Collections.Generic;

public class GameConfig
{
	public Dictionary<string, object> Parameters = new Dictionary<string, object>();

	public GameConfig()
	{
		
	}
}
