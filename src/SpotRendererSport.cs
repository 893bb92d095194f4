/*
 * Draws one game spot in the sports theme. Each Render call eases the spot's scale toward a
 * target, the text shows the points still needed, held spots play throttled notes, and MegaFlash
 * runs the finish animation. Text changes only set needUpdateText, so several changes in one frame
 * cost a single rebuild in LateUpdate. For auto spots, SetColor replaces the main sprite with a
 * pie-shaped blend of the attractable auto balls' sports sprites, built and cached by
 * SpotRendererTools under a sports-prefixed key.
 */
using UnityEngine;
using TMPro;

public class SpotRendererSport : MonoBehaviour, ISpotRenderer {
	
	private Spot spot;
	private TextMeshPro textMesh;
	private MeshRenderer meshRenderer;
	private SpriteRenderer mainSprite;
	private SpriteRenderer backgroundAuto1;
	private SpriteRenderer backgroundAuto2;

	public Color color;
	private Color colorAlpha;
	public int soundSequenceSize;
	public AudioClip[] sounds;
	public AudioClip spotFinish;

	/// <summary>
	/// Static, so one counter is shared by all sport spots and successive notes continue the
	/// sequence from spot to spot.
	/// </summary>
	private static int indexPlayedShort = 0;
	private bool wasAutospot = false;

	/// <summary>
	/// Depends on hierarchy order: at least four SpriteRenderers must be found, with the main
	/// sprite and the two auto backgrounds at indices 1, 2 and 3.
	/// </summary>
	void Awake()
	{
		spot = GetComponent<Spot>();
		textMesh = GetComponentInChildren<TextMeshPro>();
		meshRenderer = GetComponentInChildren<MeshRenderer>();
		mainSprite = GetComponentsInChildren<SpriteRenderer>()[1];
		backgroundAuto1 = GetComponentsInChildren<SpriteRenderer>()[2];
		backgroundAuto2 = GetComponentsInChildren<SpriteRenderer>()[3];
	}

	/// <summary>
	/// Sets scale straight to the base size, skipping easing, and marks the text for refresh.
	/// </summary>
	public void ResetSpot() {
		transform.localScale = Vector2.one;
		currentScale = spot.size;
		needUpdateText = true;
	}

	public void Init() {
        mainSprite.sprite = GameWorldObjects.instance.getSportsSprite(spot.ball.sprite);
		wasAutospot = false;
	}

	// MARK: - Size
	private float currentScale = 1;
	public float Size() {
		return currentScale;
	}

	private bool needUpdateText = false;
	private string needUpdateTextValue = "";
	public void SetText(string text) {
		needUpdateText = true;
		needUpdateTextValue = text;
	}

	#region available

	public void SetColor(Color c) {
		color = c;
		colorAlpha = c;
		colorAlpha.a = 0;
		
		lastFlashColor = c;

		int autospotFill = 0;
		int ballId = spot.ball.id;
		if (spot.isAutoSpot) {
			var autoSprites = new System.Collections.Generic.List<Sprite>();
			// Ball ids are visited downward in steps of colorGroup while positive; each id that is
			// automatic in the world and attractable here adds a sprite and is appended in base
			// 100 to prefix 2, e.g. ids 7 then 2 give 2, 207, 20702 as the cache key.
			ulong hash = SpotRendererTools.HASH_SPORTS;
			while (ballId > 0) {
                if (GameState.instance.world.BallAuto(ballId) && spot.CanAttract(ballId)) {
					autospotFill++;
					autoSprites.Add(GameWorldObjects.instance.getSportsSprite(ballId));
					hash = hash * 100 + (ulong) ballId;
				}
				ballId -= GameConstants.colorGroup;
			}
			// If no ball qualified, GenerateAutoSprite returns null and the main sprite is
			// cleared.
			mainSprite.sprite = SpotRendererTools.GenerateAutoSprite(hash, autoSprites);
		} else {
			autospotFill = 1;
		}
		backgroundAuto1.gameObject.SetActive(spot.isAutoSpot);
		backgroundAuto2.gameObject.SetActive(spot.isAutoSpot);
		textMesh.color = GameConstants.backgroundColor;
	}

	public void ResetColor() {
        // An active color boost overrides the ball color with the shared gradient.
        if (BoostManager.color != null && BoostManager.color.Boosted()) {
            SetColor(GameState.instance.colorGradient);
        } else {
            SetColor(spot.ball.Color());
        }
	}

	private Color lastFlashColor = Color.white;
	// MARK: - Flash


	public void Flash(Color color) {
		// An auto spot only bumps to 1.1 times its size and refreshes text, with no sound or
		// vibration.
		if (spot.isAutoSpot) {
			currentScale = spot.size * 1.1f;
			needUpdateText = true;
			return;
        }
        PlayShort();
		lastFlashColor = color;
		if (spot.startHold != 0) {
			VibrationManager.LightFeedback();
		}
        needUpdateText = true;
	}

	/// <summary>
	/// Finish timeline: a 0.2 s delay, a 0.5 s fade and a 1.2 s scale to 3x, reward text fading
	/// from 1.2 s to 1.5 s, and DestroySpot at 1.6 s.
	/// </summary>
	public void MegaFlash(BigInteger reward) {
		PlayLong();

		if (spot.startHold > 0) {
			VibrationManager.MediumFeedback();
		}

		// The collider is switched off first, so a finishing spot cannot be touched again.
		GetComponent<Collider2D>().enabled = false;

		float animationDelay = 0.2f;
        float lifeTime = 1f;
        float rewardTime = 0.3f;
		float killTime = 0.1f;

		LeanTween.alpha(mainSprite.gameObject, 0, lifeTime / 2).setDelay(animationDelay).setEase(LeanTweenType.easeOutExpo);
		LeanTween.scale(mainSprite.gameObject, Vector3.one * 3f, animationDelay + lifeTime)
            .setEase(LeanTweenType.easeOutCubic);

		if (spot.isAutoSpot) {
			LeanTween.alpha(backgroundAuto1.gameObject, 0, lifeTime / 2).setDelay(animationDelay).setEase(LeanTweenType.easeOutExpo);
			LeanTween.alpha(backgroundAuto2.gameObject, 0, lifeTime / 2).setDelay(animationDelay).setEase(LeanTweenType.easeOutExpo);
			LeanTween.scale(backgroundAuto1.gameObject, Vector3.one * 5f, animationDelay + lifeTime)
                .setEase(LeanTweenType.easeOutCubic);
            LeanTween.scale(backgroundAuto2.gameObject, Vector3.one * 5f, animationDelay + lifeTime)
                .setEase(LeanTweenType.easeOutCubic);
        }

        if (reward > 0) {
			textMesh.text = "+" + UITools.NumberToText(reward);
			textMesh.color = Color.white;
			// A captured local copy whose alpha is changed on each tween step and then written
			// back to the text.
			var color = Color.white;
			LeanTween.value(textMesh.gameObject, 1f, 0, rewardTime).setDelay(animationDelay + lifeTime).setOnUpdate((float val) => {
                color.a = val;
				textMesh.color = color;
            }).setOnComplete(() => {
				textMesh.text = "";
			});
		} else {
			textMesh.text = "";
		}

		LeanTween.delayedCall(animationDelay + lifeTime + rewardTime + killTime, () => {
			spot.DestroySpot();
		});

		// Spawns 20 score balls from the pool at this spot.
		for (var i = 0; i < 20; i++) {
			var scoreBall = GameState.instance.scoreBallsPool.GetObject();
			scoreBall.Run(transform.position, spot.size);
		}


	}

	// MARK: - Controls

	public void HoldStart() {
	}

	public void HoldEnd() {
		StopLong();
		var lastColor = lastFlashColor;
		lastColor.a = 0.3f;
	}

	public void HoldUnlock() {
	}

	/// <summary>
	/// Jumps scale to one unit above base, which Render then eases down.
	/// </summary>
	public void Touch() {
		currentScale = spot.size + 1;
	}

	// MARK: - Render
	public void Render() {
		float targetSize = 0;
		float pulseSize = 0.35f;
		float moveSpeed = 2.0f;
		float pulseSpeed = 5.0f;
		if (BoostManager.magneto != null && BoostManager.magneto.Boosted()) {
			pulseSpeed = 1.5f;
		}
		// Not held: a triangle wave adds 0 to 0.35 to size, with a period of 0.7 * pulseSpeed, so
		// 3.5 s normally and 1.05 s with magneto.
		if (spot.startHold == 0) {
			targetSize = spot.size + Mathf.Abs(pulseSize - Time.time / pulseSpeed % (2 * pulseSize));
		} else {
			var timeSinceHoldStart = Time.time - spot.startHold;
			// Held: within hold_delay the target is size + 0.3 at speed 3; later it drops from
			// size + 1 to size over two seconds as speed climbs from 2 toward 4, e.g. one second
			// in, size + 0.5 at speed 3.
			if (timeSinceHoldStart < GameState.instance.world.Settings().hold_delay) {
				moveSpeed = 3.0f;
				targetSize = spot.size + 0.3f;
			} else {
				targetSize = (1 + spot.size) - Mathf.Min(1, timeSinceHoldStart / 2);
				moveSpeed = Mathf.Min(4, 2 + timeSinceHoldStart);
			}
		}
		if (spot.isAutoSpot) {
			float autospotPulseSpeed = 1.0f;
			// Ranges from 0 to 1 over a two-second cycle and scales the counter-rotating
			// backgrounds by up to 20% and 15%.
			var autospotScale = Mathf.Abs(autospotPulseSpeed - Time.time % (autospotPulseSpeed * 2)) / autospotPulseSpeed;
			backgroundAuto1.transform.localEulerAngles = new Vector3(0, 0, Time.time * 120);
			backgroundAuto2.transform.localEulerAngles = new Vector3(0, 0, -Time.time * 120);
			backgroundAuto1.transform.localScale = Vector3.one * (1 + 0.2f * autospotScale);
			backgroundAuto2.transform.localScale = Vector3.one * (1 + 0.15f * autospotScale);
		}
		// Change per frame is capped at moveSpeed * deltaTime, about 0.033 at speed 2 and 60 fps.
		currentScale += Mathf.Clamp(targetSize - currentScale, -Time.deltaTime * moveSpeed, Time.deltaTime * moveSpeed);
		transform.localScale = Vector3.one * currentScale;
	}

	public void LateUpdate() {
		if (needUpdateText) {
			needUpdateText = false;
			// The shown number is always goal minus score at the time of refresh.
			textMesh.text = UITools.NumberToText(spot.goal - spot.score);
        }
	}

	float lastPlayedShort = 0;
	public void PlayShort() {
		if (!GameState.instance.storage.soundEnabled) {
			return;
		}
		// Short notes are limited to one per 0.09 s per spot and play only while held.
		if (Time.time - lastPlayedShort < 0.09f) {
			return;
		}
		if (spot.startHold == 0) {
			return;	
		}
		lastPlayedShort = Time.time;
		indexPlayedShort++;

		// soundSequenceSize comes from the inspector and must be positive, or the modulo throws.
		// Clips are grouped in blocks of that size per color, so sounds needs soundSequenceSize *
		// colorGroup entries.
		var clipIndex = indexPlayedShort % soundSequenceSize;
		clipIndex += soundSequenceSize * (spot.ball.id % GameConstants.colorGroup);

		var source = GetComponent<AudioSource>();
		source.PlayOneShot(sounds[clipIndex]);

	}

	public void PlayLong() {
		if (!GameState.instance.storage.soundEnabled) {
			return;
		}
		// The finish clip plays only when the spot was held.
		if (spot.startHold == 0) {
			return;	
		}
		var source = GetComponent<AudioSource>();
		source.PlayOneShot(spotFinish);
	}

	public void StopLong() {
	}

	#endregion
}
