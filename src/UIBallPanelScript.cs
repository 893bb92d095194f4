/*
 * Drives one ball-upgrade panel in the bottom bar. Init binds child Text, Image and Button
 * components by position and wires the buy button. Refresh redraws the sprite, level, auto status,
 * multiplier and cost from the current world's state. Buy spends score to raise the ball's level,
 * updates live balls, spots, events and storage, then plays UpgradeAnimation. A ball can be bought
 * only when its next level's cost fits the score and the previous ball is owned, with ball 1
 * exempt. Tweens are tracked by id so later calls and OnDestroy can cancel them, while the static
 * counters and the ad timestamp are shared by all panels.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBallPanelScript : MonoBehaviour
{
    public int ball;
    public Sprite unlockedBall;
    public Sprite lockedBall;
    private Text uiCost;
    private Text uiLevel;
    public Text uiMuliplier;
    private Image uiBackground;
    private Image uiBall;
    private Image uiCostBorder;
    private Image uiLock;
    private Button uiBuy;
    private Image uiAuto;
    private Text uiAutoText;
    private Color colorEnabled = Color.white;
    private Color colorDisabled = new Color(0.49803922f, 0.49803922f, 0.49803922f);
    private Color colorTextDisabled = GameConstants.uiPlateBackground;
    private Color colorAuto = GameConstants.uiPlateTextFaded;
    private Color colorWhiteSemi = GameConstants.whiteSemiAlpha;
    private Color colorAlpha = GameConstants.whiteAlpha;
    private Color colorAutoDisabled = new Color(0.5647059f, 0.5882353f, 0.6156863f);
    /// <summary>
    /// These hold the last values written by the Refresh*Text helpers; because they start at 0, a
    /// first value of 0 leaves the text as it was.
    /// </summary>
    private BigInteger _lastMuliplier = 0;
    private BigInteger _lastCost = 0;
    private BigInteger _lastAuto = 0;
    /// <summary>
    /// While this is set, Refresh leaves the multiplier text alone.
    /// </summary>
    public bool lockReward;
    public static float showBallAds;
    /// <summary>
    /// True while the repeating unlock pulse held in unlockTween is running.
    /// </summary>
    private bool unlockAnimated;
    private int unlockTween;
    private bool uiLevelMiddle;
    private int scaleAnim;

    /// <summary>
    /// Shared by all panels. Each Refresh on an affordable panel raises maxBall to at least this
    /// ball id and adds one to updragesBall, and nothing here resets them.
    /// </summary>
    public static int updragesBall = 0;
    public static int maxBall = 0;

    public UIBallPanelScript()
    {
    }

    public void Init()
    {
        BallSettings ball = GameState.instance.world.GetBall(this.ball);
        // Components are bound by hierarchy order, so reordering children changes which element
        // each field drives. GetComponentsInChildren lists this object's own components first, so
        // Image index 0 is the panel background and the child images start at index 1.
        this.uiLevel = base.GetComponentsInChildren<Text>()[0];
        this.uiMuliplier = base.GetComponentsInChildren<Text>()[1];
        this.uiCost = base.GetComponentsInChildren<Text>()[2];
        this.uiAutoText = base.GetComponentsInChildren<Text>()[3];
        this.uiBackground = base.GetComponent<Image>();
        this.uiBall = base.GetComponentsInChildren<Image>()[1];
        this.uiCostBorder = base.GetComponentsInChildren<Image>()[2];
        this.uiLock = base.GetComponentsInChildren<Image>()[3];
        this.uiAuto = base.GetComponentsInChildren<Image>()[4];
        this.uiBuy = base.GetComponentsInChildren<Button>()[0];
        this.uiBuy.onClick.AddListener(new UnityAction(this.Buy));
        // Init must run before any other Refresh, because Refresh uses the fields bound above.
        this.Refresh();
    }

    /// <summary>
    /// Writes the text only when the value differs from the last one written, which avoids
    /// reformatting on every refresh.
    /// </summary>
    private void RefreshMuliplierText(BigInteger value)
    {
        if (this._lastMuliplier != value)
        {
            this._lastMuliplier = value;
            this.uiMuliplier.text = UITools.NumberToText2(value);
        }
    }

    private void RefreshCostText(BigInteger value)
    {
        if (this._lastCost != value)
        {
            this._lastCost = value;
            this.uiCost.text = UITools.NumberToText2(value);
        }
    }

    private void RefreshAutoText(BigInteger value)
    {
        if (this._lastAuto != value)
        {
            this._lastAuto = value;
            this.uiAutoText.text = "Auto " + UITools.NumberToText(value);
        }
    }

    private void RefreshFirstWorld(Color color, bool locked)
    {
        this.uiBall.color = color;
        if (locked)
        {
            this.uiBall.sprite = this.lockedBall;
        }
        else
        {
            this.uiBall.sprite = this.unlockedBall;
        }
    }

    /// <summary>
    /// A locked planet shows the shared locked sprite tinted with the next-level colour; an
    /// unlocked one shows its own sprite untinted.
    /// </summary>
    private void RefreshSpaceWorld(BallSettings config, Color color, bool locked)
    {
        if (locked)
        {
            this.uiBall.color = color;
            this.uiBall.sprite = GameWorldObjects.instance.planetLocked;
            return;
        }
        this.uiBall.color = Color.white;
        this.uiBall.sprite = GameWorldObjects.instance.getPlanetSprite(config.sprite);
    }

    /// <summary>
    /// Same rule as the planets world, using sports sprites.
    /// </summary>
    private void RefreshSportsWorld(BallSettings config, Color color, bool locked)
    {
        if (locked)
        {
            this.uiBall.color = color;
            this.uiBall.sprite = GameWorldObjects.instance.sportLocked;
            return;
        }
        this.uiBall.color = Color.white;
        this.uiBall.sprite = GameWorldObjects.instance.getSportsSprite(config.sprite);
    }

    public void Refresh()
    {
        int ballLevel      = GameState.instance.world.BallLevel(this.ball);
        int nextLevel      = ballLevel + 1;
        BallSettings ball  = GameState.instance.world.GetBall(this.ball);
        BallSettings nextBall = GameState.instance.world.GetBall(this.ball, nextLevel);
        // Only these three world kinds are handled; in any other world, the ball image keeps its
        // last sprite and colour.
        if (GameState.instance.world.isFirst())
        {
            // The tint comes from the next level's config, so a locked ball at level 0 shows its
            // level-1 colour.
            this.RefreshFirstWorld(nextBall.Color(), ballLevel == 0);
        }
        else if (GameState.instance.world.isPlanets())
        {
            this.RefreshSpaceWorld(ball, nextBall.Color(), ballLevel == 0);
        }
        else if (GameState.instance.world.isSports())
        {
            this.RefreshSportsWorld(ball, nextBall.Color(), ballLevel == 0);
        }
        BigInteger reward = nextBall.Reward();
        BigInteger cost = nextBall.Cost(nextLevel);
        this.uiLevel.text = ball.GetTitle();
        this.uiLevel.color = Color.white;
        // At level 0, the badge is dimmed and has no text. An auto ball shows the auto message on
        // its colour. Otherwise the badge shows level/auto_level when eligible (e.g. 3/10) or just
        // the level.
        if (ballLevel == 0)
        {
            this.uiAuto.color = GameConstants.uiBottomBackgroundSemi;
            this.uiAutoText.text = string.Empty;
        }
        else if (GameState.instance.world.BallAuto(this.ball))
        {
            this.uiAuto.color = nextBall.Color();
            this.uiAutoText.color = GameConstants.uiPlateBackground;
            this.uiAutoText.text = GameSettings.instance.GetMessage("ball_auto");
        }
        else
        {
            this.uiAuto.color = GameConstants.whiteAlpha;
            this.uiAutoText.color = this.colorAuto;
            this.uiAutoText.text = ballLevel + "/" + ball.auto_level;
            if (GameState.instance.world.BallAutoEligible(this.ball))
            {
                this.uiAutoText.text = ballLevel + "/" + ball.auto_level;
            }
            else
            {
                this.uiAutoText.text = ballLevel.ToString();
            }
        }
        if (!this.lockReward)
        {
            // The multiplier is shown only when it is above 1.
            if (ball.WaveMultiplier(ballLevel) > 1)
            {
                this.RefreshMuliplierText(ball.WaveMultiplier(ballLevel));
            }
            else
            {
                this.uiMuliplier.text = string.Empty;
            }
        }
        if (this.CanBuy())
        {
            // The background is set only when no tween runs on this object, so the flash and
            // counter from UpgradeAnimation are not cut off mid-animation.
            if (!LeanTween.isTweening(base.gameObject))
            {
                this.uiBackground.color = GameConstants.uiPlateBackground;
            }
            maxBall = Math.Max(maxBall, this.ball);
            updragesBall++;
            this.uiCost.color = this.colorEnabled;
            // The first time a still-locked ball beyond the second becomes affordable, the bar
            // scrolls to it and the panel pulses once a second.
            if (ballLevel == 0 && !this.unlockAnimated && this.ball > 2)
            {
                this.unlockAnimated = true;
                GameState.instance.UIBottomBarScroll(base.gameObject);
                // The extra delay 1 + floor(t) - t reaches the next whole second (t = 12.3 gives
                // 0.7), which keeps pulses started at different moments in step.
                this.unlockTween = LeanTween.delayedCall(1f, delegate ()
                {
                    this.ClickAnimation();
                }).setRepeat(-1).setDelay(1f + Mathf.Floor(Time.time) - Time.time).id;
            }
        }
        else
        {
            if (!LeanTween.isTweening(base.gameObject))
            {
                this.uiBackground.color = GameConstants.uiPlateBackgroundDisabled;
            }
            this.uiCost.color = this.colorTextDisabled;
            // Losing affordability stops the pulse so that it can start again later.
            if (this.unlockAnimated)
            {
                this.unlockAnimated = false;
                LeanTween.cancel(this.unlockTween);
            }
        }
        // If the previous ball is owned, the cost is shown and the lock hidden. Otherwise the lock
        // shows and the cost text and border turn transparent.
        if (this.IsUnlocked())
        {
            this.RefreshCostText(cost);
            this.uiLock.color = this.colorAlpha;
            this.uiCostBorder.color = GameConstants.uiBottomBackground;
            return;
        }
        this.uiCost.text = string.Empty;
        this.uiLock.color = Color.white;
        this.uiCost.color = (this.uiCostBorder.color = this.colorAlpha);
    }

    private bool CanBuy()
    {
        int nextLevel = GameState.instance.world.BallLevel(this.ball) + 1;
        BallSettings ball = GameState.instance.world.GetBall(this.ball, nextLevel);
        BigInteger cost = ball.Cost(nextLevel);
        // Example: ball 3 with a next cost of 500 needs a score of at least 500 and ball 2 at
        // level 1 or more. Ball 1 needs only the score.
        return cost <= GameState.instance.world.Score() && (this.ball == 1 || GameState.instance.world.BallLevel(this.ball - 1) > 0);
    }

    private bool CanBuyAuto()
    {
        BallSettings ball = GameState.instance.world.GetBall(this.ball);
        // Compares only the ball's auto cost with the score and skips the previous-ball rule.
        return ball.bCostAuto <= GameState.instance.world.Score();
    }

    private bool IsUnlocked()
    {
        return this.ball == 1 || GameState.instance.world.BallLevel(this.ball - 1) > 0;
    }

    public void ClickAnimation()
    {
        // Cancelling the running pulse and resetting the scale first means rapid taps restart from
        // size 1 instead of compounding.
        LeanTween.cancel(this.scaleAnim);
        base.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        // Grows to 1.05 over 0.2s and returns once.
        this.scaleAnim = LeanTween.scale(base.gameObject.GetComponent<RectTransform>(), Vector3.one * 1.05f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1).id;
    }

    private void OnDestroy()
    {
        // Stops callbacks that would otherwise keep targeting this destroyed panel.
        LeanTween.cancel(this.unlockTween);
        LeanTween.cancel(this.scaleAnim);
    }

    public void UpgradeAnimation(BigInteger multOld, BigInteger multNew)
    {
        BigInteger delta = multNew - multOld;
        // Counts the multiplier from the old to the new value over 0.4s. Multiplying before
        // dividing keeps BigInteger precision: old 4, new 8 and val 50 give 4 + 4*50/100 = 6.
        LeanTween.value(base.gameObject, 0f, 100f, 0.4f).setOnUpdate(delegate (float val)
        {
            BigInteger value = multOld + delta * Mathf.RoundToInt(val) / 100;
            // Uses the same above-1 rule as Refresh.
            if (value > 1)
            {
                this.uiMuliplier.text = UITools.NumberToText2(value);
            }
        });
        // Flashes the ball colour, then fades over 0.2s to the enabled or disabled plate colour,
        // depending on whether the next level is affordable.
        if (this.CanBuy())
        {
            this.uiBackground.color = GameState.instance.world.GetBall(this.ball).Color();
            LeanTween.color(base.gameObject.GetComponent<RectTransform>(), GameConstants.uiPlateBackground, 0.2f);
        }
        else
        {
            this.uiBackground.color = GameState.instance.world.GetBall(this.ball).Color();
            LeanTween.color(base.gameObject.GetComponent<RectTransform>(), GameConstants.uiPlateBackgroundDisabled, 0.2f);
        }
        // Released as soon as the tweens start, not when the counter finishes.
        this.lockReward = false;
    }

    private void Buy()
    {
        // The cost is read first, and the sound and pulse play even when the purchase is then
        // refused.
        int nextLevel = GameState.instance.world.BallLevel(this.ball) + 1;
        BallSettings ball = GameState.instance.world.GetBall(this.ball, nextLevel);
        BigInteger cost = ball.Cost(nextLevel);
        GameState.instance.GetComponent<SoundManager>().PlayUIPanelTouch();
        this.ClickAnimation();
        // While the second tutorial lock is on, only ball 2 can be bought.
        if (Messages.instance.tutorial2Lock && this.ball != 2)
        {
            return;
        }
        if (this.CanBuy())
        {
            // The old and new multipliers and the auto flag are read before IncreaseBallLevel, so
            // the animation and the auto check compare before with after.
            BigInteger multOld = GameState.instance.world.GetBall(this.ball).WaveMultiplier(nextLevel - 1);
            BigInteger multNew = GameState.instance.world.GetBall(this.ball).WaveMultiplier(nextLevel);
            bool ballAuto = GameState.instance.world.BallAuto(this.ball);
            GameState.instance.world.IncreaseBallLevel(this.ball);
            GameState.instance.world.AddScore(-cost);
            Messages.instance.OnBallUpgrade();
            // Live balls and spots reapply their settings so the new level takes effect; null
            // entries are skipped.
            GameState.instance.balls.ForEach(delegate (Ball b)
            {
                if (b != null)
                {
                    b.ApplyConfig();
                }
            });
            GameState.instance.spots.ForEach(delegate (Spot s)
            {
                if (s != null)
                {
                    s.RefreshSpot();
                }
            });
            GameEvent gameEvent = new GameEvent("ball_upgrade");
            gameEvent.ball = this.ball;
            gameEvent.Commit();
            // Only upgrades of balls 10 and 20 are sent to GameCenterSaveBall.
            if (this.ball == 10 || this.ball == 20)
            {
                GameState.instance.world.GameCenterSaveBall(this.ball);
            }
            // ball_auto is sent once, on the upgrade that turns auto on.
            if (!ballAuto && GameState.instance.world.BallAuto(this.ball))
            {
                gameEvent = new GameEvent("ball_auto");
                gameEvent.ball = this.ball;
                gameEvent.Commit();
            }
            // A first purchase unlocks the ball: its pulse stops, its colour is queued, the
            // booster quest is notified in the first world, and a spot is placed if any spots
            // exist.
            if (nextLevel == 1)
            {
                LeanTween.cancel(this.unlockTween);
                GameState.instance.ballColorQueue.Add(this.ball);
                if (GameState.instance.world.isFirst())
                {
                    GameState.instance.questBooster.Notificate();
                    GameState.instance.questBooster.UpdateStatus(true);
                }
                if (GameState.instance.spots.Count > 0)
                {
                    GameState.instance.PlaceSpot(this.ball);
                }
            }
            else if (this.ball != 1 || nextLevel != 2)
            {
                // Every later upgrade except ball 1 reaching level 2 schedules ads one second out,
                // unless ads are disabled.
                if (!GameState.instance.storage.noAdsEnabled)
                {
                    UIBallPanelScript.ShowBallAds(1f);
                }
            }
            GameState.instance.storage.Save();
            GameState.instance.UpdateUI();
            // UpgradeAnimation runs last, after saving and the UI update, so its flash and counter
            // start from the refreshed state.
            this.UpgradeAnimation(multOld, multNew);
        }
    }

    public static void ShowBallAds(float delay = 0f)
    {
        // Stores the game time delay seconds from now; each call replaces the previous value.
        UIBallPanelScript.showBallAds = Time.time + delay;
    }
}
