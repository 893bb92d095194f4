using UnityEngine;

/// <summary>
/// A pooled ball: it crosses the play area from one side, is pulled to its targetSpot and is caught
/// once its whole circle lies inside that spot.
/// </summary>
public class Ball : MonoBehaviour {
	public BallSettings settings;
	public BigInteger rewardMultiplier = 0;
	public Spot targetSpot;
	public bool autoTarget;
	public bool ballEnabled;

	// World y of the bottom panel's top edge; ball centres below it are not drawn.
	static float clipY = float.MinValue;

	SpriteRenderer spriteRenderer;
	Sprite firstWorldSprite;

	Vector2 direction;
	Vector2 velocity;
	Vector2 areaMin, areaMax;
	float baseSpeed;
	float speedFactor = 1f;
	bool attracted;

	public static Ball NewBall () {
		GameObject obj = Instantiate(GameState.instance.planePrefab);
		obj.SetActive(false);
		return obj.GetComponent<Ball>();
	}

	void Awake () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		firstWorldSprite = spriteRenderer.sprite;
	}

	/// <summary>
	/// The ball starts just outside the left or right edge, at a height between generation_y_min
	/// and generation_y_max, heading into the play area.
	/// </summary>
	public void Init (BallSettings settings) {
		this.settings = settings;
		CommonSettings cs = GameState.instance.world.Settings();

		areaMin = Camera.main.ScreenToWorldPoint(Vector2.zero);
		areaMax = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

		bool fromLeft = Random.Range(0, 2) == 0;
		transform.position = new Vector2(
			fromLeft ? areaMin.x - 1f : areaMax.x + 1f,
			Random.Range(cs.generation_y_min, cs.generation_y_max)
		);
		direction = new Vector2(fromLeft ? 1f : -1f, Random.Range(-0.3f, 0.3f)).normalized;

		targetSpot = null;
		autoTarget = false;
		attracted = false;
		speedFactor = 1f;
		ballEnabled = true;
		gameObject.SetActive(true);

		ApplyConfig();
		velocity = direction * baseSpeed;
	}

	public void ApplyConfig () {
		settings = GameState.instance.world.GetBall(settings.id);
		baseSpeed = settings.Speed(GameState.instance.world.BallLevel(settings.id));
	}

	public void Refresh () {
		GameWorld world = GameState.instance.world;
		if (world.isPlanets()) {
			spriteRenderer.sprite = GameWorldObjects.instance.getPlanetSprite(settings.sprite);
			spriteRenderer.color = Color.white;
		} else if (world.isSports()) {
			spriteRenderer.sprite = GameWorldObjects.instance.getSportsSprite(settings.sprite);
			spriteRenderer.color = Color.white;
		} else {
			spriteRenderer.sprite = firstWorldSprite;
			spriteRenderer.color = settings.Color();
		}
		transform.localScale = Vector3.one * settings.size;
		spriteRenderer.enabled = transform.position.y > clipY;
	}

	void Update () {
		if (!ballEnabled || !GameState.instance.IsLevelPlaying()) {
			return;
		}

		CommonSettings cs = GameState.instance.world.Settings();
		Vector2 position = transform.position;
		float speed = baseSpeed * speedFactor;
		Spot spot = targetSpot;

		if (spot != null && spot.state == SpotState.Active) {
			attracted = true;
			// Holding the spot strengthens the pull over time, up to hold_pull_max.
			float pull = cs.Pull(GameState.instance.storage.pullLevel);
			if (spot.startHold > 0) {
				pull = Mathf.Max(pull, Mathf.Min(cs.hold_pull_max,
					pull + (Time.time - spot.startHold) * cs.hold_pull_increment));
			}
			// The velocity eases toward the spot, so any sideways motion dies out and the ball
			// cannot circle the spot for ever.
			Vector2 toSpot = (Vector2)spot.transform.position - position;
			velocity += (toSpot.normalized * speed - velocity) * Mathf.Min(1f, pull * Time.deltaTime);
		} else {
			spot = null;
			if (attracted) {
				// A released ball is slowed, and flies on either as it was heading or along its
				// first course.
				attracted = false;
				speedFactor = Mathf.Clamp(1f - cs.ball_speed_decrease_after_attraction, 0.1f, 1f);
				speed = baseSpeed * speedFactor;
				if (cs.keep_direction == 0 || velocity.sqrMagnitude < 0.01f) {
					velocity = direction;
				}
			}
			velocity = velocity.normalized * speed;
		}

		position += velocity * Time.deltaTime;
		transform.position = position;
		spriteRenderer.enabled = position.y > clipY;

		if (spot != null) {
			if (spot.isPassedSpot(position, settings.size / 2f) == 1) {
				Catch(spot);
			}
		} else if (position.x < areaMin.x - 2f || position.x > areaMax.x + 2f ||
			position.y < areaMin.y - 2f || position.y > areaMax.y + 2f) {
			Destroy();
		}
	}

	void Catch (Spot spot) {
		BigInteger reward = rewardMultiplier;
		if (BoostManager.IsScore) {
			reward *= BoostManager.score.value;
		}

		spot.score += reward;
		GameState.AddScore(reward);

		// Flash would redraw the count over MegaFlash's reward text, so a finished spot only
		// gets MegaFlash.
		if (spot.score >= spot.goal) {
			spot.MegaFlash(spot.reward);
		} else {
			spot.Flash(settings.Color());
		}

		Destroy();
	}

	public void ExplosionAnimation () {
		if (!ballEnabled) {
			return;
		}

		GameObject o = GameState.instance.ballParticlesPool.GetObject();
		o.SetActive(true);
		o.transform.position = transform.position;

		ParticleSystem p = o.GetComponent<ParticleSystem>();
		ParticleSystem.MainModule main = p.main;
		main.startColor = new ParticleSystem.MinMaxGradient(settings.Color());
		p.Play();

		LeanTween.delayedCall(1f, () => {
			GameState.instance.ballParticlesPool.FreeObject(o);
		});
	}

	/// <summary>
	/// GameState drops disabled balls from its list on its next Update, so the ball goes back to the
	/// pool only after the frame, never while it is still listed.
	/// </summary>
	public void Destroy () {
		if (!ballEnabled) {
			return;
		}

		ballEnabled = false;
		targetSpot = null;
		gameObject.SetActive(false);

		LeanTween.delayedCall(0f, () => {
			GameState.instance.ballsPool.FreeObject(this);
		});
	}

	/// <summary>
	/// The bottom panel sits on the canvas bottom and rises by the banner's height when ads show; its
	/// top edge is turned from canvas units into world units.
	/// </summary>
	public static void UpdateClipping () {
		RectTransform panel = GameState.instance.uiBottomPanel.GetComponent<RectTransform>();
		float bottom = Camera.main.ScreenToWorldPoint(Vector2.zero).y;
		float top = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)).y;

		clipY = bottom + (top - bottom) *
			(panel.anchoredPosition.y + panel.rect.height) / GameState.instance.uiHeight;

		foreach (Ball ball in GameState.instance.balls) {
			if (ball.ballEnabled) {
				ball.spriteRenderer.enabled = ball.transform.position.y > clipY;
			}
		}
	}
}
