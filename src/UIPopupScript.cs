/*
 * Offline earnings popup. ShowPopop shows the stored offlineCollectValue and sets up two buttons,
 * and both buttons end in Collect. Collect pays that value times 1 or 2 into the score, zeroes it,
 * saves and closes. Without no-ads, plain collect first shows an ad and pays from its callback,
 * and x2 needs an available rewarded ad. The collectClicked flag is reset on each show and keeps a
 * repeated click from paying twice while an ad is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupScript : MonoBehaviour {
	public static bool showed = false;

	public Text textTitle;
	public Text textValue;
	public Button buttonCollect;
	public Button buttonCollectX2;
	public GameObject adsIcon;

	/// <summary>
	/// Set before any ad opens, so taps made during the ad are ignored rather than starting a
	/// second payout.
	/// </summary>
	private bool collectClicked;

	public void ShowPopop() {
		gameObject.SetActive(true);
		showed = true;
		collectClicked = false;

		textTitle.text = GameSettings.instance.GetMessage("offline_title");
		textValue.text = UITools.NumberToText(GameState.instance.storage.offlineCollectValue);
		buttonCollect.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("offline_collect");
		buttonCollectX2.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("offline_collectx2");

		// Without ads the x2 button pays at once; otherwise it waits for a loaded rewarded ad.
		if (GameState.instance.storage.noAdsEnabled) {
			adsIcon.SetActive(false);
			buttonCollectX2.interactable = true;
		} else {
			adsIcon.SetActive(true);
			buttonCollectX2.interactable = AdsManager.IsAvailable(GameSettings.instance.ads_settings.offline_collectx2_ads);
			AdsManager.LoadReady(GameSettings.instance.ads_settings.offline_collectx2_ads, () => {
				buttonCollectX2.interactable = true;
			});
		}

		GetComponent<Animator>().Play("Enter");
	}

	public void ClickCollect() {
		if (collectClicked) {
			return;
		}
		collectClicked = true;

		if (GameState.instance.storage.noAdsEnabled) {
			Collect(1);
		} else {
			AdsManager.Show(GameSettings.instance.ads_settings.offline_collect_ads, "offline_collect", () => {
				Collect(1);
			});
		}
	}

	public void ClickCollectX2() {
		if (collectClicked) {
			return;
		}

		if (GameState.instance.storage.noAdsEnabled) {
			collectClicked = true;
			Collect(2);
		} else if (AdsManager.IsAvailable(GameSettings.instance.ads_settings.offline_collectx2_ads)) {
			collectClicked = true;
			// An unfinished rewarded ad pays nothing and leaves both buttons to choose again.
			AdsManager.Show(GameSettings.instance.ads_settings.offline_collectx2_ads, "offline_collectx2", () => {
				Collect(2);
			}, () => {
				collectClicked = false;
			});
		}
	}

	private void Collect(int multiplier) {
		// Example: 1500 stored with multiplier 2 pays 3000; the stored value is zeroed before the
		// score is added, so the same earnings can't be collected again.
		BigInteger amount = GameState.instance.storage.offlineCollectValue * multiplier;
		GameState.instance.storage.offlineCollectValue = 0;
		GameState.AddNonLevelScore(amount);
		GameState.instance.storage.Save();

		// The event name tells the two paths apart; any multiplier above 1 is logged as x2.
		GameEvent collectEvent = new GameEvent(multiplier > 1 ? "offline_collectx2" : "offline_collect");
		collectEvent.score = amount.ToString();
		collectEvent.Commit();

		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundCoinsCollect);
		Close();
	}

	/// <summary>
	/// Only Collect calls this, so the daily bonus check runs only after a payout.
	/// </summary>
	private void Close() {
		gameObject.SetActive(false);
		showed = false;
		GameState.instance.CalcDailyBonus();
	}
}
