/*
 * Tracks progress toward the next booster from the highest owned primary ball and shows it in the
 * booster quest widget as "value/total" with that booster's sprite. UpdateStatus recomputes the
 * target booster and the progress, then calls UpdateDisplay. UpdateDisplay re-lays out the quest
 * widgets through QuestManager and hides this one when no booster is targeted. Under booster
 * scheme 2 no booster is ever chosen, so the widget stays hidden and only the tutorial trigger
 * runs.
 */
using
UnityEngine;
using UnityEngine.UI;
using System;


public class QuestBooster
{
    Booster currentBooster;
    int progressValue;
    int progressTotal;
    int currentBall;

    Text uiText;
    Image uiImage;

    public bool _requiresCompletion = false;
    int notificationTween;

    public QuestBooster()
    {

    }

    public void Notificate() {
        // The isTweening check keeps repeated calls from stacking pulses. The delay offset lines
        // the start up with a whole second, e.g. at time 12.3 it is 1 + 12 - 12.3 = 0.7.
        if (!LeanTween.isTweening(notificationTween)) {
            notificationTween = LeanTween.delayedCall(1f, () => {
                LeanTween.scale(uiImage.GetComponent<RectTransform>(), Vector3.one * 1.1f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
            }).setRepeat(-1).setDelay(1f + Mathf.Floor(Time.time) - Time.time).id;
        }
    }

    public void ClearNotification() {
        LeanTween.cancel(notificationTween);
        uiImage.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// Scrolls the ball list back to its start over 0.3 seconds, then rebuilds the bottom bar and
    /// starts the type 3 tutorial step.
    /// </summary>
    void RunBooster2Tutorial() {
        LeanTween.value(uiImage.gameObject, 
            GameState.instance.uiBallScrollRect.horizontalNormalizedPosition, 0f, 0.3f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnUpdate((float val) => {
                GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = val;
            })
            .setOnComplete(() => {
                GameState.instance.UIInitBottomBar(false);
                Messages.instance.RunUpgradeBallTutorial(3);
            })
            ;
    }

    public void UpdateStatus(bool requiresCompletion = false) {

        currentBooster = null;

        // Highest id among primary balls with a level above 0, or 0 if none are owned.
        currentBall = 0;
        Array.ForEach(GameState.instance.worldFirst.GetPrimaryBalls(), (BallSettings ball) => {
            if (GameState.instance.worldFirst.BallLevel(ball.id) > 0) {

                currentBall = Mathf.Max(currentBall, ball.id);
            }
        });

        if (GameSettings.instance.settings[0].booster_scheme == 2) {
            if (requiresCompletion && GameSettings.instance.boosts.Length > 0 && GameSettings.instance.boosts[0].balls == currentBall) {
                RunBooster2Tutorial();
            }
            UpdateDisplay();
            return;
        }

        int minBall = 0, maxBall = 0;
        // Picks the first booster id from 1 up whose ball sum reaches the current ball, with
        // equality counting only when requiresCompletion is set. Say GetBoostBallsSum gives 3 and
        // 7 for boosters with 3 and 4 balls and currentBall is 3: without completion booster 2 is
        // chosen, with min 4 and max 7, giving 0/4. With completion booster 1 is chosen, with max
        // 3 and min 1 raised to 2, giving 2/2.
        for (int i=1; i<=GameSettings.instance.boosts.Length; i++) {
            int ballsSum = GameSettings.instance.GetBoostBallsSum(i);
            if ( (requiresCompletion == true  && currentBall <= ballsSum) 
                         ||
                  (requiresCompletion == false && currentBall < ballsSum) ) {

                currentBooster = BoostManager.GetBoosterByID(i);

                maxBall = GameSettings.instance.GetBoostBallsSum(i);
                minBall = maxBall - currentBooster.settings.balls + 1;
                break;
            }
        }

        if (minBall == 1)
            minBall = 2;

        // If no booster matched, both bounds stay 0, but the widget is hidden anyway because
        // currentBooster is null.
        progressTotal = maxBall - minBall + 1;
        progressValue = currentBall    - minBall + 1;

        UpdateDisplay();

        // Potential lvl 3 achievement
        if (requiresCompletion && currentBall == maxBall) {
            GameState.instance.uiAchievementPopup.GetComponent<UIAchievementPopup>().Show(true);
        }
    }

    public void UpdateDisplay() {
        QuestManager.UpdateDisplay();

        // Looked up once; the click listener is added only on this first pass, so it is never
        // registered twice. The image is the second Image under the widget.
        if (uiText == null) {
            uiText = GameState.instance.uiQuestBooster.GetComponentInChildren<Text>();
            uiImage = GameState.instance.uiQuestBooster.GetComponentsInChildren<Image>()[1];
            GameState.instance.uiQuestBooster.GetComponent<Button>().onClick.AddListener(Click);
        }

        if (IsHidden()) {
            if (GameState.instance.uiQuestBooster.active) {
                GameState.instance.uiQuestBooster.SetActive(false);
            }
        } else {
            if (!GameState.instance.uiQuestBooster.active) {
                GameState.instance.uiQuestBooster.SetActive(true);
            }
            // currentBooster is non-null here because IsHidden returned false.
            uiImage.sprite = GameResources.instance.BoosterSprite(currentBooster.settings.code);
            uiText.text = progressValue + "/" + progressTotal;
        }

    }

    public bool IsHidden() {
        return currentBooster == null;
    }

    private void Click() {
        GameState.instance.uiAchievementPopup.GetComponent<UIAchievementPopup>().Show(false);
    }

}
