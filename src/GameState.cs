/*
 * Runs a single-scene ball-and-spot game as one singleton component that holds scene references,
 * object pools and all level state. Awake loads storage, starts the config load and the consent
 * setup; Update waits for config and consent, calls InitGame once, and then runs timing, ball
 * attraction, wave spawning and level completion each frame. InitLevel places spots and splits the
 * level goal among them. Update spawns balls for the colours of active spots and calls NextLevel
 * once the spot list is empty; FinishLevelAnimation then sets nextLevelTimer so a later Update
 * re-enters InitLevel. UI refreshes and saves are deferred: UpdateUI only sets a flag that
 * LateUpdate consumes, and SaveLevel only sets a deadline that Update acts on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game phases; setState runs a leave hook for the old value and an enter hook for the new one, and
/// does nothing when the value is unchanged.
/// </summary>
public enum GState {
	LevelPlaying,
	LevelPaused,
}

public class GameState : MonoBehaviour {
	/// <summary>
	/// Set in Awake; the static members such as AddScore reach the scene through it, so they only
	/// work after Awake has run.
	/// </summary>
	public static GameState instance = null;

	public GameObject planePrefab;
	public GameObject boomPrefab;
	public GameObject spotFirstPrefab;
	public GameObject spotSpacePrefab;
	public GameObject spotSportPrefab;
	public GameObject handPrefab;

	public GameObject background;
	public GameObject uiLoading;
	public GameObject uiRoot;
	public GameObject uiSafe;
	public GameObject uiTop;
	public GameObject uiPopup;
	public GameObject uiDebugBar;
	public GameObject uiGDPRPopup;
	public GameObject uiWithdrawConsentPopup;
	public GameObject uiDailyBonusPopup;
	public GameObject uiLevelBonusPopup;
	public GameObject uiLevelTimePopup;
	public GameObject uiWorldPopup;
	public GameObject uiSettingsPopup;
	public GameObject uiDailyWordPopup;
	public GameObject uiCoinsPopup;
	public GameObject uiNoAdsSpecialPopup;
	public GameObject uiWorldNotification;

	public GameObject uiBottomBallsPanel;
	public GameObject uiBallPanelPrefab;
	public GameObject uiBoosterPanelPrefab;

	public GameObject uiTutorialUpgrade;

	public GameObject uiBallScrollView;
	public ScrollRect uiBallScrollRect;
	public GameObject uiBoosterScrollView;
	public GameObject uiBoosterShortcuts;

	public GameObject uiBottomMessage;
	public GameObject uiBottomPanel;
	public GameObject uiFade;
	public GameObject uiBigText;

	public GameObject uiSpotProgressPrefab;

	public GameObject uiTimerPanel;
	public GameObject uiTimerText;

	public GameObject uiFinger;

	public GameObject uiAchievementPopup;
	public GameObject uiAchievementPopupPanel;
	public GameObject uiAchievementPopupBooster;

	public GameObject uiRatePopup;

	public GameObject uiSettingsButton;
	public Sprite uiSoundOn;
	public Sprite uiSoundOff;

	public CanvasGroup uiMessageCanvasGroup;

	public GameObject debugText1;

	public GameObject scoreBallPrefab;
	public Vector2 scorePosition;

	public GameObject collisionParticle;

	public Color lastSpotColor = Color.white;

	/// <summary>
	/// Update goes past its early checks only while IsLevelPlaying is true, and that needs
	/// LevelPlaying here.
	/// </summary>
	public GState state;
	public GUIBottomState uiBottomState;
	public string bigText = string.Empty;

	public List<Ball> balls = new List<Ball>();

	public GameStorage storage;

	public Text scoreText;
	public Text levelText;
	public Text messageText;

	/// <summary>
	/// PlaceSpot skips the candidate at this position while at least two places remain, so a spot
	/// is not placed straight back where the previous one was.
	/// </summary>
	Vector2 lastPlacedSpot = Vector2.zero;

	/// <summary>
	/// Set by InitLevel from world.GetLevel; GetLevelGoal, IsTimeLevel and GetLevelTimeLimit all
	/// read it.
	/// </summary>
	LevelSettings levelConfig;
	/// <summary>
	/// Seconds left on a time level: 0 means no timer, and a negative value with active spots left
	/// ends the level as failed.
	/// </summary>
	float levelTimeLimit;
	int levelGoal;

	BigInteger scoreCapacityLeft = 0;

	/// <summary>
	/// Rebuilt in InitLevel from leveled non-auto colours, capped at colors_limit; GetLevelColors
	/// and PlaceRandomSpot read it.
	/// </summary>
	public List<int> ballColorQueue = new List<int>();

	public List<Spot> spots = new List<Spot>();
	private List<UIBallPanelScript> uiBalls = new List<UIBallPanelScript>();

	/// <summary>
	/// Set the first time Update gets past the consent gate; it keeps InitGame to one call and
	/// stops AwakeGDPR from restarting the post-consent setup after loading.
	/// </summary>
	bool wasLoaded = false;
	public bool GDPRresolved;

	public ObjectPool<ScoreBall> scoreBallsPool;
	public ObjectPool<GameObject> ballParticlesPool;
	public ObjectPool<Ball> ballsPool;

	float lastCatchedBall = 0;

	float waveNextTime = 0;
	int waveBallsLeft = 0;

	bool isWaving;

	/// <summary>
	/// Spawn schedule for one colour: Update adds one when a colour shown on active spots has no
	/// balls and no wave, then drops one ball each wave_ball_delay until ballsLeft reaches zero.
	/// </summary>
	class WaveConfig {
		public int ball;
		public bool isScheduled;
		public float nextTime;
		public int ballsLeft;
	}

	List<WaveConfig> waves = new List<WaveConfig>();

	bool isWaveScheduled = false;

	public Color colorGradient = Color.white;
	public Gradient allColorsGradient = new Gradient();
	public float allColorsGradientSpeed = 1f;

	public GameWorld world;
	public GameWorld worldFirst;

	public DailyWord dailyWord;
	public GameObject uiTopDailyWord;
	public GameObject dailyLetterPrefab;

	public GameObject uiQuestBooster;
	public GameObject uiQuestWord;
	public GameObject uiQuestCoins;
	public GameObject uiQuestNoAds;

	public QuestBooster questBooster = new QuestBooster();
	public QuestWord questWord = new QuestWord();
	public QuestCoins questCoins = new QuestCoins();
	public QuestNoAds questNoAds = new QuestNoAds();

	/// <summary>
	/// Rebuilt each Update from the colours of active spots; spotColorsInGameArray mirrors it so
	/// the flood booster can pick a colour by index.
	/// </summary>
	public HashSet<int> spotColorsInGame = new HashSet<int>();
	public List <int> autoColors = new List<int>();
	public HashSet <int> autoTopColors = new HashSet<int>();
	public List <int> nonAutoColors = new List<int>();
	int[] spotColorsInGameArray = new int[0];

	public float safeTopOffset = 0f;
	public float safeBottomOffset = 0f;

	public float uiHeight;

	bool scoreWasCenter = true;

	/// <summary>
	/// Time at which the pending save runs; 0 means none is pending.
	/// </summary>
	float saveAfter = 0;
	/// <summary>
	/// Id of the running scroll tween, kept so a new scroll can cancel it first.
	/// </summary>
	int bottomBarScrollTween = 0;

	/// <summary>
	/// Normalized scroll positions of the booster part of the bottom bar, or -1 for both when no
	/// booster is shown.
	/// </summary>
	public float boosterShortcutsStartPos, boosterShortcutsEndPos;

	/// <summary>
	/// Makes InitLevel show the time-level start popup once per app run even when the saved level
	/// is unchanged.
	/// </summary>
	bool showTimeLevelPopupOnAppRun = true;

	public bool uiLoaded = false;

	/// <summary>
	/// PlaceTimer sets this 2 seconds ahead; the countdown does not advance before then.
	/// </summary>
	float skipTimerUntil = 0f;

	int spot_max_count;

	/// <summary>
	/// Static counter that numbers the screenshot files as 0000, 0001 and so on.
	/// </summary>
	static int screenshotId = 0;

	public void FadeInBg () {
		uiFade.GetComponent<Image>().color = GameConstants.backgroundColorFade;
	}

	public void FadeOutBg () {
		uiFade.GetComponent<Image>().color = GameConstants.backgroundColorAlpha;
	}

	/// <summary>
	/// The text starts fully transparent, rises from -200 to 200 over 1.5 seconds and fades in over
	/// the first 0.5 seconds; nothing here fades it out again.
	/// </summary>
	public void BigTextAnimation (string message) {
		var step1 = 0.5f;
		var step2 = 1f;

		uiBigText.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0f);
		uiBigText.GetComponent<Text>().text = message;
		LeanTween.moveY(
			uiBigText.GetComponent<RectTransform>(),
			200f,
			step1 + step2
		)
		.setFrom(-200f)
		.setEase(LeanTweenType.easeOutCubic)
		;

		LeanTween.alphaText(
			uiBigText.GetComponent<RectTransform>(), 1f, step1
		);
	}

	/// <summary>
	/// Time.time at which the finish animation ends; while it is positive, Update only waits for it
	/// and then starts the next level or pauses.
	/// </summary>
	float nextLevelTimer;

	public enum Popup {
		None,
		Bonus,
		Fail
	}

	/// <summary>
	/// Timeline: balls explode at random moments in the first 0.5 s, 40 particle bursts follow 0.03
	/// s apart (the last at 1.17 s), and the particle pool is freed at 1.64 s.
	/// </summary>
	public void FinishLevelAnimation (string message, Popup popup) {
		float step1 = 0.5f;
		float step2 = 1f;
		var step3 = 0.5f;

		uiTimerPanel.SetActive(false);

		balls.ForEach (b => {
			LeanTween.delayedCall(Random.Range(0f, step1), () => {
				b.ExplosionAnimation();
				b.Destroy();
			});
		});

		for (int i = 0; i < 40; i++) {
			LeanTween.delayedCall(0.03f * i, () => {
				GameObject particle = instance.ballParticlesPool.GetObject();
				if (particle != null) {
					particle.SetActive(true);
					particle.transform.position = new Vector2(
						Random.Range(-4f, 4f),
						Random.Range(-6f, 6f)
					);
					ParticleSystem p = particle.GetComponent<ParticleSystem>();
					ParticleSystem.MainModule main = p.main;

					// The integer overload of Random.Range excludes the upper bound, so ball ids 1
					// to 9 are picked.
					Color c = world.GetBall(Random.Range(1, 10)).Color();

					main.startColor = new ParticleSystem.MinMaxGradient(c);

					p.Play();
				}
			});
		}

		LeanTween.delayedCall(1.64f, () => {
			instance.ballParticlesPool.FreeAllObjects();
		});

		BallSettings[] primaryBalls = world.GetPrimaryBalls();

		StringBuilder messageBuild = new StringBuilder();
		// Each letter takes the colour of the primary ball at the same index, and the loop stops
		// at the shorter of the two, so with 5 primary balls only the first 5 letters of the
		// message are shown.
		for (int i = 0; i < message.Length && i< primaryBalls.Length; i++) {
			messageBuild.AppendFormat(
				"<color=#{0}>{1}</color>",
				primaryBalls[i].color,
				message[i]
			);
		}

		uiBigText.GetComponent<Text>().text = messageBuild.ToString();
		uiBigText.GetComponent<CanvasGroup>().alpha = 0f;
		LeanTween.moveY(
			uiBigText.GetComponent<RectTransform>(),
			300f,
			step1 + step2
		)
		.setFrom(-200f)
		.setEase(LeanTweenType.easeOutCubic)
		;

		LeanTween.alphaCanvas(
			uiBigText.GetComponent<CanvasGroup>(), 1f, step1
		);

		// The fail popup keeps the big text on screen; otherwise it fades out over 0.5 s starting
		// at 1.5 s.
		bool fadeOutBigText = true;
		// Level() - 1 is passed because NextLevel has already advanced the world before calling
		// this; a zero bonus shows no popup.
		if (popup == Popup.Bonus && !levelConfig.Bonus().IsZero) {
			uiLevelBonusPopup.GetComponent<UILevelBonusPopup>().
				Show(world.Level() - 1);
		}
		else if (popup == Popup.Fail)
		{
			uiLevelTimePopup.GetComponent<UILevelTimePopup>().ShowFail();
			fadeOutBigText = false;
		}
		
		if (fadeOutBigText) {
			LeanTween.alphaCanvas(
				uiBigText.GetComponent<CanvasGroup>(), 0f, step3
			)
			.setDelay(step1 + step2)
			;
		}

		// With the three steps this is 2 seconds from now; Update then waits until this moment.
		nextLevelTimer = Time.time + step1 + step2 + step3;
	}

	
	/// <summary>
	/// The review popup is shown once, when the configured level is reached, and the flag is stored
	/// with the level advance because storage is saved right after world.NextLevel.
	/// </summary>
	public void NextLevel(){
		if (!storage.reviewRequestShowed && 
			instance.world.Settings().review_request_level <= world.Level())
		{
			storage.reviewRequestShowed = true;
			uiRatePopup.GetComponent<UIRatePopup>().Show();
			GameEvent.DefaultCommit("review_request", "");
		}

		BelraLor.GameFinished(world.Level());
		GameEvent.DefaultCommit("level_complete", "");

		world.NextLevel();

		storage.Save();

		spots.ForEach(spot => {
			if (spot.isActive()) {
				spot.MegaFlash(0);
			}
		});

		world.PlayWin();

		FinishLevelAnimation(GameSettings.instance.GetMessage("level_up"),
			Popup.Bonus);
	}

	/// <summary>
	/// Only schedules the save; Update calls world.SaveLevel once this deadline passes, and each
	/// new call pushes it another second ahead, so a burst of calls ends in a single save.
	/// </summary>
	public void SaveLevel () {
		saveAfter = Time.time+1;
	}

	public static void AddScore (BigInteger points) {
		instance.world.AddScore(points);

		instance.UpdateUI();

		instance.SaveLevel();
	}

	/// <summary>
	/// The shown score is tweened while the world score is raised at once. The value runs 1..100
	/// and is rounded, so the display is start + points*val/100 in integer maths: points 250 at val
	/// 40 shows start + 100. DoUpdateUI leaves the score text alone while this tween runs.
	/// </summary>
	public static void AddNonLevelScore (BigInteger points) {
		BigInteger startScore = instance.world.Score();
		LeanTween.value(instance.scoreText.gameObject, 1f, 100f, 1.1f)
		.setOnUpdate(
			(float val) => {
				BigInteger d = startScore + 
					points * Mathf.RoundToInt(val) / 100;

				instance.UISetScoreText(d);
			}
		)
		.setOnComplete(
			() => {
				instance.UpdateUI();
			}
		);

		instance.world.AddScore(points);

		instance.SaveLevel();
	}


	/// <summary>
	/// Marks consent as resolved for this session; the ad, game-centre and post-consent setup only
	/// starts if the game has not loaded yet.
	/// </summary>
	void AwakeGDPR () {
		GDPRresolved = true;
		BelraLor.GDPRSetResolved();
		ZalleNex.BelraLorAdsRewarded.watchdogTimer =
			GameSettings.instance.ads_settings.reward_watchdog_timer;
		if (!wasLoaded) {
			uiLoading.SetActive(true);
			StartCoroutine(InitGameAfterGDPR());
		}
	}

	/// <summary>
	/// Clearing GDPRresolved sends Update back into its consent branch, which returns early every
	/// frame until consent is resolved again.
	/// </summary>
	public void GDPRWithdrawConsent() {
		GameState.instance.GDPRresolved = false;

		storage.GDPRconsent = false;
		storage.Save();
	}

	/// <summary>
	/// instance is assigned first because later steps and the pooled objects' factories may go
	/// through it.
	/// </summary>
	void Awake () {
		instance = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.antiAliasing = 1;

		Application.logMessageReceived += GameEventDebug.Handle;

		Application.targetFrameRate = 60;

		storage = GameStorage.Load();
		scoreText = GameObject.Find("UIScoreText").GetComponent<Text>();
		levelText = GameObject.Find("UILevelText").GetComponent<Text>();
		messageText = GameObject.Find("UIMessageText").GetComponent<Text>();
		uiMessageCanvasGroup = GameObject.Find("UIMessageCanvasGroup").
			GetComponent<CanvasGroup>();
		uiBottomMessage.GetComponent<Text>().text = string.Empty;
		uiTutorialUpgrade.GetComponentInChildren<Text>().text = string.Empty;

		scorePosition = scoreText.gameObject.transform.position;

		// Screen-specific layout: offsets are scaled by 1540/2436, so the top inset becomes
		// 88*1540/2436 ≈ 55.6 and the bottom one 68*1540/2436 ≈ 43.0 units of the 750x1540
		// reference canvas.
		if (Screen.width == 1125 && Screen.height == 2436) {
			var usedHeight = 1540f;

			safeTopOffset = 88f * usedHeight / Screen.height;
			safeBottomOffset = 68f * usedHeight / Screen.height;
			uiSafe.GetComponent<RectTransform>().offsetMin =
				new Vector2(0f, safeBottomOffset);
			uiSafe.GetComponent<RectTransform>().offsetMax =
				new Vector2(0f, -safeTopOffset);

			uiRoot.GetComponent<CanvasScaler>().referenceResolution =
				new Vector2(750f, usedHeight);
			Camera.main.orthographicSize = 10.5f;
		}

		// Read after the override above, so on that screen it is 1540.
		uiHeight = instance.uiRoot.GetComponent<CanvasScaler>().referenceResolution.y;

		uiPopup.SetActive(false);
		uiLevelBonusPopup.SetActive(false);
		uiLevelTimePopup.SetActive(false);
		uiRatePopup.SetActive(false);
		uiSettingsPopup.SetActive(false);

		uiLoading.SetActive(true);

		scoreText.text = string.Empty;
		levelText.text = string.Empty;

		uiWorldPopup.SetActive(false);
		uiWorldPopup.GetComponent<UIWorldPopup>().Init();

		// The pools are built before any level starts, because PlaceBall, score balls and
		// FinishLevelAnimation draw from them.
		scoreBallsPool = new ObjectPool<ScoreBall>(ScoreBall.NewScoreBall, 200);
		ballParticlesPool = new ObjectPool<GameObject>(()=>{
			GameObject particle = Instantiate(collisionParticle);
			particle.SetActive(false);
			return particle;
		}, 100);
		ballsPool = new ObjectPool<Ball>(Ball.NewBall, 300);

		// The config loads asynchronously; Update returns early every frame until
		// GameSettings.instance exists.
		StartCoroutine(GameSettings.LoadConfig());
		StartCoroutine(GameEvent.BackgroundTask(
			"https://analytics.example/ballscontrol?version=" +
			Application.version
		));

		GameEvent.Init();
		GameEvent.DefaultCommit("game_start", "");

		StartCoroutine(InitGameBeforeGDPR());
	}

	/// <summary>
	/// Maps the panel's x to a normalized scroll value: (x - viewport/2) / (content - viewport).
	/// With content 1090, viewport 750 and the panel at 545 this gives (545 - 375) / 340 = 0.5.
	/// </summary>
	public void UIBottomBarScroll(GameObject panel) {
		ScrollRect sRect = instance.uiBallScrollView.GetComponent<ScrollRect>();

		float iX = panel.GetComponent<RectTransform>().localPosition.x;
		float widthX = uiBottomBallsPanel.GetComponent<RectTransform>().rect.width -
			sRect.viewport.rect.width;
		float startX = sRect.horizontalNormalizedPosition;
		float endX = (iX - sRect.viewport.rect.width / 2) / widthX;

		// Cancelling first keeps two scroll tweens from writing horizontalNormalizedPosition at
		// the same time.
		LeanTween.cancel(bottomBarScrollTween);

		bottomBarScrollTween = LeanTween.value(instance.uiBallScrollView, startX, endX, 0.5f)
		.setEase(LeanTweenType.easeOutCubic)
		.setOnUpdate(
			(float val) => {
				sRect.horizontalNormalizedPosition = val;
			}
		).id;
	}

	/// <summary>
	/// With reset, every panel is destroyed and the list and flags are cleared; without it,
	/// existing panels are found by booster id or ball id and only moved, and missing ones are
	/// created.
	/// </summary>
	public void UIInitBottomBar (bool reset) {
		int panelIndex = 0;
		var gap = 15f;
		var itemWidth = 200f;
		float itemHeight = 280f;

		var panel = uiBottomBallsPanel;

		uiBallScrollRect = instance.uiBallScrollView.
			GetComponent<ScrollRect>();

		if (reset) {
			foreach (UIBoosterPanelScript i in
				panel.GetComponentsInChildren<UIBoosterPanelScript>()) {
				DestroyImmediate(i.gameObject);
			}
			foreach (UIBallPanelScript i in
				panel.GetComponentsInChildren<UIBallPanelScript>()) {
				DestroyImmediate(i.gameObject);
			}
			uiBalls = new List<UIBallPanelScript>();

			UIBallPanelScript.maxBall = 0;

			updatesWasAvaliable = unlocksWasAvaliable = false;

			uiBallScrollRect.horizontalNormalizedPosition = 0;
		}

		// Инициализируем список отображаемых бустеров,
		// и их порядок.
		List<Booster> shownBoosters = new List<Booster>();

		// Booster visibility depends on the highest leveled primary ball of worldFirst, not of the
		// current world.
		int maxBall = 0;
		System.Array.ForEach(worldFirst.GetPrimaryBalls(),
			ball => {
				if (worldFirst.BallLevel(ball.id) > 0) {
					maxBall = Mathf.Max(maxBall, ball.id);
				}
		});

		// Booster ids run 1..boosts.Length; booster i is shown once that highest ball id reaches
		// GetBoostBallsSum(i).
		for (int i = 1; i <= GameSettings.instance.boosts.Length; i++) {
			if (maxBall >= GameSettings.instance.GetBoostBallsSum(i)) {
				shownBoosters.Add(BoostManager.GetBoosterByID(i));
			}
		}

		// Инициализируем панели бустеров.
		BallSettings[] primaryBalls = world.GetPrimaryBalls();

		// Content width is one gap plus gap + itemWidth per panel. For 5 panels:
		// 15 + 215 * 5 = 1090.
		int allItems = shownBoosters.Count + primaryBalls.Length;
		float width = gap;
		width += (gap + itemWidth) * allItems;

		var panelRect = panel.GetComponent<RectTransform>();
		panelRect.SetSizeWithCurrentAnchors(
			RectTransform.Axis.Horizontal,
			width
		);

		if (shownBoosters.Count > 0) {
			// End is the fraction of the content taken by booster panels and start is half a panel
			// earlier: with 2 boosters and 3 balls, width 1090 gives end 430/1090 ≈ 0.394 and
			// start ≈ 0.394 - 0.092 = 0.303.
			boosterShortcutsEndPos = (gap + itemWidth) * shownBoosters.Count / width;
			boosterShortcutsStartPos = boosterShortcutsEndPos - itemWidth / width / 2;
		}
		else {
			boosterShortcutsStartPos = -1f;
			boosterShortcutsEndPos = -1f;
		}

		foreach (Booster booster in shownBoosters) {
			UIBoosterPanelScript p = System.Array.Find(
				panel.GetComponentsInChildren<UIBoosterPanelScript>(),
				item => item.booster.settings.id == booster.settings.id
			);

			if (p == null) {
				p = Instantiate(
					uiBoosterPanelPrefab,
					panel.GetComponent<RectTransform>()
				).GetComponent<UIBoosterPanelScript>();

				p.Init(booster);
			}

			// Panel centre x is gap + (gap + itemWidth) * index + itemWidth / 2: index 0 gives
			// 115, index 1 gives 330; y is always 15 + 140 = 155.
			p.GetComponent<RectTransform>().localPosition = new Vector2(
				gap + (gap + itemWidth) * panelIndex + itemWidth / 2,
				gap + itemHeight / 2
			);

			panelIndex++;
		}

		foreach (BallSettings bs in primaryBalls) {
			UIBallPanelScript p = System.Array.Find(
				panel.GetComponentsInChildren<UIBallPanelScript>(),
				item => item.ball == bs.id
			);

			// Only new ball panels are added to uiBalls, the list DoUpdateUI refreshes; after a
			// reset the list is empty, so every panel is re-added here.
			if (p == null) {
				p = Instantiate(
					uiBallPanelPrefab,
					panel.GetComponent<RectTransform>()
				).GetComponent<UIBallPanelScript>();


				p.GetComponent<RectTransform>().localPosition = new Vector2(
					gap + (gap + itemWidth) * panelIndex + itemWidth / 2,
					gap + itemHeight / 2
				);

				p.ball = bs.id;
				p.Init();
				this.uiBalls.Add(p);
			}
			else {
				p.GetComponent<RectTransform>().localPosition = new Vector2(
					gap + (gap + itemWidth) * panelIndex + itemWidth / 2,
					gap + itemHeight / 2
				);
			}
			panelIndex++;

		}
	}

	/// <summary>
	/// Rebuilds the bottom bar from scratch, then applies the ad layout; uiLoaded marks that this
	/// has run.
	/// </summary>
	void UIInit () {
		UIInitBottomBar (true);
		UpdateNoAdsState();
		uiLoaded = true;
	}

	/// <summary>
	/// Takes ballColorQueue entries in order up to colors_limit and drops those whose ball level is
	/// 0.
	/// </summary>
	public int[] GetLevelColors() {
		List<int> colors = new List<int>();
		for (int i = 0;
			i < instance.world.Settings().colors_limit && i < ballColorQueue.Count;
			i++)
		{
			BallSettings bs = world.GetBall(ballColorQueue[i]);
			if (world.BallLevel(bs.id) == 0) {
				continue;
			}
			colors.Add(bs.id);
		}
		return colors.ToArray();
	}

	/// <summary>
	/// Each colour may hold at most floor((spotCount - auto spots) / queue size) spots: with 9
	/// spots, 1 auto spot and 3 colours that is floor(8/3) = 2. Auto colours and colours at their
	/// limit are dropped, and if none remain, no spot is placed.
	/// </summary>
	public void PlaceRandomSpot () {
		var pool = new List<int>(GetLevelColors());

		int autoSpotsCount = spots.FindAll(s => s.isAutoSpot).Count;
		int limit = Mathf.FloorToInt(((float) GameConstants.spotCount - autoSpotsCount) / ballColorQueue.Count);

		pool.RemoveAll(color => {
			if (world.BallAuto(color)) {
				return true;
			}
			return limit <= spots.FindAll(s=> s.ball.id == color).Count;
		});

		if (pool.Count > 0) {
			PlaceSpot(pool[Random.Range(0, pool.Count)]);
		}
	}

	/// <summary>
	/// A candidate is rejected when an existing spot lies within 2 units on both axes (a square
	/// test, not a radius). twoOrMoreFree compares all places with all spots, ignoring overlap: 5
	/// places and 3 spots leave 2, so the last used place is skipped. With no candidate left, only
	/// a log line is written.
	/// </summary>
	public void PlaceSpot (int ball) {
		var freeCandidates = new List <SpotSettings>();
		SpotSettings[] allCandidates = world.GetSpotPlaces();

		bool twoOrMoreFree = allCandidates.Length - spots.Count > 1;
		foreach (SpotSettings candidate in allCandidates) {
			var intersect = false;

			if (twoOrMoreFree && 
				candidate.x == lastPlacedSpot.x &&
				candidate.y == lastPlacedSpot.y) 
			{
				continue;
			}

			foreach (Spot spot in spots) {
				float dX = Mathf.Abs (spot.transform.position.x - candidate.x);
				float dY = Mathf.Abs (spot.transform.position.y - candidate.y);

				if (dX < 2 && dY < 2) {
					intersect = true;
					break;
				}
			}

			if (intersect) {
				continue;
			}

			freeCandidates.Add (candidate);
		}

		if (freeCandidates.Count > 0) {
			SpotSettings selectedCandidate = freeCandidates[Random.Range(0, freeCandidates.Count)];
			PlaceSpotWithConfig (ball, selectedCandidate);
		}
		else {
			Debug.Log("No Place");
		}
	}

	/// <summary>
	/// The prefab follows the world kind; the new spot is registered, its position is kept for
	/// PlaceSpot's repeat check, and a save is scheduled.
	/// </summary>
	public Spot PlaceSpotWithConfig (int ball, SpotSettings sp) {
		GameObject spotObject = null;
		if(world.isFirst()){
			spotObject = GameObject.Instantiate(spotFirstPrefab);
		}else if(world.isPlanets()){
			spotObject = GameObject.Instantiate(spotSpacePrefab);
		}else if(world.isSports()){
			spotObject = GameObject.Instantiate(spotSportPrefab);
		}

		Spot newSpot = spotObject.GetComponent<Spot>();
		newSpot.InitSpot(ball, sp);
		spots.Add(newSpot);
		lastPlacedSpot.x = sp.x;
		lastPlacedSpot.y = sp.y;

		SaveLevel();

		return newSpot;
	}

	/// <summary>
	/// The ball comes from the pool; rewardMultiplier is set before Init, and the ball stays in
	/// balls until Update drops it once ballEnabled is false.
	/// </summary>
	public Ball PlaceBall (int ball) {
		int ballLevel = world.BallLevel(ball);
		BallSettings bsettings = world.GetBall(ball);
		Ball newBall = ballsPool.GetObject();
		newBall.rewardMultiplier = bsettings.WaveMultiplier(ballLevel);
		newBall.Init(bsettings);
		newBall.Refresh();

		balls.Add(newBall);

		return newBall;
	}

	/// <summary>
	/// Sums the WaveMultiplier of each leveled colour and scales it by goal_coefficient:
	/// multipliers 10 and 30 with coefficient 5 give 200.
	/// </summary>
	BigInteger CalcLevelGoal() {
		BigInteger sum = 0;
		
		foreach (int color in GetLevelColors()) {
			BallSettings b = world.GetBall(color);
			int level = world.BallLevel(b.id);

			if (level > 0) {
				sum += b.WaveMultiplier(level);
			}
		}

		return sum * levelConfig.goal_coefficient;
	}

	bool IsTimeLevel() {
		return levelConfig.time > 0;
	}

	/// <summary>
	/// Resets the fill to full, fades the panel in over 1 s and holds the countdown for 2 s.
	/// </summary>
	public void PlaceTimer() {
		uiTimerPanel.SetActive(true);
		uiTimerPanel.GetComponentInChildren<Image>().fillAmount = 1f;
		uiTimerPanel.GetComponent<CanvasGroup>().alpha = 0f;
		LeanTween.alphaCanvas(
			uiTimerPanel.GetComponent<CanvasGroup>(), 1f, 1f
		);

		skipTimerUntil = Time.time + 2f;
	}

	/// <summary>
	/// Base time plus one increment per earlier attempt: time 60, increment 10, attempt 3 gives 60
	/// + 10*2 = 80, and nextLevels 1 gives 90, the limit the following attempt will get once
	/// InitLevel raises the attempt count.
	/// </summary>
	public int GetLevelTimeLimit(int nextLevels = 0)
	{
		return levelConfig.time +
			instance.world.Settings().time_level_time_increment *
			(storage.level_time_attempt - 1 + nextLevels);
	}

	/// <summary>
	/// Steps run in order: popup check, teardown of the old spots and balls, colour queue, timer,
	/// spot placement, goal split, events and save.
	/// </summary>
	public void InitLevel () {
		UpdateUI ();
		messageText.text = string.Empty;
		uiBigText.GetComponent<Text>().text = string.Empty;
		uiTimerPanel.SetActive(false);
		
		levelConfig = world.GetLevel(world.Level());

		// On a new time level, or once per app run, the start popup is shown and the method
		// returns before anything is torn down or placed.
		if (IsTimeLevel()) {
			if (storage.level_time_last != world.Level ()
				|| showTimeLevelPopupOnAppRun) 
			{

				if (storage.level_time_last != world.Level ()) {
					storage.level_time_attempt = 0;
					storage.level_time_last = world.Level();

					// The attempt count is 0 here, so GetLevelTimeLimit(1) is exactly the base
					// time of the first attempt.
					uiLevelTimePopup.GetComponent<UILevelTimePopup>().
						ShowStart(GetLevelTimeLimit(1));
				} else {
					uiLevelTimePopup.GetComponent<UILevelTimePopup>().
						ShowStart(GetLevelTimeLimit(1));
				}

				showTimeLevelPopupOnAppRun = false;
				return;
			}
		}

		levelGoal = 0;

		if (state == GState.LevelPlaying) {
			setState(GState.LevelPlaying);
		}

		world.GameCenterSaveLevel(world.Level ());

		// Spots are destroyed and cleared here; balls are destroyed now but their list is cleared
		// a few steps later.
		spots.ForEach(g => {
			if (g != null && g.gameObject != null) {
				Destroy(g.gameObject);
			}
		});
		balls.ForEach(b => {
			b.Destroy();
		});

		spots.Clear();

		int[] prevColors = ballColorQueue.ToArray();
		if (prevColors.Length > instance.world.Settings().colors_limit) {
			System.Array.Resize(ref prevColors,
				instance.world.Settings().colors_limit);
		}

		Debug.Log("prevColors has " + prevColors.Length);

		waves.Clear();

		ballColorQueue.Clear();
		balls.Clear();

		lastMaxBall = 0;

		// Each colour is inserted at index 0, so the list runs in reverse of GetPrimaryBalls
		// order: primaries 1..4, all leveled and non-auto, with colors_limit 3 give the queue 4,
		// 3, 2.
		List<int> colors = new List<int>();
		foreach(BallSettings bs in world.GetPrimaryBalls()){
			if ( world.BallLevel(bs.id) > 0 && !world.BallAuto(bs.id) ){
				colors.Insert(0, bs.id);
				lastMaxBall = Mathf.Max(lastMaxBall, bs.id);
			}
		}

		for (int i = 0;
			i < Mathf.Min(colors.Count, instance.world.Settings().colors_limit);
			i++)
		{
			ballColorQueue.Add(colors[i]);
		}

		// The attempt count is raised before the limit is read, so the first attempt (count 1)
		// gets the base time.
		if (IsTimeLevel()) {
			storage.level_time_attempt ++;
			levelTimeLimit = GetLevelTimeLimit();

			Debug.Log("time level, limit = " + levelTimeLimit);

			PlaceTimer();
		} else {
			levelTimeLimit = 0f;
			scoreText.gameObject.SetActive( true );
		}

		// Level 1 uses the fixed spots whose level_id is 1 instead of random placement.
		if (world.Level() == 1) {
			if (world.isFirst()) {
				Messages.instance.AddTutorialMessage(GameSettings.instance.GetMessage("tutorial"));
			}

			System.Array.ForEach(world.SpotSettings(), spot => {
				if (spot.level_id == 1) {
					PlaceSpotWithConfig(spot.ball, spot);
				}
			});
			storage.level_last_spots_count = spots.Count;
		} else {
			// Saved spots are restored only for non-time levels, and the loop iterates a copy of
			// the saved array while each placement schedules a new save.
			bool restoreLevel = world.LevelIsSaved();

			if (restoreLevel && !IsTimeLevel())
			{
				var storageSaved = world.LevelSavedSpots();
				var clonedStorage = (GameStorageSpot[]) storageSaved.Clone();
				foreach (GameStorageSpot savedSpot in clonedStorage) {
					SpotSettings origin = world.GetSpot(savedSpot.spot);

					Spot sp = PlaceSpotWithConfig(savedSpot.ball, origin);
					sp.score = savedSpot.score;
					sp.reward = sp.goal = savedSpot.goal;

					sp.UpdateText();
				}
			} else {
				// For each residue i modulo colorGroup, ball ids are tried from the highest
				// downward in steps of colorGroup (colorGroup 3 and maxBall 9: i = 0 tries 9, 6,
				// 3, 0), and the first leveled auto ball gets one auto place; each place is used
				// once.
				int autoSpotCount = 0;
				var configAutoSpots = new List<SpotSettings>(
					System.Array.FindAll(world.SpotSettings(), spot => {
						return spot.is_auto_spot == 1;
					})
				);
				int maxBall = world.GetPrimaryBalls().Length;
				for (int i = 0; i < GameConstants.colorGroup; i++) {
					for (int bId = (maxBall / GameConstants.colorGroup); bId >= 0; bId--) {
						int ballID = bId * GameConstants.colorGroup + i;
						if (world.BallLevel(ballID) > 0 &&
							world.BallAuto(ballID) && 
							configAutoSpots.Count > 0)
						{
							int ix = Random.Range(0, configAutoSpots.Count);
							PlaceSpotWithConfig(
								ballID,
								configAutoSpots[ix]
							);
							configAutoSpots.RemoveAt(ix);
							autoSpotCount++;
							break;
						}
					}
				}

				// spots was cleared above, so spots[0] is the single auto spot and its ball gets a
				// second auto place.
				if (autoSpotCount == 1)
				{
					int ix = Random.Range(0, configAutoSpots.Count);
					PlaceSpotWithConfig(
						spots[0].ball.id,
						configAutoSpots[ix]
					);
					autoSpotCount++;
				}

				// Create spots until it's 9 spots
				for (int i = autoSpotCount; i < GameConstants.spotCount ; i++){
					TryToPlaceSpot();
				}
				
				storage.level_last_spots_count = spots.Count;

				// The goals the spots hold after placement serve as weights; on time levels auto
				// spots are left out of the sum.
				BigInteger spotSum = 0;
				BigInteger levelGoal = GetLevelGoal();

				spots.ForEach(spot => {
					if (!IsTimeLevel() || !world.BallAuto(spot.ball.id))
					{
						spotSum += spot.goal;
					}
				});

				if (IsTimeLevel()) {
					// The goal shrinks with each retry as coefficient^(attempt - 1) in
					// thousandths: 0.9 on attempt 3 gives 810, so the goal becomes goal * 810 /
					// 1000.
					int lossCoeff1000 = Mathf.FloorToInt(
						Mathf.Pow(
							instance.world.Settings().time_level_goal_loss_coefficient,
							storage.level_time_attempt - 1
						) * 1000f
					);
					Debug.Log("lossCoeff1000 = " + lossCoeff1000);
					levelGoal = levelGoal * lossCoeff1000 / 1000;

					for (int i = 0; i < spots.Count; i++) {
						if (world.BallAuto(spots[i].ball.id)) {
							int oneBallTimeEstimate = 2;
							// Estimated auto balls = time * 2/3 / 2 * (balls_count_auto /
							// autoSpotCount), with the last division in integers: time 60, 4 balls
							// and 2 auto spots give 20 * 2 = 40. That count times the multiplier
							// becomes the auto spot's fixed reward and is taken off the shared
							// goal.
							int estimateBallCount = Mathf.FloorToInt(
								levelConfig.time * 2f / 3f / oneBallTimeEstimate *
									(instance.world.Settings().balls_count_auto / autoSpotCount)
							);
							BallSettings origin = spots[i].ball;
							int ballLevel = world.BallLevel(origin.id);
							BigInteger autoReward = estimateBallCount *
								origin.WaveMultiplier(ballLevel);

							spots[i].goal = spots[i].reward = autoReward;

							spots[i].ResetSpot();

							levelGoal -= autoReward;
						}
					}
				}
				for (int i = 0; i < spots.Count; i++) {
					if (IsTimeLevel() && world.BallAuto(spots[i].ball.id)) {
						continue;
					}
					// The remaining goal is split in proportion to the weights and then clamped to
					// bGoal..bGoalMax times the multiplier: goal 1000 with weights 1, 1, 2 gives
					// 250, 250, 500, and clamping can move the total away from the goal.
					BigInteger calcedGoal = levelGoal * spots[i].goal / spotSum;
					
					BallSettings origin = spots[i].ball;
					int ballLevel = world.BallLevel(origin.id);
					var minGoal = origin.bGoal * origin.WaveMultiplier(ballLevel);
					var maxGoal = origin.bGoalMax * origin.WaveMultiplier(ballLevel);
					if (calcedGoal < minGoal) {
						calcedGoal = minGoal;
					} else if (calcedGoal > maxGoal) {
						calcedGoal = maxGoal;
					}

					spots[i].goal = spots[i].reward = calcedGoal;
					
					spots[i].ResetSpot();
				}
			}
		}

		GameEvent ge = new GameEvent("level_start");
		ge.goal = GetLevelGoal().ToString();
		ge.Commit();

		GameEvents.LevelStart(world.id, world.Level());

		foreach (int ballId in GetLevelColors()) {
			GameEvent geBall = new GameEvent("level_color");
			BallSettings b = world.GetBall(ballId);

			geBall.ball = ballId;
			geBall.goal = b.Goal().ToString();
			geBall.Commit();
		}

		InitColorGradient();
		UpdateUI ();

		// updatesWasAvaliable comes from the last DoUpdateUI; the tutorial flag is cleared at
		// once, so the delayed check that the total ball level is still 1 gets only one chance.
		if (world.isFirst() && storage.tutorial_upgrades && updatesWasAvaliable) {
			LeanTween.delayedCall(1.1f, ()=>{
				int totalBallLevel = 0;
				foreach (BallSettings bs in world.GetPrimaryBalls()) {
					totalBallLevel += world.BallLevel(bs.id);
				}

				if(totalBallLevel == 1){
					GameEvent.DefaultCommit( "tutorial_upgrades_start", "" );
					Messages.instance.RunUpgradeBallTutorial(1);
				}
			});

			storage.tutorial_upgrades = false;
		}

		Debug.Log("spots count after init = " + spots.Count);

		SaveLevel();
		world.PlayStart();
	}

	/// <summary>
	/// Adds the reward of each active spot and multiplies the total by the score booster value
	/// while that booster runs.
	/// </summary>
	BigInteger GetSpotScoreLeft() {
		BigInteger result = 0;
		spots.ForEach(spot => {
			if (spot.state == SpotState.Active) {
				result += spot.reward;
			}
		});

		if (BoostManager.IsScore) {
			result *= BoostManager.score.value;
		}

		return result;
	}

	/// <summary>
	/// A positive goal_coefficient makes this return CalcLevelGoal() in place of levelConfig.Goal().
	/// </summary>
	BigInteger GetLevelGoal () {
		if (levelConfig.goal_coefficient > 0) {
			return CalcLevelGoal();
		}
		else {
			return levelConfig.Goal();
		}
	}

	/// <summary>
	/// Set by PausePlaying; when the finish animation ends, Update parks the state at LevelPaused
	/// instead of starting the next level, and the tap callback clears it.
	/// </summary>
	bool switchToPauseOnNextLevel = false;

	int ballsCount;
	float nextBoosterBall;

	/// <summary>
	/// The fade uses the background colour at 0.7 alpha; the tap callback restores LevelPlaying and
	/// a fully transparent fade.
	/// </summary>
	void PausePlaying () {
		switchToPauseOnNextLevel = true;

		Color c = GameConstants.backgroundColor;
		c.a = 0.7f;

		uiFade.GetComponent<Image>().color = c;
		Messages.instance.TapToContinue(() => {
			switchToPauseOnNextLevel = false;
			instance.state = GState.LevelPlaying;
			uiFade.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		});
	}

	/// <summary>
	/// Any open popup or fullscreen ad returns false, and Update then skips the timer, saves,
	/// spawning and level completion for that frame.
	/// </summary>
	public bool IsLevelPlaying () {
		if (instance.state != GState.LevelPlaying) {
			return false;
		}

		if (UIPopupScript.showed) {
			return false;
		}

		if (UIDailyBonusPopup.showed) {
			return false;
		}

		if (UILevelBonusPopup.showed) {
			return false;
		}

		if (UILevelTimePopup.showed) {
			return false;
		}

		if (UIWorldPopup.showed) {
			return false;
		}

		if (UIRatePopup.showed) {
			return false;
		}

		if (UISettingsPopup.showed) {
			return false;
		}

		if (UIGDPRPopup.showed) {
			return false;
		}

		if (UICoinsPopup.showed) {
			return false;
		}
		
		if (UINoAdsSpecialPopup.showed) {
			return false;
		}

		if (AdsManager.IsFullscreenAdsShowing()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns true whenever a spot was still missing, even if PlaceRandomSpot found no colour or
	/// place.
	/// </summary>
	bool TryToPlaceSpot() {
		if (GameConstants.spotCount > spots.Count) {
			PlaceRandomSpot();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Up to 7 colours are spaced evenly and an eighth key repeats the first at time 1, so
	/// Evaluate(Time.time % 1) loops without a jump; 4 colours give keys at 0, 0.25, 0.5, 0.75 and
	/// 1. Eight keys is also the most a Unity Gradient accepts.
	/// </summary>
	private void InitColorGradient() {
		int[] ballColors = GetLevelColors();
		int maxLength = Mathf.Min(7, ballColors.Length);
		
		float timePart = 1.0f / maxLength;

		GradientColorKey[] colorKey = new GradientColorKey[maxLength + 1];

		GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
		alphaKey[0].alpha = 1.0f;
		alphaKey[0].time = 0.0f;
		alphaKey[1].alpha = 1.0f;
		alphaKey[1].time = 1.0f;

		for(int i=0; i <= maxLength - 1; i++) {
			colorKey[i].color = world.GetBall(ballColors[i]).Color();
			colorKey[i].time = timePart * i;
		}
		colorKey[maxLength].color = colorKey[0].color;
		colorKey[maxLength].time = 1f;

		allColorsGradient = new Gradient();
		allColorsGradient.SetKeys(colorKey, alphaKey);
	}

	IEnumerator InitGameBeforeGDPR () {
		BelraLor.InitBeforeGDPR(BuildSettings.instance.belraLorSettings);
		yield return BelraLor.GDPRInitialize();
	}

	IEnumerator InitGameAfterGDPR () {
		BelraLor.InitAfterGDPR();

		AdsManager.Init();
		StartCoroutine(AdsManager.UpdateAdRoutine());

		yield return GameCenterManager.Init();
	}

	/// <summary>
	/// worldFirst is created before InitWorld because UIInitBottomBar reads it to pick the boosters
	/// to show.
	/// </summary>
	void InitGame () {
		worldFirst = new GameWorld(1);
		BoostManager.InitAll();
		GameWorldManager.UpdateUnlocked(true);

		InitWorld(1);

		StartCoroutine(NotificationManager.Start());

		GetComponent<Purchaser>().InitializePurchasing();

		dailyWord = new DailyWord();

		questCoins.Init();
		questBooster.UpdateStatus(false);
		questWord.UpdateStatus(false);
		questNoAds.Init();

		uiLoading.SetActive(false);
	}

	/// <summary>
	/// Offline profit is only credited to worlds that have been played before.
	/// </summary>
	public void InitWorld(int id) {
		world = new GameWorld(id);
		world.UpdateBackground();

		UIInit();
		InitLevel();

		if (GameWorldManager.IsPlayed(id)) {
			CalcOfflineProfit();
		}
	}

	/// <summary>
	/// Sorts the leveled primary colours into auto and non-auto lists, skipping level 0.
	/// </summary>
	public void UpdateColors() {
		autoColors.Clear();
		nonAutoColors.Clear();
		foreach( BallSettings color in world.GetPrimaryBalls()){
			if( world.BallLevel(color.id) > 0){
				if(world.BallAuto(color.id)){
					autoColors.Add(color.id);
				} else {
					nonAutoColors.Add(color.id);
				}
			}
		}
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Space)) {
			// The space key saves a screenshot at twice the screen resolution, numbered from the
			// static counter.
			ScreenCapture.CaptureScreenshot("Screenshot" + screenshotId.ToString("D4") + ".png", 2);
			screenshotId++;
		}

		if (GameSettings.instance == null) {
			return;
		}
		
		// Waits for the consent library to initialise, then resolves consent when it is not
		// applicable or was stored earlier, and otherwise shows the consent popup once.
		if (! GDPRresolved) {
			if (ZalleNex.BelraLorGDPR.initialized) {
				if (!BelraLor.GDPRIsApplicable())
				{
					GameEvent.DefaultCommit("mopub_gdpr_not_applicable", "");
					Debug.Log("GDPR: Not Applicable");
					AwakeGDPR();
				}
				else if (storage.GDPRconsent)
				{
					GameEvent.DefaultCommit("mopub_gdpr_given_earlier", "");
					Debug.Log("GDPR: Consent was given earlier");
					AwakeGDPR();
				}
				else if (!UIGDPRPopup.showed)
				{
					uiLoading.SetActive(false);
					uiGDPRPopup.GetComponent<UIGDPRPopup>().Show();
				}
			}
			return;
		}

		if (GameSettings.instance == null) {
			return;
		}

		if (! wasLoaded) {
			wasLoaded = true;
			
			// The debug log forwarder added in Awake is kept only when the runtime config asks for
			// debugging.
			if (GameSettings.instance.runtime_settings.debug == 1) {
				Debug.Log("Enable Ads Debugging");
				StartCoroutine(GameEventDebug.BackgroundTask(
					"https://analytics.example/debug/ballscontrol?version=" + Application.version
				));
			} else {
				Application.logMessageReceived -= GameEventDebug.Handle;
			}

			Debug.Log("booster scheme" + GameSettings.instance.settings[0].booster_scheme);

			InitGame();
		}

		if (BoostManager.IsColor) {
			// The colour booster cycles the shared gradient once per second.
			colorGradient = allColorsGradient.Evaluate(Time.time % 1f);
		}

		if (! IsLevelPlaying()) {
			return;
		}

		// While the finish animation runs, nothing below executes.
		if (nextLevelTimer > 0) {
			if (nextLevelTimer < Time.time) {
				if (switchToPauseOnNextLevel) {
					instance.state = GState.LevelPaused;
				}
				else {
					nextLevelTimer = 0;
					InitLevel();
				}
			}

			return;
		}

		// A pending deadline triggers the world save; with none pending, a new one is scheduled
		// once getTimestamp(true) is more than 5 past storage.lastSavedTime.
		if (saveAfter > 0 && saveAfter < Time.time) {
			saveAfter = 0;
			world.SaveLevel();
		}
		else if (
			saveAfter == 0 &&
			GameStorage.getTimestamp(true) - storage.lastSavedTime > 5
		) {
			SaveLevel();
		}

		// showBallAds holds a deadline; the ad is shown once after it passes and the deadline is
		// cleared.
		if (UIBallPanelScript.showBallAds > 0 &&
			UIBallPanelScript.showBallAds < Time.time)
		{
			UIBallPanelScript.showBallAds = 0;

			AdsManager.Show(
				GameSettings.instance.ads_settings.ball, 
				"ball", () => {
				}
			);
		}

		BoostManager.UpdateAll();

		// Level Complete
		luActiveSpotsCount = spots.FindAll(spot => {
			return spot.state == SpotState.Active;
		}).Count;
		// Completion checks the spot list, not the active count, so the level ends once every spot
		// has been removed from it.
		if (spots.Count == 0) {
			NextLevel();
			return;
		}

		if (levelTimeLimit != 0) {
			// Timeout
			if (levelTimeLimit < 0 && luActiveSpotsCount > 0) {
				GameEvent.DefaultCommit("level_timeout", "");
				FinishLevelAnimation(GameSettings.instance.GetMessage("time_out_upgrades").
					Replace("##", GetLevelTimeLimit(1).ToString()), Popup.Fail
				);

				return;
			}

			if (skipTimerUntil < Time.time) {
				levelTimeLimit -= Time.deltaTime;

				// The fill is the remaining time over the current attempt's limit.
				uiTimerPanel.GetComponentInChildren<Image>().fillAmount =
					levelTimeLimit / GetLevelTimeLimit();
			}
		}

		if (AdsManager.isBannerHidden && !storage.noAdsEnabled) {
			AdsManager.ShowBanner();
		}

		balls.RemoveAll(p => !p.ballEnabled);

		// When spots changed, entries whose objects are gone are dropped and balls with no spot of
		// their colour explode.
		if (spotsWasChanged) {
			spots.RemoveAll(g => g == null || g.gameObject == null);

			balls.ForEach(b => {
				if (!spots.Exists(sp => sp.ball.id == b.settings.id)) {
					b.ExplosionAnimation();
					b.Destroy();
				}
			});
		}

		// The magneto booster replaces each spot's own range with value / 2, compared against
		// squared distance.
		float autoAttractDist = 0f;
		if (BoostManager.IsMagneto) {
			autoAttractDist = BoostManager.magneto.value / 2f;
		}

		for (int i = 0; i < balls.Count; i++) {
			// if ball is in air, and their's spot is not set
			if (balls[i].targetSpot == null ||
				balls[i].targetSpot.state != SpotState.Active) {

				int attractingSpot = -1;
				float attractingSpotDist = 1000f;

				for (int j = 0; j < spots.Count; j ++) {
					if (spots[j].state != SpotState.Active) {
						continue;
					}

					if (spots[j].CanAttract(balls[i].settings.id) || BoostManager.IsColor) {
						// size_autopull² / 4 is compared with squared distance, so the reach is
						// size_autopull / 2: size 3 gives a threshold of 2.25, a radius of 1.5.
						float dist = spots[j].settings.size_autopull *
							spots[j].settings.size_autopull / 4;
						if (autoAttractDist > 0) {
							dist = autoAttractDist;
						}

						float distanceBetweenSpot =
							(balls[i].transform.position - spots[j].transform.position).
							sqrMagnitude;

						// && binds tighter than ||, so an auto ball is drawn to any active auto
						// spot regardless of distance; among all matches, the nearest spot wins.
						if (distanceBetweenSpot < dist ||
							world.BallAuto(balls[i].settings.id) && spots[j].isAutoSpot) {
							if (distanceBetweenSpot < attractingSpotDist) {
								attractingSpotDist = distanceBetweenSpot;
								attractingSpot = j;
							}
						}
					}
				}

				if (attractingSpot > -1) {
					balls[i].targetSpot = spots[attractingSpot];
					balls[i].autoTarget = true;
				}
			}
		}

		// Wave
		spotColorsInGame.Clear();
		autoTopColors.Clear();

		for (int i = 0; i < spots.Count; i++) {
			if (spots[i].state == SpotState.Active) {
				spotColorsInGame.UnionWith(spots[i].colors);

				if (world.BallAuto(spots[i].ball.id)) {
					autoTopColors.Add(spots[i].ball.id);
				}
			}

		}

		if(spotColorsInGameArray.Length != spotColorsInGame.Count){
			System.Array.Resize(ref spotColorsInGameArray, spotColorsInGame.Count);
		}
		spotColorsInGame.CopyTo(spotColorsInGameArray);

		// Indexed directly by ball id, counting the balls of each colour now on the field.
		int[] ballsInGameCount = new int[30];
		for (int i = 0; i < balls.Count; i++) {
			ballsInGameCount[balls[i].settings.id]++;
		}

		int nonAutoColorsCountInLevel = 0;
		foreach (int color in spotColorsInGame) {
			if(!world.BallAuto(color) ){
				nonAutoColorsCountInLevel ++;
			}
		}

		int nonAutoWaveBallCount = instance.world.Settings().balls_count_nonauto;
		int autoWaveBallCount = instance.world.Settings().balls_count_auto;

		// With no non-auto colour among the active spots, the auto colours also get the non-auto
		// ball budget.
		if(nonAutoColorsCountInLevel == 0){
			autoWaveBallCount += nonAutoWaveBallCount;
		}

		// The budget is split per colour with a floor of 1: 10 balls over 3 colours gives 3 each,
		// and 6 over 8 gives 1.
		int ballPerNonAutoWave = Mathf.Max(
			1,
			nonAutoWaveBallCount / Mathf.Max(nonAutoColorsCountInLevel, 1)
		);
		int ballPerAutoWave = Mathf.Max(
			1,
			autoWaveBallCount / Mathf.Max(autoTopColors.Count, 1)
		);
		foreach (int ballId in spotColorsInGame) {
			// A wave starts only for a colour with no balls and no wave; its first ball comes
			// after wave_period_ball3, and auto colours with no active auto spot get a single
			// ball.
			if(ballsInGameCount[ballId] == 0 &&
				waves.Find(w => w.ball == ballId) == null)
			{
				WaveConfig wConfig = new WaveConfig();
				wConfig.ball = ballId;
				wConfig.nextTime =
					Time.time + instance.world.Settings().wave_period_ball3;
				if (world.BallAuto(ballId)) {
					if (autoTopColors.Contains(ballId)) {
						wConfig.ballsLeft = ballPerAutoWave;
					}else{
						wConfig.ballsLeft = 1;
					}
				} else {
					wConfig.ballsLeft = ballPerNonAutoWave;
				}

				waves.Add(wConfig);
			}
		}

		foreach (WaveConfig wConfig in waves) {
			// Each wave releases at most one ball per frame.
			if (wConfig.nextTime < Time.time && wConfig.ballsLeft > 0) {
				PlaceBall(wConfig.ball);
				wConfig.ballsLeft--;
				wConfig.nextTime =
					Time.time + instance.world.Settings().wave_ball_delay;
			}
		}

		// Remove dead waves
		waves.RemoveAll(w => w.ballsLeft <= 0);

		// Additional booster balls
		if (BoostManager.IsFlood) {
			// Flood booster cap: non-auto budget plus floodValue, plus the auto budget while any
			// active auto spot exists.
			int maxBallCount = instance.world.Settings().balls_count_nonauto +
				BoostManager.floodValue;
			if (autoTopColors.Count > 0)
			{
				maxBallCount += instance.world.Settings().balls_count_auto;
			}

			if (balls.Count < maxBallCount &&
				nextBoosterBall < Time.time &&
				spotColorsInGameArray.Length > 0) {

				PlaceBall(
					spotColorsInGameArray[Random.Range(0, spotColorsInGameArray.Length)]
				);
				nextBoosterBall =
					Time.time + instance.world.Settings().wave_ball_delay;
			}
		}

		// Cleared last so this frame's changes are handled exactly once.
		spotsWasChanged = false;
	}

	int timeLevelAnim = 0;

	public void UISetScoreText(BigInteger score) {
		// Below 10^9, a thin space goes before each group of three digits counted from the right:
		// 1234567 becomes 1 234 567 and 1000 becomes 1 000, while 999 is left as is.
		if (score < BigInteger.Pow(10, 9)) {
			string s = score.ToString();
			var digits = s.Length;
			string withDelimeter = string.Empty;
			

			for (var i = 0; i < digits; i ++) {
				if (digits > 3 && i < digits - 1 && (digits - i) % 3 == 1) {
					withDelimeter += s[i] + "\u2009";
				}
				else {
					withDelimeter += s[i];
				}
			}

			scoreText.text = withDelimeter;
		} else {
			scoreText.text = UITools.NumberToText(score);
		}
	}

	public bool spotsWasChanged;
	public int luActiveSpotsCount;
	public int lastMaxBall;
	public int lastSpotAutoCount;

	bool updatesWasAvaliable = false;
	bool unlocksWasAvaliable = false;
	int lastNewColor = 0;

	/// <summary>
	/// Set by UpdateUI and consumed in LateUpdate, so many UpdateUI calls in a frame cost a single
	/// DoUpdateUI.
	/// </summary>
	bool needUIUpdate;

	public void LateUpdate () {
		if (needUIUpdate) {
			needUIUpdate = false;
			DoUpdateUI();
		}
	}

	public void UpdateUI() {
		needUIUpdate = true;
	}

	/// <summary>
	/// The score text is left alone while AddNonLevelScore's tween runs on it.
	/// </summary>
	public void DoUpdateUI () {
		if(!LeanTween.isTweening(scoreText.gameObject)){
			UISetScoreText(world.Score());
		}
		levelText.text = GameSettings.instance.GetMessage("level") + " " + world.Level ();

		luActiveSpotsCount = spots.FindAll(spot => {
			return spot.state == SpotState.Active;
		}).Count;

		// Both statics are zeroed before the panels refresh; the resulting maxBall decides the
		// flags: 0 means nothing to buy, and a maxBall whose level is still 0 means an unlock,
		// announced once per colour.
		UIBallPanelScript.maxBall = 0;
		UIBallPanelScript.updragesBall = 0;
		uiBalls.ForEach (x => {
			x.Refresh ();
		});

		if(UIBallPanelScript.maxBall == 0){
			updatesWasAvaliable = false;
			unlocksWasAvaliable = false;
		} else {
			updatesWasAvaliable = true;

			if(world.BallLevel(UIBallPanelScript.maxBall) == 0 ){
				unlocksWasAvaliable = true;
				if( UIBallPanelScript.maxBall != lastNewColor ){
					lastNewColor = UIBallPanelScript.maxBall;
					Messages.instance.AddColoredMessage( world.MessageNewColor(),
						world.GetBall(UIBallPanelScript.maxBall).color );
				}
			} else {
				lastNewColor = 0;
			}
		}

		int panelCount = 0;
		if (BoostManager.score != null &&
			BoostManager.score.AvaliableIn() == 0)
		{
			panelCount ++;
		}
		if (BoostManager.flood != null &&
			BoostManager.flood.AvaliableIn() == 0)
		{
			panelCount ++;
		}

		foreach(UIBoosterPanelScript i in
			uiBottomBallsPanel.GetComponentsInChildren<UIBoosterPanelScript>()) {
			i.Refresh();
		}

		// The unlock tutorial runs at most once, and only in the first world while spots are
		// active; its flag is saved at once.
		if (world.isFirst() &&
			storage.tutorial_unlocks &&
			unlocksWasAvaliable &&
			luActiveSpotsCount > 0
		) {
			if (world.BallLevel(2) == 0) {
				GameEvent.DefaultCommit( "tutorial_unlock_start", "" );

				LeanTween.delayedCall(1.1f, ()=>{
					if(world.BallLevel(2) == 0){
						Messages.instance.RunUpgradeBallTutorial(2);
					}
				});
			}

			storage.tutorial_unlocks = false;
			storage.Save();
		}
	}

	/// <summary>
	/// The leave hook for the current state runs before the enter hook for the new one, and only
	/// then is state assigned.
	/// </summary>
	public void setState (GState newState) {
		if (newState == state) {
			return;
		}

		if (state == GState.LevelPaused) {
			unsetStateLevelPaused();
		}

		if (state == GState.LevelPlaying) {
			unsetStateLevelPlaying();
		}

		if (newState == GState.LevelPaused) {
			setStateLevelPaused();
		}

		if (newState == GState.LevelPlaying) {
			setStateLevelPlaying();
		}

		state = newState;
	}

	public void setStateLevelPlaying () {
	}

	public void unsetStateLevelPlaying () {
	}

	/// <summary>
	/// Shows the stored bigText with a smaller second line; unsetStateLevelPaused clears both.
	/// </summary>
	public void setStateLevelPaused () {
		uiBigText.GetComponent<Text>().text = bigText + "\n<size=30>TAP TO PLAY</size>";
	}

	public void unsetStateLevelPaused () {
		bigText = string.Empty;
		uiBigText.GetComponent<Text>().text = string.Empty;
	}

	public void DebugToggle () {
		if(BuildSettings.instance.debugEnabled){
			uiDebugBar.SetActive(!uiDebugBar.activeSelf);
		}
	}

	/// <summary>
	/// Replaces storage with a fresh save, resets game-centre data and rebuilds the current level.
	/// </summary>
	public void DebugReset () {
		storage = new GameStorage();
		storage.Save();

		uiDebugBar.SetActive(false);

		GameCenterManager.Reset();

		instance.state = GState.LevelPlaying;

		DoUpdateUI();
		InitLevel();
	}

	public void DebugNext () {
		AddScore(GetLevelGoal());

		NextLevel();
	}

	/// <summary>
	/// Cycles worlds 1 → 2 → 3 → 1.
	/// </summary>
	public void DebugWorld () {
		if (world.id == 1) {
			InitWorld(2);
		}else if (world.id == 2) {
			InitWorld(3);
		}else{
			InitWorld(1);
		}
	}

	public void DebugAds () {
		instance.storage.noAdsEnabled = !instance.storage.noAdsEnabled;
		instance.UpdateNoAdsState();
	}

	/// <summary>
	/// Raises the score to at least 1000, then adds ten times itself: 500 becomes 1500 and then
	/// 16500.
	/// </summary>
	public void DebugScore()
	{
		if (world.Score() < 1000) {
			world.AddScore(1000);
		}
		world.AddScore(world.Score() * 10);
		storage.Save();
		UpdateUI();
	}

	void OnApplicationPause (bool isPaused) {
		Debug.Log("OnApplicationPause " + isPaused);

		// Runs on resume only after the first load, since dailyWord and the quests exist only
		// after InitGame.
		if (isPaused == false && wasLoaded == true) {
			Debug.Log("return to game");

			if (!UIPopupScript.showed) {
				CalcOfflineProfit();
			}
			NotificationManager.TrackNotifications();

			dailyWord.Refresh();
			questWord.UpdateStatus(false);
			questNoAds.UpdateStatus();
		}
	}

	/// <summary>
	/// Unparsable dates reset both to now and return without a popup.
	/// </summary>
	public void CalcDailyBonus() {
		System.DateTime dailyBonusUpdate;
		System.DateTime dailyBonusStart;
		try {
			dailyBonusUpdate = System.DateTime.ParseExact(
				storage.dailyBonusUpdate,
				GameConstants.timeFormat,
				null
			).Date; // Zerotime
			dailyBonusStart = System.DateTime.ParseExact(
				storage.dailyBonusStart,
				GameConstants.timeFormat,
				null
			).Date; // Zerotime
		}
		catch {
			storage.dailyBonusStart = storage.dailyBonusUpdate =
				System.DateTime.Now.ToString(GameConstants.timeFormat);
			storage.Save();
			return;
		}

		// Whole calendar days since the last update; 0 means the bonus was already handled today.
		int dayPassed = System.DateTime.Now.Date.Subtract(dailyBonusUpdate).Days;

		if (dayPassed > 0) {
			// With no streak or a gap of more than one day, the day is recalculated from the start
			// date and clamped to 1..7, and a gap resets it to day 1: a start 3 days ago, a visit
			// yesterday and last day 0 give day 3, stored as 2.
			if (storage.dailyBonusLastDay == 0 || dayPassed > 1) {
				int daysFromStart = System.DateTime.Now.Date.Subtract(dailyBonusStart).Days;
				daysFromStart = Mathf.Clamp(daysFromStart, 1, 7);

				// Player skipped more than 2 days, return to 1st day of rewards
				if (dayPassed > 1) {
					daysFromStart = 1;
				}
				storage.dailyBonusLastDay = daysFromStart - 1;
			}

			// The popup shows day lastDay + 1, so it only appears while that is 7 or less.
			if (storage.dailyBonusLastDay <= 6) {
				uiDailyBonusPopup.GetComponent<UIDailyBonusPopup>().
					Show(storage.dailyBonusLastDay + 1);
			}
		}
	}

	/// <summary>
	/// Offline time is capped at offline_cap_max minutes and must reach offline_cap_min minutes;
	/// whole minutes of score booster overlap add (value - 1) extra minutes each.
	/// </summary>
	void CalcOfflineProfit () {
		bool showedPopup = false;

		int savedAt = storage.WorldSavedTime(world.id);
		int offlineSeconds = Mathf.Min(
			instance.world.Settings().offline_cap_max * 60,
			GameStorage.getTimestamp(false) - savedAt
		);

		if (savedAt > 0 &&
			offlineSeconds >= instance.world.Settings().offline_cap_min * 60)
		{
			int scoreSavedAt = Mathf.Min(
				storage.BoostEndAt(BoostManager.score.settings.id),
				GameStorage.getTimestamp(true)
			);
			int scoreBoosterOfflineTime = Mathf.Min(
				BoostManager.score.settings.duration / 60,
				(scoreSavedAt - storage.lastSavedTime) / 60
			);

			if (scoreBoosterOfflineTime > 0) {
				Debug.Log("Extra time for score bonus " + scoreBoosterOfflineTime);
				offlineSeconds += scoreBoosterOfflineTime * 60 *
					(BoostManager.score.settings.value - 1);
			}

			BigInteger totalScore = 0;
			foreach(BallSettings bs in world.GetPrimaryBalls()){
				int ballLevel = world.BallLevel(bs.id);

				if (ballLevel > 0) {
					// Per leveled ball: seconds × balls per spot × multiplier, divided by 60 at
					// the end: 600 s, 2 balls, multipliers 10 and 30 give 48000 / 60 = 800.
					totalScore += offlineSeconds *
						instance.world.Settings().offline_balls_per_spot *
						bs.WaveMultiplier(ballLevel);
				}
			}
			totalScore /= 60;

			if (totalScore > 0) {
				storage.offlineCollectValue += totalScore;
				storage.Save();

				uiPopup.GetComponent<UIPopupScript>().ShowPopop();

				UpdateUI();

				showedPopup = true;

				questNoAds.forceSpecialPopup = true;
			}
		}

		// The daily bonus is checked only when no offline popup was shown.
		if (!showedPopup) {
			CalcDailyBonus();
		}
	}

	public void ClickLeaderboards () {
		GameCenterManager.Show();
	}

	public void ClickSound () {
		storage.soundEnabled = !storage.soundEnabled;
		if (storage.soundEnabled) {
			GameEvent.DefaultCommit("sound_on", "");
		}
		else {
			GameEvent.DefaultCommit("sound_off", "");
		}
		UpdateUI();
	}

	/// <summary>
	/// Without a banner the bottom panel moves down 110 units into the banner's space; ball
	/// clipping is updated afterwards for the new layout.
	/// </summary>
	public void UpdateNoAdsState() {
		if (instance.storage.noAdsEnabled || ! BuildSettings.instance.adsEnabled) {
			AdsManager.HideBanner();
			uiBottomPanel.GetComponent<RectTransform>().anchoredPosition =
				new Vector2(0, -110);
		} else {
			uiBottomPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			AdsManager.ShowBanner();
		}

		Ball.UpdateClipping();
	}
}
