/*
 * Draws one game spot in the planet theme. Each Render call eases the spot's scale toward a
 * target, the text shows the points still needed, held spots play throttled notes, and MegaFlash
 * runs the finish animation. Text refresh is deferred through needUpdateText, so any number of
 * changes in one frame cost a single rebuild in LateUpdate. For auto spots, SetColor replaces the
 * main sprite with a pie-shaped blend of the attractable auto balls, which SpotRendererTools
 * builds and caches.
 */
using UnityEngine;
using TMPro;

public class SpotRendererSpace : MonoBehaviour, ISpotRenderer {
	
	private Spot spot;
	private TextMeshPro textMesh;
	private MeshRenderer meshRenderer;
	private SpriteRenderer mainSprite;
	private SpriteRenderer backgroundAuto1;
	private SpriteRenderer backgroundAuto2;

	public Color color;
	private Color colorAlpha;
	public AudioClip[] sounds;
	public AudioClip spotFinish;

	/// <summary>
	/// Shared by every instance, so consecutive short notes across all spots step through the
	/// sequence together.
	/// </summary>
	private static int indexPlayedShort = 0;
	private bool wasAutospot = false;

	/// <summary>
	/// Relies on child order: the SpriteRenderer list must hold at least four entries, with the
	/// main sprite and the two auto backgrounds at indices 1 to 3.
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
	/// Snaps scale to the spot's base size without easing and queues a text refresh.
	/// </summary>
	public void ResetSpot() {
		transform.localScale = Vector2.one;
		currentScale = spot.size;
		needUpdateText = true;
	}

	public void Init() {
        mainSprite.sprite = GameWorldObjects.instance.getPlanetSprite(spot.ball.sprite);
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
			// Walks ball ids down one color group at a time while they stay positive, keeping each
			// one the world runs automatically and this spot can attract. Each kept id is appended
			// to the theme prefix in base 100: if ids 7 then 2 qualify, the key goes 1, 107,
			// 10702, and that key indexes the sprite cache.
			ulong hash = SpotRendererTools.HASH_PLANETS;
			while (ballId > 0) {
                if (GameState.instance.world.BallAuto(ballId) && spot.CanAttract(ballId)) {
					autospotFill++;
					autoSprites.Add(GameWorldObjects.instance.getPlanetSprite(ballId));
					hash = hash * 100 + (ulong) ballId;
				}
				ballId -= GameConstants.colorGroup;
			}
			// With no qualifying ball the tool returns null, which leaves the main sprite empty.
			mainSprite.sprite = SpotRendererTools.GenerateAutoSprite(hash, autoSprites);
		} else {
			autospotFill = 1;
		}
		backgroundAuto1.gameObject.SetActive(spot.isAutoSpot);
		backgroundAuto2.gameObject.SetActive(spot.isAutoSpot);
		textMesh.color = GameConstants.backgroundColor;
	}

	public void ResetColor() {
        // While the color boost is active, spots take the shared gradient color instead of their
        // ball color.
        if (BoostManager.color != null && BoostManager.color.Boosted()) {
            SetColor(GameState.instance.colorGradient);
        } else {
            SetColor(spot.ball.Color());
        }
	}

	private Color lastFlashColor = Color.white;
	// MARK: - Flash


	public void Flash(Color color) {
		// Auto spots skip sound and vibration; they only jump to 110% of base size, and Render
		// eases them back.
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
	/// Runs the finish on one timeline. After 0.2 s the sprite fades over 0.5 s while scaling to 3x
	/// over 1.2 s. The reward text fades out from 1.2 s to 1.5 s, and the spot is destroyed at 0.2
	/// + 1 + 0.3 + 0.1 = 1.6 s.
	/// </summary>
	public void MegaFlash(BigInteger reward) {
		PlayLong();

		if (spot.startHold > 0) {
			VibrationManager.MediumFeedback();
		}

		// Disabling the collider stops further touches on a spot that is already finishing.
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
			// The lambda captures this local copy, so each update changes only its alpha before
			// assigning it back to the text.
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

		// Launches 20 pooled score balls from the spot's position, each given the spot size.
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
	/// Jumps scale one unit above base; Render then eases it back at its limited speed.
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
		// The idle pulse is a triangle wave: Time.time / pulseSpeed modulo 0.7 runs from 0 to 0.7,
		// and its distance from 0.35 adds 0 to 0.35 to size. One period lasts 0.7 * pulseSpeed
		// seconds: 3.5 s normally, 1.05 s under the magneto boost.
		if (spot.startHold == 0) {
			targetSize = spot.size + Mathf.Abs(pulseSize - Time.time / pulseSpeed % (2 * pulseSize));
		} else {
			var timeSinceHoldStart = Time.time - spot.startHold;
			// During the hold delay the spot swells to size + 0.3. After it, the target falls from
			// size + 1 back to size over two seconds while speed rises: one second in, the target
			// is size + 0.5 at speed 3, and from two seconds on it is size at speed 4.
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
			// A two-second triangle wave from 0 to 1 drives the background pulse, while the two
			// rings spin 120 degrees per second in opposite directions.
			var autospotScale = Mathf.Abs(autospotPulseSpeed - Time.time % (autospotPulseSpeed * 2)) / autospotPulseSpeed;
			backgroundAuto1.transform.localEulerAngles = new Vector3(0, 0, Time.time * 120);
			backgroundAuto2.transform.localEulerAngles = new Vector3(0, 0, -Time.time * 120);
			backgroundAuto1.transform.localScale = Vector3.one * (1 + 0.2f * autospotScale);
			backgroundAuto2.transform.localScale = Vector3.one * (1 + 0.15f * autospotScale);
		}
		// Scale moves toward the target by at most moveSpeed per second; at speed 2 and 60 fps
		// that is about 0.033 per frame, so jumps from Touch or Flash decay smoothly.
		currentScale += Mathf.Clamp(targetSize - currentScale, -Time.deltaTime * moveSpeed, Time.deltaTime * moveSpeed);
		transform.localScale = Vector3.one * currentScale;
	}

	public void LateUpdate() {
		if (needUpdateText) {
			needUpdateText = false;
			// Shows the points left to reach the goal, recomputed from the spot at refresh time.
			textMesh.text = UITools.NumberToText(spot.goal - spot.score);
        }
	}

	float lastPlayedShort = 0;
	public void PlayShort() {
		if (!GameState.instance.storage.soundEnabled) {
			return;
		}
		// Plays at most one short note every 0.09 s per spot, and only while the spot is held.
		if (Time.time - lastPlayedShort < 0.09f) {
			return;
		}
		if (spot.startHold == 0) {
			return;	
		}
		lastPlayedShort = Time.time;
		indexPlayedShort++;

		var soundSequenceSize = 8;
		// Each color owns a block of 8 clips: the counter modulo 8 picks the step and ball.id
		// modulo colorGroup picks the block, so sounds must hold 8 * colorGroup clips.
		var clipIndex = indexPlayedShort % soundSequenceSize;
		clipIndex += soundSequenceSize * (spot.ball.id % GameConstants.colorGroup);

		var source = GetComponent<AudioSource>();
		source.PlayOneShot(sounds[clipIndex]);

	}

	public void PlayLong() {
		if (!GameState.instance.storage.soundEnabled) {
			return;
		}
		// The finish sound plays only for a spot that finishes while held.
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
