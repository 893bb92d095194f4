/*
 * Drives one on-screen spot that players touch to pull matching balls toward it. It keeps the
 * spot's ball settings, goal and reward, reads touches each frame and runs a hold cycle of start,
 * end and cooldown. It also decides which ball ids it attracts. Visuals and sounds go through an
 * ISpotRenderer on the same object. InitSpot makes the spot Active, which Update requires, and
 * MegaFlash moves it to Animating. Balls, spots and settings are shared through
 * GameState.instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spot : MonoBehaviour {
    public int uid;
    public SpotState state;
    public GameObject scoreBallPrefab;
    public float lastAutopilot;
    public SpotSettings settings;
    public BallSettings ball;
    public float size;
    Vector2 position;
    private ISpotRenderer spotRenderer;
    public BigInteger score = new BigInteger();
    private int lastTouch = -1;

    /// <summary>
    /// Hold times are in Time.time seconds, with 0 meaning unset. startHold marks when the current
    /// hold began, endHold the last touch that extended it, and lockHold when the cooldown after a
    /// hold ends.
    /// </summary>
    public float startHold, lockHold, endHold;
    bool haloVisible;

    public BigInteger goal, goal_max, reward;

    public static int counter = 0;

    public bool isAutoSpot;
    bool isAutoSpotPrimaryColorOnly;

    /// <summary>
    /// Ball ids this auto spot accepts; filled once in InitSpot and not updated by RefreshSpot.
    /// </summary>
    public HashSet<int> colors = new HashSet<int>();

    float nextTouchAnimationTime;

    public bool isActive() {
        return state == SpotState.Active;
    }

    void Awake() {
        spotRenderer = GetComponent<ISpotRenderer>();
    }

    public void InitSpot(int ballId, SpotSettings settings) {
        this.uid = counter++;
        this.settings = settings;
        this.ball = GameState.instance.world.GetBall(ballId);


        position = new Vector2(settings.x, settings.y);
        // Screens narrower than the reference aspect ratio rescale x and shift y down by 0.5.
        if (1.0f * Screen.width / Screen.height < 0.5622189f) {
            // Example: a 1080×2340 screen has a ratio of about 0.4615, so k is about 0.821 and a
            // spot at x = 2 moves to about x = 1.64.
            float k = 1.0f * Screen.width / Screen.height / 0.5622189f;
            position = new Vector2(settings.x * k, settings.y - 0.5f);
        }

        this.goal = ball.Goal();
        this.reward = ball.Reward();

        // Each spot initialised while the tutorial counter is positive uses up one step of it and
        // saves storage.
        if (GameState.instance.storage.tutorial > 0) {
            GameState.instance.storage.tutorial--;
            GameState.instance.storage.Save();
        }

        this.transform.position = position;
        this.size = settings.size;
        this.score = 0;

        isAutoSpot = GameState.instance.world.BallAuto(ball.id);

        colors.Add(ball.id);
        if (isAutoSpot) {
            // Walks down from the spot's own id in steps of colorGroup and stops before 0, so only
            // same-group ids that are auto and attractable join.
            for (int i = ball.id; i > 0; i -= GameConstants.colorGroup) {
                if (GameState.instance.world.BallAuto(i) && CanAttract(i))
                    colors.Add(i);
            }
        }


        spotRenderer.Init();

        ResetSpot();

        this.state = SpotState.Active;
    }

    public void RefreshSpot() {
        if (state != SpotState.Active)
            return;

        this.ball = GameState.instance.world.GetBall(ball.id);
        // A ball that becomes auto after the spot was created switches the spot to auto mode
        // limited to its own id. Spots created as auto instead accept the whole color group.
        if (!isAutoSpot && GameState.instance.world.BallAuto(ball.id)) {
            isAutoSpotPrimaryColorOnly = true;
            isAutoSpot = true;
        }
        spotRenderer.ResetColor();
    }

    public void ResetSpot() {
        spotRenderer.ResetSpot();
        this.startHold = 0;
        this.endHold = 0;
        this.lockHold = 0;
        this.lastTouch = -1;

        spotRenderer.ResetColor();

    }

    public bool CanAttract(int otherBall) {
        if (isAutoSpot) {
            if (isAutoSpotPrimaryColorOnly) {
                return otherBall == ball.id;
            }
            // Two ids match when they leave the same remainder modulo colorGroup, that is, when
            // they differ by a multiple of it.
            return (otherBall % GameConstants.colorGroup) == (ball.id % GameConstants.colorGroup);
        }
        return otherBall == this.ball.id;
    }

    public void DestroySpot() {
        GameState.instance.spots.RemoveAll((Spot g) => g == this);
        if (this != null && this.gameObject != null) {
            Destroy(this.gameObject);
        }

        GameState.instance.spotsWasChanged = true;
    }

    public void UpdateText() {
        spotRenderer.SetText(UITools.NumberToText(goal - score));
    }

    public bool ShouldBeSaved() {
        return state == SpotState.Active;
    }

    /// <summary>
    /// Called from UpdateTouch for each touch on the spot. Auto spots and spots in cooldown ignore
    /// touches. The first touch starts a hold; later touches push endHold forward only when
    /// hold_cooldown is 0.
    /// </summary>
    void OnOnMouseDown() {
        if (state != SpotState.Active) {
            return;
        }
        if (isAutoSpot) {
            return;
        }
        if (lockHold > 0) {
            return;
        }

        // Limits the renderer's touch pulse to once every 0.1 seconds even when touches arrive
        // every frame.
        if (nextTouchAnimationTime < Time.time)
        {
            nextTouchAnimationTime = Time.time + 0.1f;
            spotRenderer.Touch();
        }

        CatchAllBalls();


        if (endHold == 0) {
            startHold = endHold = Time.time;
            HoldStart();
        } else {
            if (GameState.instance.world.Settings().hold_cooldown == 0)
                endHold = Time.time;
        }
    }

    void OnMouseUp() {
    }

    public void CatchAllBalls() {
        foreach (Ball ball in GameState.instance.balls) {
            // While the color boost is active every ball is pulled, whatever its id.
            if (CanAttract(ball.settings.id) || (BoostManager.color != null && BoostManager.color.Boosted())) {
                ball.targetSpot = this;
                ball.autoTarget = false;
            }
        }
    }

    public void CatchClosestBall() {
        Ball closestBall = null;
        // Balls farther than the square root of 1000, about 31.6 units, are never chosen as
        // closest.
        float closestSqrDistance = 1000;
        foreach (Ball ball in GameState.instance.balls) {
            if (ball.settings.id == this.ball.id && ball.targetSpot == null) {
                // With hold_one set to 1 only the nearest untargeted ball of exactly this id is
                // taken; otherwise all of them are.
                if (GameState.instance.world.Settings().hold_one == 1) {
                    float sqrDistance = (ball.transform.position - this.transform.position).sqrMagnitude;
                    if (closestSqrDistance > sqrDistance) {
                        closestSqrDistance = sqrDistance;
                        closestBall = ball;
                    }
                } else {
                    ball.targetSpot = this;
                }
            }
        }

        if (GameState.instance.world.Settings().hold_one == 1 && closestBall != null) {
            closestBall.targetSpot = this;
        }
    }

    public void ReleaseBalls() {

        if (GameState.instance.world.Settings().hold_complete == 1)
            return;

        foreach (Ball ball in GameState.instance.balls) {
            if (ball.targetSpot == this) {
                ball.targetSpot = null;
            }
        }
    }

    void HoldUpdate() {
        // While the cooldown runs, hold checks are skipped; the first frame after lockHold passes
        // unlocks the spot.
        if (lockHold > 0) {
            if (lockHold < Time.time) {
                HoldUnlock();
            } else {
                return;
            }
        }
        if (startHold == 0) {
            return;
        }
        // A hold ends once hold_delay seconds pass without a touch extending endHold. With
        // hold_delay 0.5 and the last touch at 10.0, it ends on the first frame after 10.5.
        if (endHold + GameState.instance.world.Settings().hold_delay < Time.time) {
            HoldEnd();
        }
    }

    void HoldStart() {
        haloVisible = false;
        spotRenderer.HoldStart();
    }

    float nextPulsarChange;

    void HoldEnd() {
        startHold = endHold = 0;
        nextPulsarChange = 0;
        ReleaseBalls();
        // Even with hold_cooldown 0, lockHold is set to the current time, so touches in that frame
        // are refused and a later frame unlocks.
        lockHold = Time.time + GameState.instance.world.Settings().hold_cooldown;
        spotRenderer.HoldEnd();
    }

    void HoldUnlock() {
        this.lockHold = 0;
        haloVisible = true;
        spotRenderer.HoldUnlock();
    }

    public float Size() {
        return spotRenderer.Size();
    }

    void UpdateTouch() {
        
        if (!GameState.instance.IsLevelPlaying())
            return;
        if (UIAchievementPopup.showed)
            return;
        if (UIDailyWordPopup.showed)
            return;

        // Hit radius is half the spot size plus half the collider size; size 2 and
        // spot_collider_size 0.5 give 1.25.
        float d = this.size / 2 + GameState.instance.world.Settings().spot_collider_size / 2;

        bool clear = true;

        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            Vector2 worldPoint = Camera.main.ScreenToWorldPoint(touch.position);
            // A touch counts when it has just begun. With tap_only 0 it also counts when it has
            // the same index as the last touch that hit, so a held finger keeps extending the
            // hold.
            if (touch.phase == TouchPhase.Began || (lastTouch == i && GameState.instance.world.Settings().tap_only == 0)) {
                if ((position - worldPoint).sqrMagnitude < d * d) {
                    lastTouch = i;
                    clear = false;
                    OnOnMouseDown();
                }
            }
        }

        // When no touch hit this frame after one had, lastTouch is cleared and the release handler
        // runs.
        if (lastTouch > -1 && clear) {
            lastTouch = -1;
            OnMouseUp();
        }

        HoldUpdate();
    }

    bool wasColorBoost;

    void Update() {
        if (state != SpotState.Active) {
            return;
        }

        // During the color boost the colors are reset every frame. One more reset on the frame
        // after it ends restores the ball's own color.
        if (BoostManager.color != null && BoostManager.color.Boosted()) {
            wasColorBoost = true;
            spotRenderer.ResetColor();
        } else {
            if (wasColorBoost) {
                wasColorBoost = false;
                spotRenderer.ResetColor();
            }
        }

        UpdateTouch();


        spotRenderer.Render();
    }

    public void Flash(Color color) {
        spotRenderer.Flash(color);
    }

    public void MegaFlash(BigInteger reward) {
        // Animating makes Update return early, so the spot reads no touches and no longer renders
        // while the finish plays.
        this.state = SpotState.Animating;
        spotRenderer.MegaFlash(reward);

        ProcessDailyWord();

    }

    void ProcessDailyWord() {
        // Daily word steps count only for non-auto balls and only when luActiveSpotsCount is above
        // 1. In the first world they also wait for daily_word_start_level.
        if (GameState.instance.world.BallAuto(ball.id))
            return;

        if (GameState.instance.luActiveSpotsCount <= 1)
            return;

        if (GameState.instance.world.isFirst() && GameState.instance.world.Level() < GameState.instance.world.Settings().daily_word_start_level) {
            return;
        }

        if (GameState.instance.dailyWord.StepAndCheck()) {
            GameState.instance.questWord.Notificate();
            GameState.instance.dailyWord.RunLetterAnimation(transform.position);
        }
    }

    public int isPassedSpot(Vector2 objPosition, float objRadius) {
        // Returns 1 only when the object's circle lies wholly inside the spot's. With size 4 and
        // objRadius 0.5, the centers must be at most 1.5 apart.
        if ((position - objPosition).sqrMagnitude <= (size / 2 - objRadius) * (size / 2 - objRadius)) {
            return 1;
        }

        return 0;
    }
}
