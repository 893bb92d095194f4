/*
 * Queues short on-screen messages and shows them one at a time from Update, each with fade timing
 * chosen by its type. It also drives tutorial steps that lock input through public flags, pulse a
 * hint text and move a pointer toward a ball or booster panel. Each tutorial registers a one-shot
 * cleanup callback in a waiting slot (tap, tab open, ball upgrade or boost), and other code fires
 * that slot by calling OnClick, OnTabOpen, OnBallUpgrade or OnBoost. The cleanup clears the flags
 * its tutorial set. The singleton is assigned in Awake, so callers must run after this component
 * has awoken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Messages : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake is the one all callers
    /// use.
    /// </summary>
    public static Messages instance;

    public bool blockTap = false;
    public bool onlyBallTab = false;
    public bool onlyBoostTab = false;

    public bool tutorialLockButtons = false;
    public bool tutorial2Lock = false;
    public bool tutorialBoosterScoreLock = false;

    bool messagesShowing = false;
    float messagesShowingTime = 0;
    /// <summary>
    /// Parallel to messageTypes: an entry's text and type share an index, and UpdateMessages
    /// removes both from the front together so the two lists stay aligned.
    /// </summary>
    private List<string> messages = new List<string>();
    private List<string> messageTypes = new List<string>();
    string currentMessageType = String.Empty;
    Action tapAction;
    /// <summary>
    /// TapToContinue sets this 2 seconds ahead, so taps in the first 2 seconds are ignored; 0 means
    /// no tap is awaited.
    /// </summary>
    public float tapActive = 0; // active when >0 and <time
    Action tabOpenAction;
    /// <summary>
    /// Set to the current time, and OnTabOpen needs a strictly earlier value, so a tab opened in
    /// the same frame as the registration does not fire the callback.
    /// </summary>
    float tabOpenActive = 0;
    Action ballUpgradeAction;
    /// <summary>
    /// Unlike the tab slot, OnBallUpgrade compares with &lt;=, so it can fire in the same frame the
    /// slot was set.
    /// </summary>
    float ballUpgradeActive = 0;

    /// <summary>
    /// Holds -1 until RunUpgradeBallTutorial stores the overlay fade id, which the tutorial cleanup
    /// cancels before fading the overlay back out.
    /// </summary>
    int fadeTween = -1;

	void Awake () {
        instance = this;
    }


	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
    void Update ()
    {
        UpdateMessages();
    }



    /// <summary>
    /// Drops the text instead of queuing it when a message is already on screen.
    /// </summary>
    public void AddInstantMessage(string text)
    {
        if (!messagesShowing) {
            messages.Add(text);
            messageTypes.Add("plain");
        }
    }
    public void AddMessage(string text)
    {
        messages.Add(text);
        messageTypes.Add("plain");
    }

    public void AddTutorialMessage(string text) {
        messages.Add(text);
        messageTypes.Add("tutorial");
    }

    public void AddColoredMessage(string text, string color) {
        // The color is expected as hex digits without '#', wrapped in a rich-text tag, e.g.
        // "ff0000" gives <color=#ff0000>text</color>.
        String message = "<color=#" + color + ">" + text + "</color>";
        messages.Add(message);
        messageTypes.Add("color");
    }

    public void RunUpgradeBallTutorial(int type) {

        // Darkens the overlay to 0.8 alpha over 1 second; the id is kept so the cleanup can stop
        // this fade before fading to 0.
        fadeTween = LeanTween.alpha(GameState.instance.uiFade.GetComponent<RectTransform>(), 0.8f, 1f).id;

        // Run ball tab tutorial
        GameState.instance.state = GState.LevelPaused;
        blockTap = true;
        onlyBallTab = true;

        LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().color = Color.white;
        // Pulses the hint text from 1 to 0 over 1.5 seconds, back and forth without end, until
        // LeanTween.cancel on uiTutorialUpgrade stops it.
        LeanTween.alphaText(GameState.instance.uiTutorialUpgrade.GetComponent<RectTransform>(), 0f, 1.5f).setFrom(1f).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = String.Empty;

        LeanTween.cancel(GameState.instance.uiFinger);
        GameState.instance.uiFinger.SetActive(true);

        RunUpgradeBallTutorial2(type);

    }
    /// <summary>
    /// Type 1 points at the first ball panel, type 2 at the second ball panel (and sets
    /// tutorial2Lock), and type 3 at the first booster panel under the ball scroll view. Any other
    /// value leaves the pointer at the zero position with an empty click action.
    /// </summary>
    public void RunUpgradeBallTutorial2(int type) {

        // Scrolls the list to its start and disables horizontal scrolling so the panel positions
        // read below stay where the pointer is placed; onTabOpen turns scrolling back on.
        GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontal = false;



        LeanTween.cancel(GameState.instance.uiFinger);
        Vector2 fingerPosition = Vector2.zero;
        Action fingerAnimAction = () => { };
        if (type == 1) {

            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("tutorial_upgrade_ball_step2");

            // Needs at least one ball panel child (two for type 2), since the array is indexed
            // directly.
            UIBallPanelScript ballPanel = GameState.instance.uiBallScrollView.GetComponentsInChildren<UIBallPanelScript>()[0];
            fingerPosition = ballPanel.GetComponent<RectTransform>().position;
            fingerAnimAction = ballPanel.ClickAnimation;

        } else if (type == 2) {

            tutorial2Lock = true;

            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("tutorial_unlock_ball_step2");

            UIBallPanelScript ballPanel = GameState.instance.uiBallScrollView.GetComponentsInChildren<UIBallPanelScript>()[1];
            fingerPosition = ballPanel.GetComponent<RectTransform>().position;
            fingerAnimAction = ballPanel.ClickAnimation;

        } else if (type == 3) {
            
            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("tutorial_run_booster2");

            UIBoosterPanelScript boosterPanel = GameState.instance.uiBallScrollView.GetComponentsInChildren<UIBoosterPanelScript>()[0];
            boosterPanel.firstRun = true;
            fingerPosition = boosterPanel.GetComponent<RectTransform>().position;
            fingerAnimAction = boosterPanel.ClickAnimation;

        }


        // Places the pointer on the panel, then shifts it 140 units right in anchored space and
        // records that x. For example, an anchored x of 200 gives a loop between 200 and 170.
        GameState.instance.uiFinger.GetComponent<RectTransform>().position = fingerPosition;
        GameState.instance.uiFinger.GetComponent<RectTransform>().anchoredPosition += new Vector2(140f, 0);
        GameState.instance.uiFinger.SetActive(false);
        float fingerX = GameState.instance.uiFinger.GetComponent<RectTransform>().anchoredPosition.x;
        // These delayed calls are bound to uiTutorialUpgrade, so the LeanTween.cancel on it in the
        // cleanup also stops the pointer reveal and the click animation that repeats every 2
        // seconds.
        LeanTween.delayedCall(GameState.instance.uiTutorialUpgrade, 1f, () => {
            GameState.instance.uiFinger.SetActive(true);
            LeanTween.moveX(GameState.instance.uiFinger.GetComponent<RectTransform>(), fingerX-30f, 1f).setEase(LeanTweenType.easeInCubic).setLoopPingPong();
        });
        LeanTween.delayedCall(GameState.instance.uiTutorialUpgrade, 2f, () => {
            fingerAnimAction();
        }).setRepeat(-1);



        // Cleanup shared by all types: resumes play, clears the flags, restores scrolling, stops
        // the hint and pointer tweens and fades the overlay out over 0.5 seconds.
        Action onTabOpen = () => {
            GameState.instance.state = GState.LevelPlaying;
            blockTap = false;
            onlyBallTab = false;
            tutorial2Lock = false;

            GameState.instance.uiBallScrollView.GetComponent<ScrollRect>().horizontal = true;

            LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
            LeanTween.cancel(fadeTween);
            LeanTween.alpha(GameState.instance.uiFade.GetComponent<RectTransform>(), 0f, 0.5f);

            LeanTween.cancel(GameState.instance.uiFinger);
            GameState.instance.uiFinger.SetActive(false);

            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = String.Empty;
        };
        // Types 1 and 2 end when OnBallUpgrade is called; type 3 ends when OnBoost is called.
        if (type == 1 || type == 2) {
            BallUpgradeMessage(onTabOpen);
        } else {
            BoostMessage(onTabOpen);
        }


    }

    /// <summary>
    /// Unlike the ball tutorial, this one does not pause the level or darken the screen; the
    /// pointer swings between fixed anchored x -120 and -150 at y 140.
    /// </summary>
    public void RunBoosterTutorial() {

        blockTap = true;
        onlyBoostTab = true;
        tutorialBoosterScoreLock = true;

        LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().color = Color.white;
        LeanTween.alphaText(GameState.instance.uiTutorialUpgrade.GetComponent<RectTransform>(), 0f, 1.5f).setFrom(1f).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("tutorial_booster_step2");
           
        LeanTween.cancel(GameState.instance.uiFinger);
        LeanTween.delayedCall(GameState.instance.uiTutorialUpgrade, 1f, () => {
            GameState.instance.uiFinger.SetActive(true);
            GameState.instance.uiFinger.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120f, 140f);
            LeanTween.moveX(GameState.instance.uiFinger.GetComponent<RectTransform>(), -150f, 1f).setEase(LeanTweenType.easeInCubic).setLoopPingPong();
        });
        LeanTween.delayedCall(GameState.instance.uiTutorialUpgrade, 2f, () => {
            // Uses the booster scroll view, not the ball scroll view used by the type 3 step.
            GameState.instance.uiBoosterScrollView.GetComponentsInChildren<UIBoosterPanelScript>()[0].ClickAnimation();
        }).setRepeat(-1);

        BoostMessage(() => {
            blockTap = false;
            onlyBoostTab = false;
            tutorialBoosterScoreLock = false;

            LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
            LeanTween.cancel(GameState.instance.uiFinger);
            GameState.instance.uiFinger.SetActive(false);

            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = String.Empty;
        });

    }



    /// <summary>
    /// Shows the hint until the next OnTabOpen, replacing any tab-open callback already waiting.
    /// </summary>
    public void ShowTutorialMessage(String message) {

        LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().color = Color.white;
        LeanTween.alphaText(GameState.instance.uiTutorialUpgrade.GetComponent<RectTransform>(), 0f, 1.5f).setFrom(1f).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = message;

        TabOpenMessage(() => {
            LeanTween.cancel(GameState.instance.uiTutorialUpgrade);
            GameState.instance.uiTutorialUpgrade.GetComponentInChildren<Text>().text = String.Empty;
        });

    }

    /// <summary>
    /// Replaces any tap callback already waiting.
    /// </summary>
    public void TapToContinue(Action onTap)
    {
        tapAction = onTap;
        tapActive = Time.time + 2f;
        GameState.instance.uiBottomMessage.GetComponent<Text>().text = GameSettings.instance.GetMessage("tap_to_continue");
    }

    public void OnClick()
    {
        if (tapActive > 0 && tapActive < Time.time)
        {
            tapActive = 0;
            GameState.instance.uiBottomMessage.GetComponent<Text>().text = String.Empty;
            GameState.instance.uiBigText.GetComponent<Text>().text = String.Empty;
            // tapActive is cleared before the callback runs, so the callback may call
            // TapToContinue again to wait for another tap.
            tapAction();
        }
    }

    public void TabOpenMessage(Action onTabOpen)
    {
        tabOpenAction = onTabOpen;
        tabOpenActive = Time.time;
    }
    public void OnTabOpen()
    {
        if (tabOpenActive > 0 && tabOpenActive < Time.time)
        {
            tabOpenActive = 0;
            GameState.instance.uiBottomMessage.GetComponent<Text>().text = String.Empty;
            GameState.instance.uiBigText.GetComponent<Text>().text = String.Empty;
            // As with taps, the slot is cleared first so the callback can register a new wait.
            tabOpenAction();
        }
    }

    /// <summary>
    /// Single slot: a second call before OnBallUpgrade replaces the first action.
    /// </summary>
    public void BallUpgradeMessage(Action onBallUpgrade) {
        ballUpgradeAction = onBallUpgrade;
        ballUpgradeActive = Time.time;
    }
    public void OnBallUpgrade() {
        if (ballUpgradeActive > 0 && ballUpgradeActive <= Time.time) {
            ballUpgradeActive = 0;
            ballUpgradeAction();
        }
    }

    /// <summary>
    /// Unlike the other slots, this event accumulates handlers; OnBoost runs all of them once and
    /// then drops them all.
    /// </summary>
    event Action boostAction;
    public void BoostMessage(Action onBoost) {
        boostAction += onBoost;
    }
    public void OnBoost() {
        if (boostAction != null) {
            boostAction();
            boostAction = null;
        }
    }


    /// <summary>
    /// Nothing happens while messagesShowingTime is in the future. When it passes, a showing
    /// message is cleared and the next message starts only on a later frame, so there is at least
    /// one idle frame between messages.
    /// </summary>
    void UpdateMessages()
    {
        if (messagesShowingTime < Time.time)
        {
            if (messagesShowing)
            {
                messagesShowing = false;
                GameState.instance.messageText.text = String.Empty;
                currentMessageType = String.Empty;
            }
            else if (messages.Count > 0)
            {
                messagesShowing = true;
                string message = messages[0];
                currentMessageType = messageTypes[0];
                messages.RemoveAt(0);
                messageTypes.RemoveAt(0);
                // The canvas group starts hidden so each message fades in from zero.
                GameState.instance.uiMessageCanvasGroup.alpha = 0f;
                GameState.instance.messageText.text = message;
                if (currentMessageType == "color")
                {
                    // Color messages hold the slot for 7.5 seconds while the canvas pulses; the
                    // text is cleared when the tween completes.
                    float duration = 5f + 2.5f;
                    messagesShowingTime = Time.time + duration;
                    LeanTween.alphaCanvas(GameState.instance.uiMessageCanvasGroup, 1f, 0.7f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=> {
                        GameState.instance.messageText.text = String.Empty;
                    }).setLoopPingPong(5);
                }
                else if (currentMessageType == "plain")
                {
                    float duration = 2f;
                    messagesShowingTime = Time.time + duration;
                    LeanTween.alphaCanvas(GameState.instance.uiMessageCanvasGroup, 1f, 0.7f).setEase(LeanTweenType.easeOutQuint).setOnComplete(() => {
                        GameState.instance.messageText.text = String.Empty;
                    }).setLoopPingPong(1);
                }
                else { //"tutorial"
                    // Tutorial messages fade in, then a second tween starts fading out at 9.3
                    // seconds (10 - 0.7), so the fade ends as the 10-second slot ends.
                    float duration = 10f;
                    messagesShowingTime = Time.time + duration;
                    LeanTween.alphaCanvas(GameState.instance.uiMessageCanvasGroup, 1f, 0.7f).setEase(LeanTweenType.easeOutQuint);
                    LeanTween.alphaCanvas(GameState.instance.uiMessageCanvasGroup, 0f, 0.7f).setDelay(duration - 0.7f).setEase(LeanTweenType.easeOutQuint).setOnComplete(() => {
                        GameState.instance.messageText.text = String.Empty;
                    });
                }
            }
        }
    }
}
