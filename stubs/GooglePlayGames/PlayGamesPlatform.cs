// Stand-in for the Google Play Games plug-in (a sign-in service): it signs in a local player, with no
// account and no network, and writes a line where the service would show its leaderboard.
using System;

namespace GooglePlayGames {

	public class PlayGamesPlatform {
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		bool signedIn;

		public bool IsAuthenticated () { return signedIn; }
		public void Authenticate (Action<bool> callback) {
			signedIn = true;
			callback(true);
		}
		public void ShowLeaderboardUI () {
			Console.WriteLine("Game service: the leaderboard of the top players (stand-in, no scores)");
		}
		public void SignOut () { signedIn = false; }
	}
}
