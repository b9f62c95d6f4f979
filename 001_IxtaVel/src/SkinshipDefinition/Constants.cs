/*
 * Holds the data file paths, prefab and effect folders, and timing limits in seconds for the
 * touch-interaction mode.
 */
using UnityEngine;

namespace SkinshipDefinition {
	public class Constants {
		public const string BASIC_PATH = "Scenario/Skinship/skinship_basic.bin";
		/// <summary>
		/// {0:d2} pads the index to two digits, so 3 gives "skinship_reaction_03.bin".
		/// </summary>
		public const string REACTION_PATH = "Scenario/Skinship/skinship_reaction_{0:d2}.bin";
		public const string REACH_PATTERN_PATH = "Scenario/Skinship/skinship_reach_pattern.bin";
		public const string ODDS_PATH = "Scenario/Skinship/skinship_odds_{0:d2}.bin";
		public const string PREFAB_PATH = "Scenario/Prefabs/";
		public const string EFFECT_PATH = "Effects/";

		public const float TOUCH_VOICE_INTERVAL = 3.0f;
		public const float REACH_TOUCH_TIME_LIMIT = 10.0f;
	}

}
