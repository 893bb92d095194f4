/*
 * Shows a chest popup that pays out a score bonus for watching a rewarded video. Show rolls the
 * bonus from the current level, resets the state to NOT_OPENED and slides the content in.
 * OpenChest handles two taps: the first, when BelraLor reports a rewarded video, shows an ad whose
 * success callback moves to ANIMATING and plays "Collect". OnCollectAnimationEnds then moves to
 * OPENED, and a second tap awards the score and closes the popup after 2.5 seconds. The sound
 * methods match the chest animation stages.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinsPopup : MonoBehaviour {
    /// <summary>
    /// True from Show until Close.
    /// </summary>
    public static bool showed = false;

    public GameObject content;
    public GameObject reward;
    public GameObject textReward;
    public GameObject textTitle;
    public GameObject textRewardValue;
    public GameObject textRewardPrize;
    public GameObject textButton;
    public GameObject button;
    public GameObject adsIcon;
    public ParticleSystem prizeParticles;
    
    BigInteger scoreBonus = new BigInteger(0);

    State state = State.NOT_OPENED;

    void OnAnimationChestOpen() {
        GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestOpen);
    }

    void OnAnimationChestPrize() {
        GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestPrize);
    }

    void OnAnimationChestFlash() {
        GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestFlash);
    }

    /// <summary>
    /// The only step into OPENED; taps made while ANIMATING do nothing until it runs.
    /// </summary>
    void OnCollectAnimationEnds() {
        ChangeButtonAds(false);
        textButton.GetComponent<Text>().text = GameSettings.instance.GetMessage("button_collect");
        state = State.OPENED;
    }

    void ChangeButtonAds(bool showAdsIcon) {
        if (showAdsIcon) {
            adsIcon.SetActive(true);
            textButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-35, 0);
            textButton.GetComponent<Text>().alignment = TextAnchor.MiddleRight;
        } else {
            adsIcon.SetActive(false);
            textButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            textButton.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        }
    }

	public void Close() {
        gameObject.SetActive(false);
        showed = false;
	}
	
	public void OpenChest() {
        // A tap while ANIMATING or COMPLETED, or while no rewarded video is available, matches
        // neither branch and is ignored. The second callback closes the popup.
        if (state == State.NOT_OPENED && BelraLor.IsRewardedVideoAvailable()) {
            AdsManager.Show("incentivized", "coins_ads", () => {
                state = State.ANIMATING;
                GetComponent<Animator>().Play("Collect");
            }, ()=> {
                Close();
            });
        }
		
		//Complete open, add prize
		if(state == State.OPENED) {
            // The state becomes COMPLETED at once, so taps during the 2.5 second close delay
            // cannot pay out again.
            state = State.COMPLETED;

            float closingTime = 2.5f;

            prizeParticles.transform.localPosition = new Vector2(0, -275);
            prizeParticles.Play();

            GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundCoinsCollect);

            GameState.AddNonLevelScore(scoreBonus);
            GameEvent ge = new GameEvent("coins_ads_collect");
            ge.score = scoreBonus.ToString();
            ge.Commit();

            LeanTween.delayedCall(closingTime, ()=> {
                GameState.instance.questCoins.WasCollected();
                Close();
            });
		}
	}
	
	public void Show() {
        gameObject.SetActive(true);
        showed = true;
        state = State.NOT_OPENED;

        // The content starts 1000 units below and tweens to the centre over one second while its
        // canvas group fades in.
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1000);

        LevelSettings level = GameState.instance.world.GetLevel(GameState.instance.world.Level());
        // The random roll is a percentage of the level bonus, e.g. a bonus of 2000 and a roll of
        // 120 gives 2000 * 120 / 100 = 2400.
        scoreBonus = level.Bonus() * Random.Range(level.score_bonus_min, level.score_bonus_max)/100;
        textTitle.GetComponent<Text>().text = GameSettings.instance.GetMessage("coins_popup_title");
        textButton.GetComponent<Text>().text = GameSettings.instance.GetMessage("coins_popup_button");
		textReward.GetComponent<Text>().text = GameSettings.instance.GetMessage("daily_word_reward");
		textRewardValue.GetComponent<Text>().text = UITools.NumberToText(scoreBonus);

        GetComponent<Animator>().Play("Enter");
        ChangeButtonAds(true);
        LeanTween.move(content.GetComponent<RectTransform>(), Vector2.zero, 1).setEase(LeanTweenType.easeOutCubic);
        LeanTween.alphaCanvas(content.GetComponent<CanvasGroup>(), 1.0f, 0.8f);
	}

    private enum State
    {
        NOT_OPENED,
        ANIMATING,
        OPENED,
        COMPLETED
    }
}
