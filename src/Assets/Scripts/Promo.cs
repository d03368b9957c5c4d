using UnityEngine;
using GooglePlayGames;

public class Promo : MonoBehaviour {

	// game service window: sign in if needed, then show the top players
	public void Open () {
		if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
			PlayGamesPlatform.Instance.Authenticate((bool success) => {
				if(success) {
					PlayGamesPlatform.Instance.ShowLeaderboardUI();
				}
			});
		} else {
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
	}

	public void SignOut () {
		PlayGamesPlatform.Instance.SignOut();
	}
}
