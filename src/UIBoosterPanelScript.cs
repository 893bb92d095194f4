/*
 * Drives one booster's panel in the booster list and, when booster scheme 2 is active, its
 * matching button in the bottom-right shortcut bar. Init must run first: it finds child Images and
 * Texts by their index order, wires the panel button and the shortcut icon to Boost, fills in
 * title, icon and duration, then calls Refresh. Refresh works out a state from the ball
 * requirement, the cooldown, the running timer and ad availability, and restyles the panel and the
 * shortcut to match. Update repeats Refresh about once a second, while a static timestamp shared
 * by all panels limits GameState.UpdateUI to about once a second. Boost checks the gates, shows an
 * ad when one is required, and DoBoost starts the booster.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoosterPanelScript : MonoBehaviour {
	/// <summary>
	/// While true, the panel counts as available even when no ad can be shown, and Boost may skip
	/// the ad; DoBoost clears it.
	/// </summary>
	public bool firstRun = false;
	
	Text uiBoostText;
	RectTransform uiBoostTextRT;
    Text uiTitle;
	Text uiDuration;
	
	Image uiBackground;
	Image uiIcon;
	Image uiBoostTextBorder;
	Image uiLock;
	Image uiAds;
	
	Button uiBoost;

	public Booster booster;

	float lastUpdate = 0;
	/// <summary>
	/// Shared by every panel, so one panel's Update covers UpdateUI for all of them; RefreshAll
	/// resets it to 0 to force the next call.
	/// </summary>
	static float globalLastUpdate = 0;

	/// <summary>
	/// Compared against GameMaxBall: the booster unlocks only once the highest unlocked primary
	/// ball id reaches this value.
	/// </summary>
	int maxBall = 0;
	
	Color colorEnabled = Color.white;
	Color colorDisabled = new Color(.498f, .498f, .498f);
	Color colorAlpha = new Color(0,0,0,0);

	//Boosterd panel in the bottomright corner uses shortcuts
	Image shortcutIcon;
	Image shortcutLock;
	CanvasGroup shortcutAds;
	Text shortcutText;
	int scaleClickAnim;
	bool addedToIconStack = false;

	public void Init(Booster booster) {
		this.booster = booster;
		maxBall = GameSettings.instance.GetBoostBallsSum(booster.settings.id);

		uiBackground = GetComponent<Image>();
		// GetComponentsInChildren includes this GameObject's own components first, so index 0 is
		// the panel background; these indices depend on the prefab's child order.
		uiBoostTextBorder = GetComponentsInChildren<Image>()[1];
		uiAds = GetComponentsInChildren<Image>()[2];
		uiLock = GetComponentsInChildren<Image>()[3];
		uiIcon = GetComponentsInChildren<Image>()[4];

		uiTitle = GetComponentsInChildren<Text>()[1];
        uiDuration = GetComponentsInChildren<Text>()[2];
		uiBoostText = GetComponentsInChildren<Text>()[0];

		uiBoostTextRT = uiBoostText.rectTransform;

		uiBoost = GetComponentInChildren<Button>();
		uiBoost.onClick.AddListener(Boost);

		//Set & Init static data
        uiTitle.text = booster.settings.GetTitle();
		uiIcon.sprite = GameResources.instance.BoosterSprite(booster.settings.code);
		// Duration is treated as seconds and shown in minutes, e.g. 600 gives "10" followed by the
		// localized short word for minutes.
		uiDuration.text = (booster.settings.duration/60).ToString() + " " + GameSettings.instance.GetMessage("minutes_short");

		//Init shortcuts        
		if(GameSettings.instance.settings[0].booster_scheme == 2) {
			int shortcutIndex = 0;
			// Any other booster code keeps index 0 and shares the first shortcut group.
			if(booster.settings.code == "booster") shortcutIndex = 0;
			else if(booster.settings.code == "score") shortcutIndex = 1;

			// Each booster owns four consecutive Images in the shortcut bar; the first entry of
			// the group is skipped, so "score" (shortcutIndex=1) uses indices 5, 6 and 7.
			shortcutIcon = GameState.instance.uiBoosterShortcuts.GetComponentsInChildren<Image>()[shortcutIndex*4+1];
			shortcutLock = GameState.instance.uiBoosterShortcuts.GetComponentsInChildren<Image>()[shortcutIndex*4+2];
			shortcutAds = GameState.instance.uiBoosterShortcuts.GetComponentsInChildren<Image>()[shortcutIndex*4+3].GetComponent<CanvasGroup>();
			shortcutIcon.GetComponent<Button>().onClick.AddListener(Boost);    //The same as banner BUT there is no banner
			shortcutText = GameState.instance.uiBoosterShortcuts.GetComponentsInChildren<Text>()[shortcutIndex];
			
			// Every 3 seconds the ad badge scales to 1.2 and back; the extra delay lines the first
			// cycle up with the next whole second, e.g. at Time.time 12.3 the delay is 1 + 12 -
			// 12.3 = 0.7.
			LeanTween.delayedCall(3f, ()=>{
				LeanTween.scale(shortcutAds.GetComponent<RectTransform>(), Vector3.one*1.2f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
			}).setRepeat(-1).setDelay(1 + Mathf.Floor(Time.time) - Time.time);
		}
		
		Refresh();
	}

	/// <summary>
	/// Returns the highest id among primary balls of worldFirst whose level is above 0, or 0 when
	/// none is unlocked.
	/// </summary>
	int GameMaxBall() {
		int maxBall = 0;
		System.Array.ForEach(GameState.instance.worldFirst.GetPrimaryBalls(), delegate(BallSettings ball) { 
			if(GameState.instance.worldFirst.BallLevel(ball.id) > 0) {
				maxBall = Mathf.Max(maxBall, ball.id);
			}
		});
		return maxBall;
	}
	
	public void Refresh() {
		// The cooldown check comes first: with cooldown 0 but no ad and firstRun false, the state
		// stays Locked. Running needs a nonzero cooldown and endsIn above 0, and LockedTime covers
		// a nonzero cooldown with nothing running.
		State state = State.Locked;
		float avaliableIn = booster.AvaliableIn();
		float endsIn = booster.EndsIn();
		if(this.maxBall <= GameMaxBall()) {
			if(avaliableIn == 0) {
				if(AdsManager.IsAvailable(GameSettings.instance.ads_settings.booster_ads) || firstRun)
					state = State.Avaliable;
			} else if(endsIn > 0) {
				state = State.Running;
			} else {
				state = State.LockedTime;
			}
		}

		//Another hack for scheme 1 - iconstack missing functionality
		bool addToIconStack = false;

		if(state == State.Avaliable) {
			uiBoostText.text = GameSettings.instance.GetMessage("boost_button");
			uiTitle.color = uiIcon.color = Color.white;
			uiBoostText.color = colorEnabled;
			uiBoostTextBorder.color = GameConstants.uiBottomBackground;
			uiBackground.color = GameConstants.uiPlateBackground;
			uiDuration.color = GameConstants.uiPlateTextFaded;
			uiLock.color = colorAlpha;
			// The right inset of -84 leaves room for the ad badge; the other states use -36
			// because the badge is hidden.
			uiBoostTextRT.offsetMax = new Vector2(-84, -192);
			uiAds.color = GameConstants.uiBoostActiveBackground;
  			uiLock.color = colorAlpha;

			//Shortcuts
			if(GameSettings.instance.settings[0].booster_scheme == 2) {
				shortcutIcon.color = Color.white;
				shortcutLock.color = colorAlpha;
				shortcutAds.alpha = 1.0f;
				shortcutText.text = string.Empty;
			}
		} else if(state == State.Running) {
			// Only the Running state puts the booster icon on the icon stack.
			addToIconStack = true;

			uiTitle.color = uiIcon.color = Color.white;
			uiBoostText.text = UITools.SecondsToText(Mathf.RoundToInt(endsIn));
			uiBoostText.color = colorEnabled;
			uiBoostTextBorder.color = colorAlpha;
			uiBackground.color = GameConstants.uiBoostActiveBackground;
			uiDuration.color = GameConstants.uiBoostActiveTextFaded;
			uiLock.color = uiAds.color = colorAlpha;
			uiBoostTextRT.offsetMax = new Vector2(-36, -192);

			//Shortcuts
			if(GameSettings.instance.settings[0].booster_scheme == 2) {
				shortcutIcon.color = GameConstants.uiBoostActiveBackground;
				shortcutLock.color = colorAlpha;
				shortcutAds.alpha = 0;
				shortcutText.color = GameConstants.uiBoostActiveBackground;
				shortcutText.text = UITools.SecondsToText(Mathf.RoundToInt(endsIn));
			}
		} else {
			// Locked and LockedTime share this styling; only the state value tells them apart.
			uiBoostText.color = uiAds.color = colorAlpha;
			uiLock.color = Color.white;
			uiIcon.color = GameConstants.whiteSemiAlpha;
			uiBoostTextBorder.color = colorAlpha;
			uiBackground.color = GameConstants.uiPlateBackgroundDisabled;
			uiDuration.color = GameConstants.uiPlateTextFaded;
			uiBoostTextRT.offsetMax = new Vector2(-36, -192);

			//Shortcuts
			if(GameSettings.instance.settings[0].booster_scheme == 2) {
				shortcutIcon.color = GameConstants.uiBoostShortcutFaded;
				shortcutLock.color = Color.white;
				shortcutAds.alpha = 0;
				shortcutText.text = string.Empty;
			}
		}

		//Disgusting hack, because UiIconStack is missing functionality
		//Also no icons in scheme 1
		if(GameSettings.instance.settings[0].booster_scheme == 1) {
			// The addedToIconStack flag makes the add and remove fire only on a change, so the
			// sprite goes in once per run and comes out once when the run stops.
			if(addToIconStack && !addedToIconStack) {
				UIIconStack.instance.AddSprite(uiIcon.sprite);
				addedToIconStack = true;
			}

			if(!addToIconStack && addedToIconStack) {
				UIIconStack.instance.RemoveSprite(uiIcon.sprite);
				addedToIconStack = false;
			}
		}
	}

	enum State {
		Locked, LockedTime, Avaliable, Running
	}

	public void ClickAnimation() {
		// Cancelling the previous tween and resetting the scale stops rapid taps from stacking the
		// 1.05 pulse.
		LeanTween.cancel(scaleClickAnim);
		gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
		scaleClickAnim = LeanTween.scale(gameObject.GetComponent<RectTransform>(), Vector3.one*1.05f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1).id;
	}

	void Boost() {
		GameState.instance.GetComponent<SoundManager>().PlayUIPanelTouch();
		ClickAnimation();
		
		// The sound and the click animation have already played, so a gated tap still gives
		// feedback.
		if(this.maxBall > GameMaxBall()) {
			return;
		} 
		// While the tutorial's score lock is on, only the "score" booster can be started.
		if(Messages.instance.tutorialBoosterScoreLock && booster.settings.code != "score") {
			return;
		}
		
		// On the first run the ad is skipped when the config sets skip-first to 1 or no-ads is
		// enabled. Otherwise, and on every later run, DoBoost runs only from the ad's completion
		// callback.
		if(firstRun) {
			if(GameSettings.instance.ads_settings.booster_ads_skip_first == 1 || GameState.instance.storage.noAdsEnabled) {
				DoBoost();
			} else {
                AdsManager.Show(GameSettings.instance.ads_settings.booster_ads, "booster", ()=>{
					DoBoost();
				});
			} 
		} else if(booster.AvaliableIn() == 0 && AdsManager.IsAvailable(GameSettings.instance.ads_settings.booster_ads)) {
			AdsManager.Show(GameSettings.instance.ads_settings.booster_ads, "booster",  ()=>{
				DoBoost();
			});
		}
	}

	void DoBoost() {
		// Resets the background to white so the colour tween to the active background always
		// starts from the same colour.
		GetComponent<Image>().color = Color.white;
		LeanTween.color(gameObject.GetComponent<RectTransform>(), GameConstants.uiBoostActiveBackground, 0.2f);
		firstRun = false;
		GameState.instance.storage.boosts_run++;
		booster.StartBoost();
		Refresh();
		GameState.instance.UpdateUI();
		Messages.instance.OnBoost();
	}

	public static void RefreshAll() {	//Forces a UI update on the next frame, used when new boosters unlocked
		globalLastUpdate = 0;
	}

	void Update() {
		// lastUpdate is floored, so refreshes follow whole seconds: at 5.7 it becomes 5, and the
		// next refresh happens on the first frame after 6.0.
		if(Time.time - lastUpdate > 1) {  //Update once/second, keeping running timer updated
			lastUpdate = Mathf.Floor(Time.time);
			Refresh();
		}
		
		// Whichever panel first sees more than a second since the shared timestamp calls UpdateUI
		// and resets the timestamp for all panels.
		if(Time.time - globalLastUpdate > 1) {
			globalLastUpdate = Time.time;
			GameState.instance.UpdateUI();
		}
	}
}
