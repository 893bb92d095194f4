/*
 * Shows the daily bonus popup for one day of a seven-day week and pays out the bonus on collect.
 * Show colours the caption letter by letter from the primary balls, fades in seven chest tiles
 * with a stagger and highlights the given day. ClickCollect hides the popup, moves the stored day
 * counter on, applies that day's bonus multiplier, records the time and starts
 * DailyBonusAnimation. That animation shows each unlocked ball card's multiplier from before the
 * bonus and animates it up to the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyBonusPopup : MonoBehaviour {
    public static bool showed = false;

    int day;

    Color disabledColor = GameConstants.whiteSemiAlpha;
    /// <summary>
    /// The highlight colour is given as 0–255 RGB components scaled to the 0–1 range.
    /// </summary>
    Color enabledColor = new Color(248.0f/255.0f, 202.0f/255.0f, 78.0f/255.0f);

    void Start () {
	}

	void Update () {
		
	}

	public void Show(int day) {
		this.gameObject.SetActive(true);
        showed = true;
		this.day = day;

		Text[] uiTexts = GetComponentsInChildren<Text>();
		Image[] uiImages = GetComponentsInChildren<Image>();
		
		// Caption
		string[] parts = GameSettings.instance.GetMessage("daily_bonus").Split(new char[] { '\n' }, 2);
        if(parts.Length > 0) {
            string captionLetters = parts[0];
            BallSettings[] bonus_balls = GameState.instance.world.GetPrimaryBalls();

            System.Text.StringBuilder caption = new System.Text.StringBuilder();
            for (int i = 0; i < captionLetters.Length && i < bonus_balls.Length; i++) {
                // The ball's colour value goes into a rich-text colour tag after '#'.
                caption.AppendFormat("<color=#{0}>{1}</color>", bonus_balls[i].color, captionLetters[i]);
            }
            uiTexts[0].text = caption.ToString();
            if(parts.Length > 1) {
                uiTexts[0].text += "\n" + parts[1];
            }
        }
		
		// Button
		uiTexts[1].text = GameSettings.instance.GetMessage("daily_bonus_collect");
		
		// Chests
        int days = 7;
		for(int i=1; i<=days; i++) {
			// Images 0 and 1 come before the chests, so day i uses image i+1. The texts run
			// caption 0, button 1, then label 2i and value 2i+1, e.g. day 3 uses image 4 and texts
			// 6 and 7.
			GameObject chest = uiImages[i+1].gameObject;
			
			chest.GetComponent<CanvasGroup>().alpha = 0;
			chest.GetComponent<RectTransform>().localScale = Vector2.one*1.4f;            
			// Each chest starts 0.15 s after the previous one: day 1 at 0.15 s, day 7 at 1.05 s.
			LeanTween.alphaCanvas(chest.GetComponent<CanvasGroup>(), 1f, 0.4f).setDelay(0.15f*i);
			LeanTween.scale(chest.GetComponent<RectTransform>(), Vector2.one, 0.4f).setEase(LeanTweenType.easeOutCubic).setDelay(0.15f*i);
			
			uiTexts[i*2].text = GameSettings.instance.GetMessage("daily_bonus_day") + " " + i.ToString();
		    if(i == days) {
				uiTexts[i*2+1].text = GameSettings.instance.GetMessage("daily_bonus_last");
			} else {
				uiTexts[i*2+1].text = "x" + GameSettings.instance.GetDailyBonus(i).ToString();
			}
			
			// Only the given day is highlighted; earlier days are dimmed the same as later ones.
			if(i == day) {
				uiTexts[i*2+1].color = uiTexts[i*2].color = uiImages[i+1].color = enabledColor;
			} else {
				uiTexts[i*2+1].color = uiTexts[i*2].color = uiImages[i+1].color = disabledColor;
			}
		}

        //Gamecenter achievement for completing bonus week!
        if(day == days)
            GameCenterManager.SaveAchievement("ACHIEVEMENT_ID_BONUS_WEEK");
	}
	
	public void ClickCollect() {
		this.gameObject.SetActive(false);
        showed = false;
		// The counter is raised before the lookup, so the payout is for the new value, e.g. 2
		// becomes 3 and pays GetDailyBonus(3).
		GameState.instance.storage.dailyBonusLastDay ++;
	
        int dailyBonus = GameSettings.instance.GetDailyBonus(GameState.instance.storage.dailyBonusLastDay);
        GameWorldManager.AddDailyBonus(dailyBonus);
        // Stored as a string in local time using the shared time format.
        GameState.instance.storage.dailyBonusUpdate = System.DateTime.Now.ToString(GameConstants.timeFormat);
        GameState.instance.storage.notificationWaitStart = false;
		GameEvent.DefaultCommit("dailybonus_collect", string.Empty);
        DailyBonusAnimation(dailyBonus);
	}

    /// <summary>
    /// bonus is the divisor that recovers each card's multiplier before the bonus, so it must be
    /// nonzero, e.g. 600 with a bonus of 3 shows 200 and then animates to 600.
    /// </summary>
    public void DailyBonusAnimation(BigInteger bonus) {
        int balls = 0;
        float animationStarts = 0.5f;
        float animationParallel = 0.1f;

        UIBallPanelScript[] uiBallPanels = GameState.instance.uiBallScrollView.GetComponentsInChildren<UIBallPanelScript>();

        for (int i = 0; i < uiBallPanels.Length; i++) {
            UIBallPanelScript bp = uiBallPanels[i];
            BallSettings ball = GameState.instance.world.GetBall(bp.ball);
            int level = GameState.instance.world.BallLevel(bp.ball);

            if (level > 0) {
                BigInteger newMult = ball.WaveMultiplier(level);
                BigInteger oldMult = newMult / bonus;
                bp.uiMuliplier.text = UITools.NumberToText2(oldMult);
                bp.lockReward = true;

                // Only the first unlocked card scrolls the list. The normalized position is the
                // card's x minus a 115-unit margin, divided by the scrollable width (content minus
                // viewport), e.g. x 615 over 1000 gives 0.5.
                if (balls == 0) {
                    //Set position for the first card
                    RectTransform panel = bp.GetComponent<RectTransform>();
                    float cardPos = panel.localPosition.x;
                    float width = GameObject.Find("UIBallsPanel").GetComponent<RectTransform>().rect.width - GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().viewport.rect.width;
                    GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = (cardPos - 15 - 100f)/width;
                }

                //Start upgrade animation
                LeanTween.delayedCall(animationStarts, ()=> {
                    bp.ClickAnimation();
                    bp.UpgradeAnimation(oldMult, newMult);
                });
                animationStarts+= animationParallel;
                balls ++;
            }
        }
    }
}
