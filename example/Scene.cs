/*
 * Creates every object from code through small helpers: New makes a named object at a local offset
 * under an optional parent, and the other helpers each add one component or child on top of it,
 * such as an image, a text, a button or a popup backdrop. Templates are parented under the holder
 * in prefabs and later handed to GameState and the popup scripts by field. A button whose target
 * script already exists is bound when it is created. The rest are made with no listener and wired
 * through onClick once their target is built. Every sprite slot gets a new 4x4 sprite from Art and
 * every sound slot a new AudioClip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The game's one scene as Unity would load it: camera, world objects, the canvas with every panel
/// and popup, the prefabs (kept under an inactive holder) and GameState, whose fields point at them.
/// GameState is made last, so its Awake finds every other script awake.
/// </summary>
public static class Scene {
	/// <summary>
	/// Holder for all templates. It must be set before the first Prefab call: New skips SetParent
	/// for a null parent, so a template made earlier would land at the root.
	/// </summary>
	static GameObject prefabs;

	public static void Build() {
		GameObject cameraObject = New("Main Camera");
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		// An orthographic size of 8.6 is half the view's height, so the camera shows 17.2 world
		// units from top to bottom.
		camera.orthographicSize = 8.6f;

		prefabs = New("Prefabs");
		// Deactivated before any template is parented to it, so every prefab below starts inactive
		// in the hierarchy.
		prefabs.SetActive(false);

		GameObject background = New("Background");
		// No sprite is set here; GameState gets the object itself as its background.
		background.AddComponent<SpriteRenderer>();

		GameWorldObjects worldObjects = New("GameWorldObjects").AddComponent<GameWorldObjects>();
		worldObjects.firstBackground = Art();
		worldObjects.firstWin = new AudioClip();
		worldObjects.planetsBackground = Art();
		worldObjects.planetsWin = new AudioClip();
		// Arrays of 30 new sprites each, so valid indices into planets and sports run from 0 to
		// 29.
		worldObjects.planets = Arts(30);
		worldObjects.planetLocked = Art();
		worldObjects.sports = Arts(30);
		worldObjects.sportLocked = Art();
		worldObjects.sportBackground = Art();
		worldObjects.sportsStart = new AudioClip();
		worldObjects.sportsWin = new AudioClip();

		GameResources resources = New("GameResources").AddComponent<GameResources>();
		// Seven sprites, with indices 0 to 6.
		resources.boosterSprites = Arts(7);
		resources.soundChestOpen = new AudioClip();
		resources.soundChestPrize = new AudioClip();
		resources.soundChestFlash = new AudioClip();
		resources.soundChestAppearence = new AudioClip();
		resources.soundCoinsCollect = new AudioClip();
		resources.soundPulse = new AudioClip();

		// Added with no fields set.
		New("Messages").AddComponent<Messages>();

		// Prefabs
		GameObject scoreBall = Prefab("ScoreBall");
		// Made before the spot templates because SpotPrefab hands this template to each Spot.
		scoreBall.AddComponent<SpriteRenderer>().sprite = Art();
		scoreBall.AddComponent<ScoreBall>();

		GameObject ball = Prefab("Ball");
		ball.AddComponent<SpriteRenderer>().sprite = Art();
		ball.AddComponent<Ball>();

		GameObject particle = Prefab("CollisionParticle");
		particle.AddComponent<ParticleSystem>();
		GameObject boom = Prefab("Boom");
		boom.AddComponent<ParticleSystem>();
		GameObject hand = Prefab("Hand");
		hand.AddComponent<SpriteRenderer>().sprite = Art();
		GameObject spotProgress = Prefab("UISpotProgress");
		// The fill image sits at the template's origin, because Img defaults both offsets to zero.
		Img("UISpotProgressFill", spotProgress);

		// Two child sprites, so this template gets SpotFirstSprite1 and SpotFirstSprite2. The
		// renderer script is added after Spot, which SpotPrefab has already attached.
		GameObject spotFirst = SpotPrefab("SpotFirst", 2, scoreBall);
		SpotRendererFirst first = spotFirst.AddComponent<SpotRendererFirst>();
		first.sounds = Sounds(18);
		first.soundsNew = Sounds(18);
		first.spotFinish = new AudioClip();
		first.nonAutoMaterial = new Material();
		first.autoMaterial = new Material();

		// Three child sprites, SpotSpaceSprite1 to SpotSpaceSprite3, and 24 sounds.
		GameObject spotSpace = SpotPrefab("SpotSpace", 3, scoreBall);
		SpotRendererSpace space = spotSpace.AddComponent<SpotRendererSpace>();
		space.sounds = Sounds(24);
		space.spotFinish = new AudioClip();

		GameObject spotSport = SpotPrefab("SpotSport", 3, scoreBall);
		SpotRendererSport sport = spotSport.AddComponent<SpotRendererSport>();
		sport.soundSequenceSize = 4;
		sport.sounds = Sounds(12);
		sport.spotFinish = new AudioClip();

		GameObject dailyLetter = Prefab("DailyLetter");
		New("DailyLetterSprite", dailyLetter).AddComponent<SpriteRenderer>().sprite = Art();
		GameObject dailyLetterText = New("DailyLetterText", dailyLetter);
		dailyLetterText.AddComponent<TextMeshPro>();
		// The MeshRenderer sits beside TextMeshPro, as on the spot labels that SpotPrefab makes.
		dailyLetterText.AddComponent<MeshRenderer>();

		GameObject wordLetter = Prefab("UIWordLetter");
		// One letter template is shared by both UIDailyWord components, the one in the top bar and
		// the one in the daily word popup.
		wordLetter.AddComponent<Text>();

		// Texts: level, multiplier, cost, auto. Images: panel, ball, cost border, lock, auto.
		GameObject ballPanel = Prefab("UIBallPanel");
		ballPanel.AddComponent<Image>();
		// The whole ball panel is the button, while the booster panel below puts its Button only
		// on the boost border.
		ballPanel.AddComponent<Button>();
		UIBallPanelScript ballPanelScript = ballPanel.AddComponent<UIBallPanelScript>();
		ballPanelScript.unlockedBall = Art();
		ballPanelScript.lockedBall = Art();
		// Children are created in the order the comment above lists their texts and images; moving
		// a line here changes that order.
		Label("UIBallLevel", ballPanel, 0, 70);
		Img("UIBallImage", ballPanel, 0, 10);
		Label("UIBallMultiplier", ballPanel, 0, 10);
		// The cost label is a child of the cost border image, so it moves with it. The auto text
		// nests the same way under UIBallAuto.
		Label("UIBallCost", Img("UIBallCostBorder", ballPanel, 0, -60).gameObject);
		Img("UIBallLock", ballPanel, 0, -60);
		Label("UIBallAutoText", Img("UIBallAuto", ballPanel, 0, -110).gameObject);

		// Texts: boost, title, duration. Images: panel, boost border, ads, lock, icon.
		GameObject boosterPanel = Prefab("UIBoosterPanel");
		boosterPanel.AddComponent<Image>();
		boosterPanel.AddComponent<UIBoosterPanelScript>();
		Image boostBorder = Img("UIBoosterBoostBorder", boosterPanel, 0, -90);
		// Btn is not used here, so the border keeps the Image from Img and only gains a Button
		// with no listener.
		boostBorder.gameObject.AddComponent<Button>();
		Label("UIBoosterBoostText", boostBorder.gameObject);
		Img("UIBoosterAds", boosterPanel, 60, -90);
		Img("UIBoosterLock", boosterPanel, 0, 20);
		Img("UIBoosterIcon", boosterPanel, 0, 20);
		Label("UIBoosterTitle", boosterPanel, 0, 80);
		Label("UIBoosterDuration", boosterPanel, 0, -40);

		GameObject achievementBall = Prefab("UIAchievementBall");
		achievementBall.AddComponent<UIAchievementBall>();
		Img("UIAchievementBallIcon", achievementBall);
		Img("UIAchievementBallBack", achievementBall);

		// Canvas
		GameObject uiRoot = New("UIRoot");
		// The root's size is set to the scaler's reference resolution, 750 by 1334.
		uiRoot.AddComponent<CanvasScaler>().referenceResolution = new Vector2(750f, 1334f);
		uiRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 1334f);
		GameObject uiSafe = New("UISafe", uiRoot);
		// Anchors from (0,0) to (1,1) with a zero size delta make UISafe fill UIRoot exactly.
		Anchor(uiSafe, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);

		// Created first under UISafe, so every later sibling is drawn over it.
		Img("UIFullscreenButton", uiSafe).gameObject.AddComponent<UIFullscreenButton>();

		// With UISafe centred on a canvas 1334 high, y 560 puts the top bar's origin 107 units
		// below the top edge (667 minus 560).
		GameObject uiTop = New("UITop", uiSafe, 0, 560);
		Label("UIScoreText", uiTop, 0, 40);
		Label("UILevelText", uiTop, 0, -20);
		GameObject topDailyWord = New("UITopDailyWord", uiTop, 0, -90);
		New("UITopDailyWordLetters", topDailyWord).AddComponent<UIDailyWord>().letterPrefab = wordLetter;
		// No listener yet: the settings popup script is made further down, and its Show is added
		// once it exists.
		Button settingsButton = Btn("SettingsButton", uiTop, null, 320, 40);
		Button worldButton = Btn("WorldButton", uiTop, null, -320, 40);
		GameObject worldNotification = Img("UIWorldNotification", worldButton.gameObject, 30, 30).gameObject;
		// Wired to GameState's DebugToggle near the end, after GameState is created.
		Button debugToggle = Btn("DebugToggleButton", uiTop, null, -320, -60);

		GameObject quests = New("UIQuests", uiTop, 320, -150);
		GameObject questBooster = Quest("QuestBoosterButton", quests);
		GameObject questWord = Quest("QuestWordButton", quests);
		GameObject questCoins = Quest("QuestCoinsButton", quests);
		GameObject questNoAds = Quest("QuestNoAdsButton", quests);
		// Only the no-ads quest gets this extra image.
		Img("QuestNoAdsButtonSpecial", questNoAds);

		GameObject iconStack = New("UIIconStack", uiTop, -320, -150);
		iconStack.AddComponent<UIIconStack>();
		for (int i = 0; i < 3; i++) {
			// Three images stacked 80 units apart, at y 0, -80 and -160.
			Img("UIIconStack" + i, iconStack, 0, -80 * i);
		}

		GameObject timerPanel = New("UITimerPanel", uiTop, 0, -160);
		timerPanel.AddComponent<CanvasGroup>();
		Img("UITimerFill", timerPanel);
		GameObject timerText = Label("UITimerText", timerPanel).gameObject;
		// The text object is captured before the panel is hidden. GameState receives both, and the
		// panel stays off until something activates it.
		timerPanel.SetActive(false);

		GameObject messageGroup = New("UIMessageCanvasGroup", uiSafe, 0, 250);
		messageGroup.AddComponent<CanvasGroup>();
		Label("UIMessageText", messageGroup);

		GameObject bigText = Label("UIBigText", uiSafe).gameObject;
		bigText.AddComponent<CanvasGroup>();

		GameObject tutorialUpgrade = New("UITutorialUpgrade", uiSafe, 0, -300);
		Label("UITutorialUpgradeText", tutorialUpgrade);

		GameObject fade = Img("UIFade", uiSafe).gameObject;
		// Black with zero alpha, so the fade starts fully transparent.
		fade.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

		// The bottom bar sits on the canvas bottom; its content grows to the right from the left edge.
		GameObject bottomPanel = New("UIBottomPanel", uiSafe);
		Vector2 bottom = new Vector2(0.5f, 0f);
		// Bottom-centre anchors and pivot with a 750 by 310 size give a full-width bar whose
		// bottom edge lies on UISafe's bottom.
		Anchor(bottomPanel, bottom, bottom, bottom, new Vector2(750f, 310f));
		// Measured from the bar's bottom pivot, y 340 places the message 30 units above the top of
		// the 310-unit bar.
		GameObject bottomMessage = Label("UIBottomMessage", bottomPanel, 0, 340).gameObject;
		GameObject ballScrollView = New("UIBallScrollView", bottomPanel);
		Anchor(ballScrollView, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
		ScrollRect scrollRect = ballScrollView.AddComponent<ScrollRect>();
		GameObject viewport = New("UIBallsViewport", ballScrollView);
		Anchor(viewport, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
		scrollRect.viewport = viewport.GetComponent<RectTransform>();
		GameObject ballsPanel = New("UIBallsPanel", viewport);
		// Both horizontal anchors at 0 make the 750 width absolute from the left edge. Vertical
		// anchors from 0 to 1 with a zero height delta match the viewport's height.
		Anchor(ballsPanel, Vector2.zero, Vector2.up, Vector2.zero, new Vector2(750f, 0f));

		// Two shortcuts of four images each (frame, icon button, lock, ads badge) and a text.
		GameObject shortcuts = New("UIBoosterShortcuts", uiSafe);
		// Bottom-left anchors and pivot. The 220 height fits two frames placed 110 apart, at y 0
		// and y 110.
		Anchor(shortcuts, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(105f, 220f));
		shortcuts.AddComponent<UiBoosterShortcuts>();
		for (int i = 0; i < 2; i++) {
			GameObject frame = Img("BoosterShortcut" + i + "Frame", shortcuts, 0, 110 * i).gameObject;
			// The shortcut button is the frame's first child and gets no listener here.
			Btn("BoosterShortcut" + i, frame, null);
			Img("BoosterShortcut" + i + "Lock", frame);
			// The ads badge sits 30 units up and to the right of the frame's centre and has its
			// own CanvasGroup.
			Img("BoosterShortcut" + i + "Ads", frame, 30, 30).gameObject.AddComponent<CanvasGroup>();
			Label("BoosterShortcut" + i + "Text", frame, 0, -40);
		}

		GameObject finger = Img("UIFinger", uiSafe).gameObject;
		finger.SetActive(false);

		// Parented to UIRoot beside UISafe and made after it, so it draws over it; it is left
		// active.
		GameObject loading = Img("UILoading", uiRoot).gameObject;
		for (int i = 0; i < 3; i++) {
			GameObject loadingBall = New("UILoadingBall" + i, loading);
			UILoadingBall lb = loadingBall.AddComponent<UILoadingBall>();
			lb.id = i;
			// The delays step by a third: 0, 0.333 and 0.667 for the three balls.
			lb.delay = i / 3f;
			lb.firstWorld = Art();
			lb.secondWorld = Arts(3);
			lb.thirdWorld = Arts(3);
			Img("UILoadingBallImage", loadingBall);
		}

		// Popups
		GameObject gdpr = Popup("UIGDPRPopup", uiRoot, false);
		UIGDPRPopup gdprPopup = gdpr.AddComponent<UIGDPRPopup>();
		gdprPopup.checkedOn = Art();
		gdprPopup.checkedOff = Art();
		Label("GDPRTitle", gdpr, 0, 400);
		Label("GDPRTextTop", gdpr, 0, 200);
		// The popup script is added before its buttons so that its methods can be bound directly
		// as listeners.
		Btn("GDPRPrivacyButton", gdpr, gdprPopup.ClickPrivacy, 0, 80);
		Button accept = Btn("GDPRAcceptButton", gdpr, gdprPopup.ClickAccept, -250, -80);
		Img("GDPRAcceptCheck", accept.gameObject);
		Label("GDPRTextBottom", gdpr, 50, -80);
		// BtnText adds a centred child label named GDPROKButtonText.
		BtnText("GDPROKButton", gdpr, gdprPopup.ClickOK, 0, -300);

		GameObject settings = Popup("UISettingsPopup", uiRoot, false);
		UISettingsPopup settingsPopup = settings.AddComponent<UISettingsPopup>();
		settingsPopup.textTitle = Label("SettingsTitle", settings, 0, 300);
		settingsPopup.buttonSound = BtnText("SettingsSoundButton", settings, settingsPopup.ClickSound, 0, 180);
		settingsPopup.buttonVibro = BtnText("SettingsVibroButton", settings, settingsPopup.ClickVibro, 0, 80);
		settingsPopup.buttonRestore = BtnText("SettingsRestoreButton", settings, settingsPopup.ClickRestore, 0, -20);
		settingsPopup.buttonLeaderboards = BtnText("SettingsLeaderboardsButton", settings, settingsPopup.ClickLeaderboards, 0, -120);
		settingsPopup.buttonWithdrawConsent = BtnText("SettingsWithdrawConsentButton", settings, settingsPopup.ClickWithdrawConsent, 0, -220);
		// Top-right close button at (300, 400), with no text label.
		Btn("SettingsCloseButton", settings, settingsPopup.Close, 300, 400);
		// One 0.3-second Enter clip with no events.
		Animate(settings, Clip("Enter", 0.3f));
		settingsButton.onClick.AddListener(settingsPopup.Show);

		// Texts: question, confirm, cancel.
		GameObject withdraw = Popup("UIWithdrawConsentPopup", uiRoot, false);
		Label("WithdrawConsentText", withdraw, 0, 100);
		BtnText("WithdrawConsentConfirmButton", withdraw, settingsPopup.ClickWithdrawConsentConfirm, -150, -100);
		BtnText("WithdrawConsentCancelButton", withdraw, settingsPopup.ClickWithdrawConsentCancel, 150, -100);

		// Named UIPopup; GameState receives it as uiPopup.
		GameObject offline = Popup("UIPopup", uiRoot, false);
		UIPopupScript offlinePopup = offline.AddComponent<UIPopupScript>();
		offlinePopup.textTitle = Label("OfflineTitle", offline, 0, 300);
		offlinePopup.textValue = Label("OfflineValue", offline, 0, 100);
		offlinePopup.buttonCollect = BtnText("OfflineCollectButton", offline, offlinePopup.ClickCollect, -150, -200);
		offlinePopup.buttonCollectX2 = BtnText("OfflineCollectX2Button", offline, offlinePopup.ClickCollectX2, 150, -200);
		// The ads icon is a child of the x2 button, 60 units to the right of its centre.
		offlinePopup.adsIcon = Img("OfflineAdsIcon", offlinePopup.buttonCollectX2.gameObject, 60, 0).gameObject;
		Animate(offline, Clip("Enter", 0.3f));

		// Images: fade, collect button, then one chest per day; texts: caption, collect, then
		// label and value per day.
		GameObject dailyBonus = Popup("UIDailyBonusPopup", uiRoot, false);
		UIDailyBonusPopup dailyBonusPopup = dailyBonus.AddComponent<UIDailyBonusPopup>();
		Label("DailyBonusCaption", dailyBonus, 0, 400);
		BtnText("DailyBonusCollectButton", dailyBonus, dailyBonusPopup.ClickCollect, 0, -450);
		for (int day = 1; day <= 7; day++) {
			// Four chests per row, 180 apart, with rows 250 apart. Day 1 lands at (-270, 200) and
			// day 4 at (270, 200); day 5 wraps to (-270, -50) and day 7 ends at (90, -50).
			GameObject chest = Img("DailyBonusDay" + day, dailyBonus, -270 + 180 * ((day - 1) % 4), 200 - 250 * ((day - 1) / 4)).gameObject;
			chest.AddComponent<CanvasGroup>();
			Label("DailyBonusDay" + day + "Label", chest, 0, 60);
			Label("DailyBonusDay" + day + "Value", chest, 0, -60);
		}

		GameObject levelBonus = Popup("UILevelBonusPopup", uiRoot, false);
		UILevelBonusPopup levelBonusPopup = levelBonus.AddComponent<UILevelBonusPopup>();
		levelBonusPopup.rewardShield = Img("LevelBonusRewardShield", levelBonus, 0, 300).gameObject;
		// The reward text is a child of the shield, so deactivating the shield hides it too.
		levelBonusPopup.textReward = Label("LevelBonusReward", levelBonusPopup.rewardShield).gameObject;
		levelBonusPopup.textAmount = Label("LevelBonusAmount", levelBonus, 0, 200).gameObject;
		// Chest parts are created in the order background, bottom, top, prize, so each later part
		// draws over the earlier ones.
		levelBonusPopup.chest = New("LevelBonusChest", levelBonus);
		levelBonusPopup.chestBg = Img("LevelBonusChestBg", levelBonusPopup.chest).gameObject;
		levelBonusPopup.chestBottom = Img("LevelBonusChestBottom", levelBonusPopup.chest).gameObject;
		levelBonusPopup.chestTop = Img("LevelBonusChestTop", levelBonusPopup.chest).gameObject;
		levelBonusPopup.chestPrize = Img("LevelBonusChestPrize", levelBonusPopup.chest).gameObject;
		levelBonusPopup.prizeParticles = New("LevelBonusPrizeParticles", levelBonus).AddComponent<ParticleSystem>();
		levelBonusPopup.chestSprites = Arts(6);
		// Built from Btn plus its own label rather than BtnText, so the ads image comes before the
		// button text among the children.
		Button collect = Btn("LevelBonusCollectButton", levelBonus, levelBonusPopup.ClickCollect, 0, -250);
		Img("LevelBonusCollectAds", collect.gameObject, 100, 0);
		Label("LevelBonusCollectButtonText", collect.gameObject);
		levelBonusPopup.buttonCollect = collect.gameObject;
		// Shares the collect button's position at (0, -250).
		levelBonusPopup.buttonCollectCoins = BtnText("LevelBonusCollectCoinsButton", levelBonus, levelBonusPopup.ClickCollectCoins, 0, -250).gameObject;
		levelBonusPopup.buttonSkip = BtnText("LevelBonusSkipButton", levelBonus, levelBonusPopup.ClickSkip, 0, -400).gameObject;
		// Each event names a method the Animator calls on this popup's components at the given
		// second; renaming either side unlinks them. The Enter event fires at 0.5 s, the clip's
		// end. The chest events run at 0.3, 1.2, 1.6 and 2 s, and ChestAnimationEnds fires at the
		// end, 2.8 s.
		Animate(levelBonus,
			Clip("Enter", 0.5f, ("EnterAnimationEnds", 0.5f)),
			Clip("Chest", 2.8f, ("OnAnimationChestAppearence", 0.3f), ("OnAnimationChestOpen", 1.2f),
				("OnAnimationChestPrize", 1.6f), ("OnAnimationChestFlash", 2f), ("ChestAnimationEnds", 2.8f)),
			Clip("Collect", 1f, ("OnAnimationPulse", 0.5f)),
			Clip("CollectShake", 0.5f, ("OnAnimationPulse", 0.25f)),
			Clip("SkipEnabled", 0.3f));

		// Image 0 is the fade; texts: first line, second line, bottom prompt.
		GameObject levelTime = Popup("UILevelTimePopup", uiRoot, false);
		UILevelTimePopup levelTimePopup = levelTime.AddComponent<UILevelTimePopup>();
		Label("LevelTimeText1", levelTime, 0, 100);
		Label("LevelTimeText2", levelTime, 0, 0);
		Label("LevelTimeTextBottom", levelTime, 0, -400);
		// The tap button has no offset, so it sits at the popup's centre.
		Btn("LevelTimeTapButton", levelTime, levelTimePopup.ClickReplay);

		GameObject world = Popup("UIWorldPopup", uiRoot, false);
		UIWorldPopup worldPopup = world.AddComponent<UIWorldPopup>();
		worldPopup.textTitle = Label("WorldTitle", world, 0, 400);
		worldPopup.worldButtons = new Button[3];
		for (int i = 0; i < 3; i++) {
			// Buttons World1Button to World3Button at y 200, 0 and -200, with no listeners.
			worldPopup.worldButtons[i] = BtnText("World" + (i + 1) + "Button", world, null, 0, 200 - 200 * i);
		}
		Btn("WorldCloseButton", world, worldPopup.Close, 300, 400);
		Animate(world, Clip("Enter", 0.3f));
		worldButton.onClick.AddListener(worldPopup.Show);

		GameObject dailyWord = Popup("UIDailyWordPopup", uiRoot, false);
		UIDailyWordPopup dailyWordPopup = dailyWord.AddComponent<UIDailyWordPopup>();
		// The title, letters, timer, reward and button sit under this content holder with its
		// CanvasGroup, not on the popup root.
		dailyWordPopup.content = New("DailyWordContent", dailyWord);
		dailyWordPopup.content.AddComponent<CanvasGroup>();
		dailyWordPopup.textTitle = Label("DailyWordTitle", dailyWordPopup.content, 0, 400).gameObject;
		New("DailyWordLetters", dailyWordPopup.content, 0, 250).AddComponent<UIDailyWord>().letterPrefab = wordLetter;
		dailyWordPopup.textTimer = Label("DailyWordTimer", dailyWordPopup.content, 0, 150).gameObject;
		dailyWordPopup.reward = Img("DailyWordReward", dailyWordPopup.content).gameObject;
		dailyWordPopup.textRewardPrize = Label("DailyWordRewardPrize", dailyWordPopup.reward, 0, 60).gameObject;
		dailyWordPopup.textReward = Label("DailyWordRewardText", dailyWordPopup.reward, 0, 0).gameObject;
		dailyWordPopup.textRewardValue = Label("DailyWordRewardValue", dailyWordPopup.reward, 0, -60).gameObject;
		dailyWordPopup.textCollect = Label("DailyWordCollect", dailyWordPopup.content, 0, -200).gameObject;
		// Closes the popup. Its text label is stored separately as textButton.
		Button okButton = Btn("DailyWordOKButton", dailyWordPopup.content, dailyWordPopup.Close, 0, -350);
		dailyWordPopup.textButton = Label("DailyWordOKButtonText", okButton.gameObject).gameObject;
		// ChestClip returns a new clip on each call, so this popup and the coins popup hold
		// separate instances.
		Animate(dailyWord, Clip("Enter", 1f), ChestClip());

		GameObject coins = Popup("UICoinsPopup", uiRoot, false);
		UICoinsPopup coinsPopup = coins.AddComponent<UICoinsPopup>();
		coinsPopup.content = New("CoinsContent", coins);
		coinsPopup.content.AddComponent<CanvasGroup>();
		coinsPopup.textTitle = Label("CoinsTitle", coinsPopup.content, 0, 400).gameObject;
		coinsPopup.reward = Img("CoinsReward", coinsPopup.content).gameObject;
		coinsPopup.textRewardPrize = Label("CoinsRewardPrize", coinsPopup.reward, 0, 60).gameObject;
		coinsPopup.textReward = Label("CoinsRewardText", coinsPopup.reward, 0, 0).gameObject;
		coinsPopup.textRewardValue = Label("CoinsRewardValue", coinsPopup.reward, 0, -60).gameObject;
		Button chestButton = Btn("CoinsChestButton", coinsPopup.content, coinsPopup.OpenChest, 0, -300);
		coinsPopup.button = chestButton.gameObject;
		coinsPopup.textButton = Label("CoinsChestButtonText", chestButton.gameObject).gameObject;
		coinsPopup.adsIcon = Img("CoinsAdsIcon", chestButton.gameObject, 80, 0).gameObject;
		Btn("CoinsCloseButton", coinsPopup.content, coinsPopup.Close, 300, 400);
		// The particles are a child of the popup root, outside CoinsContent.
		coinsPopup.prizeParticles = New("CoinsPrizeParticles", coins).AddComponent<ParticleSystem>();
		Animate(coins, Clip("Enter", 1f), ChestClip());

		GameObject noAds = Popup("UINoAdsSpecialPopup", uiRoot, false);
		UINoAdsSpecialPopup noAdsPopup = noAds.AddComponent<UINoAdsSpecialPopup>();
		noAdsPopup.textTitle = Label("NoAdsTitle", noAds, 0, 300);
		noAdsPopup.textPrice = Label("NoAdsPrice", noAds, 0, 100);
		noAdsPopup.buttonBuy = BtnText("NoAdsBuyButton", noAds, noAdsPopup.ClickBuy, 0, -200);
		Btn("NoAdsCloseButton", noAds, noAdsPopup.Close, 300, 400);
		Animate(noAds, Clip("Enter", 0.3f));

		// The OK button comes before the booster holder, so it is the popup's first Button.
		GameObject achievement = Popup("UIAchievementPopup", uiRoot, false);
		UIAchievementPopup achievementPopup = achievement.AddComponent<UIAchievementPopup>();
		GameObject achievementContent = New("AchievementContent", achievement);
		achievementContent.AddComponent<CanvasGroup>();
		achievementPopup.titleText = Label("AchievementTitle", achievementContent, 0, 400).gameObject;
		achievementPopup.unlockText = Label("AchievementUnlock", achievementContent, 0, 250).gameObject;
		BtnText("AchievementOKButton", achievementContent, achievementPopup.Close, 0, -400);
		achievementPopup.panel = New("AchievementPanel", achievementContent, 0, 120);
		achievementPopup.rewardText = Label("AchievementReward", achievementContent, 0, 0).gameObject;
		achievementPopup.booster = New("AchievementBooster", achievementContent, 0, -150);
		achievementPopup.ballPrefab = achievementBall;

		GameObject rate = Popup("UIRatePopup", uiRoot, false);
		UIRatePopup ratePopup = rate.AddComponent<UIRatePopup>();
		ratePopup.textTitle = Label("RateTitle", rate, 0, 300);
		ratePopup.textMessage = Label("RateMessage", rate, 0, 100);
		ratePopup.buttonRate = BtnText("RateButton", rate, ratePopup.ClickRate, 0, -150);
		ratePopup.buttonLater = BtnText("RateLaterButton", rate, ratePopup.ClickLater, 0, -300);
		Animate(rate, Clip("Enter", 0.3f));

		// Made under UIRoot after the popups, so it draws over them.
		GameObject debugBar = New("UIDebugBar", uiRoot, 0, 400);
		GameObject debugText = Label("DebugText1", debugBar, 0, 100).gameObject;

		// GameState
		GameObject stateObject = New("GameState");
		GameState gs = stateObject.AddComponent<GameState>();
		stateObject.AddComponent<Purchaser>();
		// Purchaser, SoundManager and an AudioSource share GameState's object.
		SoundManager sound = stateObject.AddComponent<SoundManager>();
		sound.UIPanelTouch = new AudioClip();
		sound.Win = Sounds(3);
		stateObject.AddComponent<AudioSource>();

		// The debug buttons are added only now, because their listeners are GameState methods.
		Btn("DebugResetButton", debugBar, gs.DebugReset, -300, 0);
		Btn("DebugNextButton", debugBar, gs.DebugNext, -150, 0);
		Btn("DebugWorldButton", debugBar, gs.DebugWorld, 0, 0);
		Btn("DebugAdsButton", debugBar, gs.DebugAds, 150, 0);
		Btn("DebugScoreButton", debugBar, gs.DebugScore, 300, 0);
		// Hidden only once all of its buttons are made.
		debugBar.SetActive(false);
		debugToggle.onClick.AddListener(gs.DebugToggle);

		// From here GameState only receives references made above; nothing new is created except
		// the two sound sprites.
		gs.planePrefab = ball;
		gs.boomPrefab = boom;
		gs.spotFirstPrefab = spotFirst;
		gs.spotSpacePrefab = spotSpace;
		gs.spotSportPrefab = spotSport;
		gs.handPrefab = hand;
		gs.background = background;
		gs.uiLoading = loading;
		gs.uiRoot = uiRoot;
		gs.uiSafe = uiSafe;
		gs.uiTop = uiTop;
		gs.uiPopup = offline;
		gs.uiDebugBar = debugBar;
		gs.uiGDPRPopup = gdpr;
		gs.uiWithdrawConsentPopup = withdraw;
		gs.uiDailyBonusPopup = dailyBonus;
		gs.uiLevelBonusPopup = levelBonus;
		gs.uiLevelTimePopup = levelTime;
		gs.uiWorldPopup = world;
		gs.uiSettingsPopup = settings;
		gs.uiDailyWordPopup = dailyWord;
		gs.uiCoinsPopup = coins;
		gs.uiNoAdsSpecialPopup = noAds;
		gs.uiWorldNotification = worldNotification;
		gs.uiBottomBallsPanel = ballsPanel;
		gs.uiBallPanelPrefab = ballPanel;
		gs.uiBoosterPanelPrefab = boosterPanel;
		gs.uiTutorialUpgrade = tutorialUpgrade;
		gs.uiBallScrollView = ballScrollView;
		gs.uiBallScrollRect = scrollRect;
		gs.uiBoosterScrollView = ballScrollView;
		gs.uiBoosterShortcuts = shortcuts;
		gs.uiBottomMessage = bottomMessage;
		gs.uiBottomPanel = bottomPanel;
		gs.uiFade = fade;
		gs.uiBigText = bigText;
		gs.uiSpotProgressPrefab = spotProgress;
		gs.uiTimerPanel = timerPanel;
		gs.uiTimerText = timerText;
		gs.uiFinger = finger;
		gs.uiAchievementPopup = achievement;
		// The popup's panel and booster holders go to GameState too, so the popup script and
		// GameState hold the same two objects.
		gs.uiAchievementPopupPanel = achievementPopup.panel;
		gs.uiAchievementPopupBooster = achievementPopup.booster;
		gs.uiRatePopup = rate;
		gs.uiSettingsButton = settingsButton.gameObject;
		gs.uiSoundOn = Art();
		gs.uiSoundOff = Art();
		gs.debugText1 = debugText;
		gs.scoreBallPrefab = scoreBall;
		gs.collisionParticle = particle;
		gs.uiTopDailyWord = topDailyWord;
		gs.dailyLetterPrefab = dailyLetter;
		gs.uiQuestBooster = questBooster;
		gs.uiQuestWord = questWord;
		gs.uiQuestCoins = questCoins;
		gs.uiQuestNoAds = questNoAds;
	}

	/// <summary>
	/// SetParent with worldPositionStays false keeps local values, so x and y are an offset from
	/// the parent. With no parent the object is a root, and x and y are world coordinates.
	/// </summary>
	static GameObject New(string name, GameObject parent = null, float x = 0f, float y = 0f) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>
	/// Reads prefabs, so it parents correctly only after Build has created the holder.
	/// </summary>
	static GameObject Prefab(string name) {
		return New(name, prefabs);
	}

	/// <summary>
	/// Resets anchoredPosition to zero, so any offset passed to New is discarded for objects laid
	/// out through here.
	/// </summary>
	static void Anchor(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 sizeDelta) {
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchorMin = anchorMin;
		rt.anchorMax = anchorMax;
		rt.pivot = pivot;
		rt.sizeDelta = sizeDelta;
		rt.anchoredPosition = Vector2.zero;
	}

	static Text Label(string name, GameObject parent, float x = 0f, float y = 0f) {
		// Returns the Text, so callers either keep the component or take its gameObject.
		return New(name, parent, x, y).AddComponent<Text>();
	}

	static Image Img(string name, GameObject parent, float x = 0f, float y = 0f) {
		Image image = New(name, parent, x, y).AddComponent<Image>();
		// Each call makes its own sprite and texture through Art.
		image.sprite = Art();
		return image;
	}

	/// <summary>
	/// A Button layered on an Img object. A null click leaves onClick empty so the caller can add a
	/// listener later.
	/// </summary>
	static Button Btn(string name, GameObject parent, UnityAction click, float x = 0f, float y = 0f) {
		Button button = Img(name, parent, x, y).gameObject.AddComponent<Button>();
		if (click != null) {
			button.onClick.AddListener(click);
		}
		return button;
	}

	static Button BtnText(string name, GameObject parent, UnityAction click, float x = 0f, float y = 0f) {
		Button button = Btn(name, parent, click, x, y);
		// The label is a centred child named after the button plus Text, for example
		// SettingsSoundButtonText.
		Label(name + "Text", button.gameObject);
		return button;
	}

	/// <summary>
	/// A full image in 80%-opaque black. Every call in Build passes false, so all popups start
	/// hidden.
	/// </summary>
	static GameObject Popup(string name, GameObject parent, bool active) {
		GameObject popup = Img(name, parent).gameObject;
		popup.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
		popup.SetActive(active);
		return popup;
	}

	// Quest buttons: the button image, an icon, a progress text. Their scripts add the listeners.
	static GameObject Quest(string name, GameObject parent) {
		GameObject quest = Img(name, parent, 0, 0).gameObject;
		quest.AddComponent<Button>();
		Img(name + "Icon", quest);
		Label(name + "Text", quest, 0, -40);
		return quest;
	}

	// Spot: own renderer, the child renderers its renderer script indexes, a TextMeshPro label.
	static GameObject SpotPrefab(string name, int childSprites, GameObject scoreBall) {
		GameObject spot = Prefab(name);
		spot.AddComponent<SpriteRenderer>().sprite = Art();
		// Runs from 1 to childSprites inclusive, so a count of 3 names the children Sprite1,
		// Sprite2 and Sprite3 after the template name.
		for (int i = 1; i <= childSprites; i++) {
			New(name + "Sprite" + i, spot).AddComponent<SpriteRenderer>().sprite = Art();
		}
		GameObject text = New(name + "Text", spot);
		text.AddComponent<TextMeshPro>();
		text.AddComponent<MeshRenderer>();
		// Collider2D, AudioSource and Spot go on the template root; the caller adds the renderer
		// script after this returns.
		spot.AddComponent<Collider2D>();
		spot.AddComponent<AudioSource>();
		spot.AddComponent<Spot>().scoreBallPrefab = scoreBall;
		return spot;
	}

	static Animator Animate(GameObject go, params AnimationClip[] clips) {
		Animator animator = go.AddComponent<Animator>();
		// The controller is built from the clips in the order given.
		animator.runtimeAnimatorController = new RuntimeAnimatorController(clips);
		return animator;
	}

	static AnimationClip Clip(string name, float length, params (string function, float time)[] events) {
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		// Events are added in argument order, and each tuple's time is in seconds into the clip.
		foreach (var e in events) {
			AnimationEvent ev = new AnimationEvent();
			ev.functionName = e.function;
			ev.time = e.time;
			clip.AddEvent(ev);
		}
		return clip;
	}

	// The chest of the daily word and coins popups: open, prize, flash, then the collect end.
	static AnimationClip ChestClip() {
		// The final event fires at 2 s, the clip's full length.
		return Clip("Collect", 2f, ("OnAnimationChestOpen", 0.3f), ("OnAnimationChestPrize", 0.8f),
			("OnAnimationChestFlash", 1.2f), ("OnCollectAnimationEnds", 2f));
	}

	static Sprite Art() {
		// A 4 by 4 texture at 100 pixels per unit gives a sprite 0.04 world units wide, pivoted at
		// its centre.
		return Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 100f);
	}

	static Sprite[] Arts(int count) {
		// A count of 0 gives an empty array, and a negative count makes the array allocation
		// throw.
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = Art();
		}
		return sprites;
	}

	static AudioClip[] Sounds(int count) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			// Each slot gets its own clip; none is shared.
			clips[i] = new AudioClip();
		}
		return clips;
	}
}
