// Stands in for Google Play Games (GooglePlayGames.PlayGamesPlatform) and Unity's Social API (UnityEngine.Social,
// UnityEngine.SocialPlatforms.ILocalUser) as Main, TopListPanel, ResultWindow and AchievementsManager call them:
// sign-in succeeds for the stand-in user (StandInUser.cs); the leaderboard and achievement screens, score and
// achievement reports are logged, and reports succeed.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void Activate()
		{
			UnityEngine.Debug.Log("Google Play Games: activated");
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Google Play Games: signed in as " + StandInUser.Name + " (" + StandInUser.Id + ")");
				callback(true);
			}
		}

		static ILocalUser user;   // made on first use: a reset of the statics signs the user out

		public static ILocalUser localUser { get { return user ?? (user = new LocalUser()); } }

		public static void ShowLeaderboardUI() { Debug.Log("Google Play Games: leaderboard shown"); }

		public static void ShowAchievementsUI() { Debug.Log("Google Play Games: achievements shown"); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Google Play Games: score " + score + " reported to " + board);
			if (callback != null) callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Google Play Games: achievement " + achievementID + " at " + progress + "%");
			if (callback != null) callback(true);
		}
	}
}
