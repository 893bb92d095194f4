/*
 * Runs the chest bonus popup shown after a level. Show loads the level config, sets the texts and
 * a random chest sprite pair, and decides whether the double-collect button needs an ad. With
 * no-ads or an ad type of "none", the button is enabled without its icon; otherwise it follows ad
 * availability and the skip delay gets the configured amount. EnterAnimationEnds and
 * ChestAnimationEnds have no caller in this class. The first plays the chest state, after a
 * level_complete ad when ads apply. The second waits for the double-collect ad to load and
 * schedules the skip button. There are three ways out: collect with an ad, collect coins directly,
 * or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelBonusPopup : MonoBehaviour {
	public static bool showed = false;

	public GameObject rewardShield;
	public GameObject buttonSkip;
	public GameObject buttonCollect;
	public GameObject buttonCollectCoins;
	public GameObject textReward;
	public GameObject textAmount;
	public GameObject chest;
	public GameObject chestTop;
	public GameObject chestBottom;
	public GameObject chestBg;
	public GameObject chestPrize;
	public ParticleSystem prizeParticles;
	/// <summary>
	/// Stored as top/bottom pairs: index 2n is a lid and 2n + 1 its base.
	/// </summary>
	public Sprite[] chestSprites;

	private LevelSettings levelConfig;

	private Color fadeBgColor = GameConstants.backgroundColorAlpha;
	/// <summary>
	/// A value of -1 means the SkipEnabled animation is never scheduled; otherwise it is the delay
	/// in seconds before it plays.
	/// </summary>
	private float skipButtonDelay;
	private bool collectCoinsClicked;
	private bool collectClicked;

	/// <summary>
	/// The id of the pending skip tween, cancelled in Show so a call left from an earlier showing
	/// cannot fire.
	/// </summary>
	private int skipButtonDelayTween;

	public void Show(int level) {
		gameObject.SetActive(true);
		showed = true;
		collectClicked = false;
		collectCoinsClicked = false;
		levelConfig = GameState.instance.world.GetLevel(level);
		// Resetting to 0 makes the configured delay add to zero each time, e.g. a delay of 3
		// always gives 3, not 6 on the second showing.
		skipButtonDelay = 0;
		LeanTween.cancel(skipButtonDelayTween);

		buttonSkip.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("level_bonus_collect");
    		buttonCollect.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("level_bonus_collect2");
    		buttonCollectCoins.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("level_bonus_collect3");
		textAmount.GetComponent<Text>().text = UITools.NumberToText(levelConfig.Bonus());
		textReward.GetComponent<Text>().text = GameSettings.instance.GetMessage("level_bonus_reward");

		// Range with int bounds excludes the maximum, so chestPair is 1 or 2 and sprite pairs 2-3 or
		// 4-5 are used; pair 0-1 is never picked.
		int chestPair = UnityEngine.Random.Range(1, 3);
		chestTop.GetComponent<Image>().sprite = chestSprites[chestPair * 2];
		chestBottom.GetComponent<Image>().sprite = chestSprites[chestPair * 2 + 1];

		// The "none" check reads offline_collectx2_ads, the same ad type used for the availability
		// check and for ClickCollect.
		if (GameState.instance.storage.noAdsEnabled || GameSettings.instance.ads_settings.offline_collectx2_ads == "none") {
			ShowAdsIcon(false);
			buttonCollect.GetComponent<Button>().interactable = true;
			skipButtonDelay = -1;
		} else {
			ShowAdsIcon();
			// When the ad is unavailable, skipButtonDelay stays 0, so ChestAnimationEnds schedules
			// the skip animation with no wait.
			if (!AdsManager.IsAvailable(GameSettings.instance.ads_settings.offline_collectx2_ads)) {
				GameEvent.DefaultCommit("ads_unavailable_level_bonus", string.Empty);
				buttonCollect.GetComponent<Button>().interactable = false;
			} else {
				GameEvent.DefaultCommit("ads_available_level_bonus", string.Empty);
				skipButtonDelay += GameSettings.instance.ads_settings.level_skip_button_delay;
				buttonCollect.GetComponent<Button>().interactable = true;
			}
		}
	}

	// animation refs
	public void ChestAnimationEnds() {
		// This only checks no-ads. With an ad type of "none", LoadReady is still called, but
		// skipButtonDelay is -1, so no skip animation is scheduled.
		if (!GameState.instance.storage.noAdsEnabled) {
			// When the ad becomes ready, the collect button is re-enabled, even if Show disabled
			// it, and shakes to draw attention.
			AdsManager.LoadReady(GameSettings.instance.ads_settings.offline_collectx2_ads, () => {
				buttonCollect.GetComponent<Button>().interactable = true;
				GetComponent<Animator>().Play("CollectShake");
			});
			if (skipButtonDelay >= 0) {
				skipButtonDelayTween = LeanTween.delayedCall(skipButtonDelay, () => {
					GetComponent<Animator>().Play("SkipEnabled");
				}).id;
			} 
		}
	}

	public void EnterAnimationEnds() {
		if (GameState.instance.storage.noAdsEnabled || GameSettings.instance.ads_settings.level_complete == "none") { 
			// Layer -1 with normalized time 9/28 (about 0.32) starts the Chest state part-way in
			// instead of from its first frame.
			GetComponent<Animator>().Play("Chest", -1, 9f / 28);
		} else {
			Debug.Log("level_complete ads");
			AdsManager.Show(GameSettings.instance.ads_settings.level_complete, "level_complete", () => {
				GetComponent<Animator>().Play("Chest");
			});
		}
	}

	/// <summary>
	/// Child Image 1 is the ad icon, because index 0 is the button's own Image. The label's right
	/// edge moves in 80 units when the icon shows and back to 0 when it is hidden.
	/// </summary>
	private void ShowAdsIcon(bool show = true) {
		if (!show) {
			buttonCollect.GetComponentsInChildren<Image>()[1].enabled = false;
			buttonCollect.GetComponentInChildren<Text>().GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);	
		} else {
			buttonCollect.GetComponentsInChildren<Image>()[1].enabled = true;
			buttonCollect.GetComponentInChildren<Text>().GetComponent<RectTransform>().offsetMax = new Vector2(-80, 0f);	
		}
	}

	public void ClickSkip() {
		GameEvent skipEvent = new GameEvent("level_bonus_skip");
		skipEvent.level = levelConfig.id;
		skipEvent.Commit();

		if (GameState.instance.storage.noAdsEnabled) {
			Hide();
		} else {
			// Both callbacks hide the popup, so it closes however the ad ends.
			AdsManager.Show(GameSettings.instance.ads_settings.level_bonus_ads, "level_bonus_ads", () => { 
				Hide();
			}, () => {
				Hide();
			});
		}
	}

	public void ClickCollectCoins() {
		// This guard stops repeated taps from adding the bonus twice; only Show resets it.
		if (collectCoinsClicked) {
			return; 
		}
		collectCoinsClicked = true;
		float delayHide = 2.5f;

		prizeParticles.transform.localPosition = new Vector2(0, -54f);
		prizeParticles.Play();

		BigInteger amount = levelConfig.Bonus();
		// The bonus is added before any ad, so the score is granted however the ad ends.
		GameState.AddNonLevelScore(amount);

		GameEvent collectEvent = new GameEvent("level_bonus_collect");
		collectEvent.score = amount.ToString();
		collectEvent.level = levelConfig.id;
		collectEvent.Commit();

		if (GameState.instance.storage.noAdsEnabled) {
			OnAnimationCoinsCollect();
			LeanTween.delayedCall(delayHide, () => {
				Hide();
			});
		} else {
			// Both callbacks play the coin sound and hide the popup 2.5 s later.
			AdsManager.Show(GameSettings.instance.ads_settings.level_bonus_close_ads, "level_bonus_close_ads", () => {
				OnAnimationCoinsCollect();
				LeanTween.delayedCall(delayHide, () => {
					Hide();
				});
			}, () => {
				OnAnimationCoinsCollect();
				LeanTween.delayedCall(delayHide, () => { 
					Hide();
				});
			});
		}
	}

	public void ClickCollect() {
		if (collectClicked) {
			return;
		}
		collectClicked = true;

		if (GameState.instance.storage.noAdsEnabled) {
			ClickCollectDone();
		} else {
			// If the ad is unavailable, nothing else runs. Because collectClicked stays set, later
			// taps do nothing until the next Show.
			if (AdsManager.IsAvailable(GameSettings.instance.ads_settings.offline_collectx2_ads)) {
				AdsManager.Show(GameSettings.instance.ads_settings.offline_collectx2_ads, "level_bonus_collectx2", () => {
					ClickCollectDone();
				}, () => {
					// The second callback falls back to the skip path, which shows the
					// level_bonus_ads ad and then hides the popup.
					ClickSkip();
				});
			}
		}
	}

	private void Hide() {
		gameObject.SetActive(false);
		showed = false;
	}

	public void ClickCollectDone() {
		// This only starts the Collect animation state; the method adds no score itself.
		GetComponent<Animator>().Play("Collect");
	}

	private void OnAnimationChestOpen() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestOpen);
	}

	private void OnAnimationChestPrize() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestPrize);
	}

	private void OnAnimationChestFlash() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestFlash);
	}

	private void OnAnimationChestAppearence() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestAppearence);
	}

	private void OnAnimationPulse() {
		
	}

	private void OnAnimationCoinsCollect() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundCoinsCollect);
	}
}
