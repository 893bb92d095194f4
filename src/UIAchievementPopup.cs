/*
 * Shows a reward popup for the booster tier that the highest owned primary ball of the first world
 * falls into, with that tier's balls in a row and the booster panel beside them. Show picks the
 * tier, rebuilds the ball row and the booster panel, and slides and fades the content in. Close
 * hides the popup unless a completed tier is still waiting for its booster step. In that case a
 * finger hint and a pulsing booster run until the BoostMessage callback stops them and releases
 * the lock.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementPopup : MonoBehaviour
{
    public GameObject ballPrefab;
    public GameObject panel;
    public GameObject booster;
    public GameObject titleText;
    public GameObject unlockText;
    public GameObject rewardText;

    private GameObject lastBooster;
    /// <summary>
    /// Set while a completed tier waits for its booster step; Close does nothing until the
    /// BoostMessage callback clears it.
    /// </summary>
    private bool lockedOK = false;
    public static bool showed = false;

    public UIAchievementPopup()
    {
    }

    public void Close()
    {
        if (this.lockedOK)
        {
            return;
        }
        base.gameObject.SetActive(false);
        UIAchievementPopup.showed = false;
    }

    public void Show(bool showComplete = false)
    {
        // Highest id among the first world's primary balls with a level above 0; it stays 0 if no
        // ball is owned.
        int maxBall = 0;
        Array.ForEach<BallSettings>(GameState.instance.worldFirst.GetPrimaryBalls(), delegate (BallSettings ball)
        {
            if (GameState.instance.worldFirst.BallLevel(ball.id) > 0)
            {
                maxBall = Mathf.Max(maxBall, ball.id);
            }
        });
        Booster booster = null;
        int firstBall = 0;
        int lastBall = 0;

        // Boost sums act as the last ball id of each tier. With showComplete a tier whose last
        // ball equals maxBall still matches (<=); otherwise the tier must still have balls left
        // (<). Example: with sums 5 and 12 and maxBall 5, showComplete picks tier 1 and the other
        // mode picks tier 2.
        for (int i = 1; i <= GameSettings.instance.boosts.Length; i++)
        {
            int boostBallsSum = GameSettings.instance.GetBoostBallsSum(i);
            if ((showComplete && maxBall <= boostBallsSum) || (!showComplete && maxBall < boostBallsSum))
            {
                booster = BoostManager.GetBoosterByID(i);
                lastBall = GameSettings.instance.GetBoostBallsSum(i);
                firstBall = lastBall - booster.settings.balls + 1;
                break;
            }
        }
        // Ball 1 is left out of the row, so a first tier ending at 5 shows balls 2 to 5.
        if (firstBall == 1)
        {
            firstBall = 2;
        }
        // If no tier matches, for example when maxBall is past the last sum, the popup is left
        // untouched.
        if (booster != null)
        {
            base.gameObject.SetActive(true);
            UIAchievementPopup.showed = true;
            GameState.instance.questBooster.ClearNotification();
            this.titleText.GetComponent<Text>().text = GameSettings.instance.GetMessage("popup_reward_title");
            this.rewardText.GetComponent<Text>().text = GameSettings.instance.GetMessage("popup_reward");
            this.unlockText.GetComponent<Text>().text = GameSettings.instance.GetMessage("popup_reward2");
            base.GetComponentInChildren<CanvasGroup>().alpha = 0f;
            GameObject content = base.GetComponentInChildren<CanvasGroup>().gameObject;
            content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -1000f);
            LeanTween.move(content.GetComponent<RectTransform>(), Vector2.zero, 1f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.alphaCanvas(content.GetComponent<CanvasGroup>(), 1f, 0.8f);
            // Old rows and booster panels are destroyed before rebuilding, so repeated Show calls
            // do not stack items.
            Array.ForEach<UIAchievementBall>(this.panel.GetComponentsInChildren<UIAchievementBall>(), delegate (UIAchievementBall item)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            });
            Array.ForEach<UIBoosterPanelScript>(this.booster.GetComponentsInChildren<UIBoosterPanelScript>(), delegate (UIBoosterPanelScript item)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            });
            this.lastBooster = UnityEngine.Object.Instantiate<GameObject>(GameState.instance.uiBoosterPanelPrefab, this.booster.GetComponent<RectTransform>());
            this.lastBooster.GetComponent<UIBoosterPanelScript>().Init(booster);
            this.lastBooster.GetComponent<UIBoosterPanelScript>().firstRun = true;
            this.lastBooster.GetComponent<RectTransform>().localPosition = Vector2.zero;
            // Balls are 90 wide with 15 between them and are centred. For 4 balls, the width is
            // 90*4 + 15*3 = 405, so x runs -157.5, -52.5, 52.5 and 157.5.
            int ballCount = lastBall - firstBall + 1;
            float ballWidth = 90f;
            float spacing = 15f;
            float totalWidth = ballWidth * ballCount + spacing * (ballCount - 1);
            for (int j = firstBall; j <= lastBall; j++)
            {
                GameObject ballObject = UnityEngine.Object.Instantiate<GameObject>(this.ballPrefab, this.panel.GetComponent<RectTransform>());
                int index = j - firstBall;
                ballObject.GetComponent<UIAchievementBall>().Init(GameState.instance.worldFirst.GetBall(j), showComplete && maxBall == j);
                ballObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(index * (ballWidth + spacing) - totalWidth / 2f + ballWidth / 2f, 0f);
            }
            Button button = base.GetComponentInChildren<Button>();
            // This can only be true with showComplete, because the other mode requires maxBall to
            // be below the tier end.
            if (maxBall == lastBall)
            {
                this.lockedOK = true;
                button.interactable = false;
                // After 1s, a looping finger hint is placed 140 units right of the booster and
                // swings 30 units left and back.
                int animFinger = LeanTween.delayedCall(1f, delegate ()
                {
                    LeanTween.cancel(GameState.instance.uiFinger);
                    GameState.instance.uiFinger.SetActive(true);
                    GameState.instance.uiFinger.GetComponent<RectTransform>().localPosition = this.booster.GetComponent<RectTransform>().localPosition;
                    GameState.instance.uiFinger.GetComponent<RectTransform>().anchoredPosition += new Vector2(140f, 0f);
                    LeanTween.move(GameState.instance.uiFinger.GetComponent<RectTransform>(), GameState.instance.uiFinger.GetComponent<RectTransform>().anchoredPosition + new Vector2(-30f, 0f), 1f).setEase(LeanTweenType.easeInCubic).setLoopPingPong();
                }).id;
                int animBoosterPulse = LeanTween.delayedCall(2f, delegate ()
                {
                    this.lastBooster.GetComponent<UIBoosterPanelScript>().ClickAnimation();
                }).setRepeat(-1).id;
                // When the boost message finishes, both animations stop, the button and Close
                // unlock, the ball scroll view jumps to its start, and the bottom bar and quest
                // status refresh.
                Messages.instance.BoostMessage(delegate
                {
                    LeanTween.cancel(animFinger);
                    LeanTween.cancel(animBoosterPulse);
                    LeanTween.cancel(GameState.instance.uiFinger);
                    GameState.instance.uiFinger.SetActive(false);
                    button.interactable = true;
                    this.lockedOK = false;
                    GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
                    GameState.instance.UIInitBottomBar(false);
                    GameState.instance.questBooster.UpdateStatus(false);
                });
            }
            else
            {
                this.lockedOK = false;
            }
        }
    }
}
