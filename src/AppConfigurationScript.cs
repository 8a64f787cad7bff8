using UnityEngine;

/// <summary>
/// Fixed settings of the app: store product ids, the level that shows the hint tutorial, tile number
/// sizes per difficulty and when the moves and time counters warn.
/// </summary>
public class AppConfigurationScript {
	public const string IN_APP__MEDIUM_LEVEL = "sp_medium_level";
	public const string IN_APP__HARD_LEVEL = "sp_hard_level";
	public const string IN_APP__EXTREME_LEVEL = "sp_extreme_level";
	public const string IN_APP__REMOVE_ADS = "sp_remove_ads";
	public const string IN_APP__EXTRA_TIME = "sp_extra_time";
	public const string IN_APP__EXTRA_MOVES = "sp_extra_moves";
	public const string IN_APP__SMALL_ENERGY_PACK = "sp_small_energy_pack";
	public const string IN_APP__MEDIUM_ENERGY_PACK = "sp_medium_energy_pack";
	public const string IN_APP__HUGE_ENERGY_PACK = "sp_huge_energy_pack";

	public const int LEVEL_TO_SHOW_HINT = 2;

	/// <summary>
	/// Indexed by difficulty; bigger boards have smaller tiles and smaller numbers.
	/// </summary>
	public static int[] numbersFontSize = {60, 50, 40, 30};

	public const int MOVES_FOR_WARNING = 5;
	public const int MOVES_FOR_PRE_WARNING = 10;
	public const int SECONDS_FOR_WARNING = 5;
	public const int SECONDS_FOR_PRE_WARNING = 10;

	public static Color MOVES_WARNING_COLOR = Color.red;
	public static Color MOVES_PRE_WARNING_COLOR = Color.yellow;
	public static Color TIMER_WARNING_COLOR = Color.red;
	public static Color TIMER_PRE_WARNING_COLOR = Color.yellow;
}
