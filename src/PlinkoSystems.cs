/// <summary>
/// System identifiers numbered from 33, with MAX_SYSTEMS one past the last entry.
/// </summary>
public class PlinkoSystems {
    public enum Systems {
		PLINKO_SERVER = 33,
		RATE_APP_MANAGER = 34,
		GAME_SETTINGS = 35,
		
		MAX_SYSTEMS = 36
	}
}
