/*
 * Groups achievement and leaderboard identifier strings as public constants in one static class.
 */
namespace Scripts.Services
{
	/// <summary>
	/// Holds only const fields, so nothing ever instantiates it; each value is copied into the
	/// calling code at compile time, so changing a string requires rebuilding those callers.
	/// </summary>
	public static class GPGSIds
	{
		public const string achievement_200_stars = "ACHIEVEMENT_200_STARS_ID";
		public const string achievement_100_stars = "ACHIEVEMENT_100_STARS_ID";
		public const string achievement_50_stars = "ACHIEVEMENT_50_STARS_ID";
		public const string achievement_7x7_master = "ACHIEVEMENT_7X7_MASTER_ID";
		public const string achievement_6x6_master = "ACHIEVEMENT_6X6_MASTER_ID";
		public const string achievement_5x5_master = "ACHIEVEMENT_5X5_MASTER_ID";
		public const string achievement_basics = "ACHIEVEMENT_BASICS_ID";
		public const string achievement_who_made_this = "ACHIEVEMENT_WHO_MADE_THIS_ID";
		public const string achievement_social = "ACHIEVEMENT_SOCIAL_ID";
		public const string achievement_fan = "ACHIEVEMENT_FAN_ID";
		public const string achievement_free_hint = "ACHIEVEMENT_FREE_HINT_ID";
		public const string achievement_10_hint = "ACHIEVEMENT_10_HINT_ID";
		public const string achievement_30_hints = "ACHIEVEMENT_30_HINTS_ID";

		/// <summary>
		/// This is the only leaderboard identifier here; every other field is an achievement
		/// identifier.
		/// </summary>
		public const string leaderboard_stars = "LEADERBOARD_STARS_ID";
	}
}
