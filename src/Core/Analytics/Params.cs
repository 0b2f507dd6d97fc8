/*
 * Holds analytics parameter names as string constants, so code that reports events can share one
 * key for each value instead of repeating literals. Nothing here reads or sends them.
 */
namespace Core.Analytics
{
	/// <summary>
	/// These are const fields, so their strings are compiled into every caller, and changing a
	/// value means rebuilding each assembly that uses it. The string, not the field name, is the
	/// key that gets reported.
	/// </summary>
	public class Params
	{
		/// <summary>
		/// Every value is lowercase snake_case, and several differ from their field names. For
		/// example, BLOCKS_TOTAL_VALUE is total_block_value.
		/// </summary>
		public const string BALLS = "balls";
		public const string CANNON_ID = "cannon_id";
		public const string BALL_ID = "ball_id";
		public const string BACKGROUND_ID = "background_id";

		public const string BLOCKS_REMAINING = "blocks_remaining";
		public const string BLOCKS_TOTAL_VALUE = "total_block_value";
		public const string BLOCKS_AVG_VALUE = "avg_block_value";
		public const string LEVEL_REACHED = "level_reached";

		public const string POWER_UPS_USED = "powerups_used";
		public const string COMPETITION_ID = "competition_id";
		public const string TEAM_ID = "team_id";
		public const string SESSIONS = "sessions";
		public const string TENS_MADE = "tens_made";
		public const string UNDOS_USED = "undos_used";
		public const string SHUFFLES_USED = "shuffles_used";
		public const string BOMB_USED = "bomb_used";
		public const string COMBOS_DONE = "combos_done";
		public const string MULTILINE_DONE = "multiline_done";
		public const string CLEARS_DONE = "clears_done";
		public const string SCORE = "score";
		public const string LEVEL_ID = "level_id";
		public const string LEVEL_NUMBER = "level_number";
		public const string TIME_STARTED = "time_started";
		public const string REASON = "reason";
		public const string LOCATION = "location";
		public const string MESSAGE = "message";
		public const string DICE = "dice";
		public const string DICE_ID = "dice_id";
		public const string MULTIPLIER = "multiplier";
		public const string AMOUNT = "amount";
		public const string COUNT = "count";
		public const string PRODUCT_ID = "product_id";
		public const string COST = "cost";
		public const string CHOICE = "choice";
		public const string METHOD = "method";
		public const string COIN_AMOUNT = "coin_amount";
		public const string COIN_BONUS = "coin_bonus";
		public const string ROTATES_USED = "rotates_used";
		public const string DAYS_REMAINING = "days_remaining";
		public const string ID = "id";
		public const string CAUSE = "cause";
		public const string ENABLED = "enabled";
		public const string NAME = "name";
		public const string STARS = "stars";
		public const string HIGH_STARS = "high_stars";
		/// <summary>
		/// The daily spin keys are the plain words bonus and day. Their field names carry the
		/// DAILY_SPIN prefix, but the reported strings do not.
		/// </summary>
		public const string DAILY_SPIN_BONUS = "bonus";
		public const string DAILY_SPIN_DAY = "day";
		public const string PRODUCT_CODE = "product_code";
		public const string PURCHASE_ID = "purchase_id";
		/// <summary>
		/// Nothing here fixes the type of the value sent under a key. IS_CASH_SPEND and
		/// COST_VALUE_USD are only names, and the caller decides what value goes with them.
		/// </summary>
		public const string IS_CASH_SPEND = "is_cash_spend";
		public const string COST_CODE = "cost_code";
		public const string COST_TYPE = "cost_type";
		public const string COST_VALUE = "cost_value";
		public const string COST_VALUE_USD = "cost_value_usd";
		public const string PRODUCT_ID_NEW = "product_id_new";
		public const string PRODUCT_ID_OLD = "product_id_old";
		public const string EQUIP = "equip";
		public const string XP_LEVEL = "xp_level";
		public const string CAR_TYPE = "car_type";
		public const string XP_AWARDED = "xp_awarded";
		public const string STATUS = "status";
		public const string NUM_LAPS = "num_laps";
		public const string LAST_LAP = "last_lap";
		public const string LAST_CHANCE_USED = "last_chance_used";
		public const string SKIP_LEVEL_USED = "skip_level_used";
		public const string HINT_USED = "hint_used";
		public const string NEXT_OPTION = "next_option";
		/// <summary>
		/// TIME, TIME_SPENT, TIME_STARTED and CURRENT_TIME are four distinct strings, so each names
		/// a separate parameter.
		/// </summary>
		public const string SPEED = "speed";
		public const string TIME_SPENT = "time_spent";
		public const string TIME = "time";
		public const string CURRENT_TIME = "current_time";
	}
}
