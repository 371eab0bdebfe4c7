/*
 * Keeps a sign-in flag set by the result of Social.localUser.Authenticate. While the flag is true,
 * handmade progress goes to an achievement as the share of levels reached, and infinity levels go
 * to a leaderboard as scores; both report methods return at once otherwise.
 */
using UnityEngine;

namespace Ixritra.Controller {
	/// <summary>
	/// Reports the player's progress to the social platform while signed in.
	/// </summary>
	public static class SocialManager {
		const string HANDMADE_ACHIEVEMENT = "HANDMADE_LEVELS";
		const string INFINITY_LEADERBOARD = "INFINITY_LEVEL";

		static LevelManager levelManager;
		static bool signedIn;

		public static void Connect(LevelManager manager) {
			levelManager = manager;
			Connect();
		}

		public static void Connect() {
			Social.localUser.Authenticate((success) => {
				signedIn = success;
				// The manager is stored only by Connect(manager), so the parameterless call
				// reports progress only if a manager was given before; Disconnect keeps it.
				if (signedIn && levelManager != null) ProccessAchievements(levelManager);
			});
		}

		public static void Disconnect() {
			signedIn = false;
		}

		public static void ProccessAchievements(LevelManager levelManager) {
			if (!signedIn) return;
			// Multiplying by 100.0 first keeps the math in double: max level 1 of 3 handmade
			// levels gives 33.33.
			double progress = 100.0 * levelManager.GetMaxLevel(LevelMode.HANDMADE) / levelManager.HandmadeLevelCount();
			Social.ReportProgress(HANDMADE_ACHIEVEMENT, progress, (success) => { });
		}

		public static void ReportInfinityLevelPlayed(LevelManager levelManager) {
			if (!signedIn || levelManager.GetLevelMode() != LevelMode.INFINITY) return;
			Social.ReportScore(levelManager.currentLevel.index, INFINITY_LEADERBOARD, (success) => { });
		}
	}
}
