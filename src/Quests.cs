/*
 * Drives two HUD quest buttons. After Init, QuestNoAds polls once a second through a coroutine
 * hosted on GameState and also reacts to purchase events. It shows the no-ads button from the
 * configured start level until no-ads is bought, and tints it during a repeating offer window
 * whose start time is kept in storage. QuestWord mirrors the daily word's open and total letter
 * counts in a counter button, which hides at zero and at completion, binds its UI on first display
 * and can pulse its icon as a reminder.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestNoAds
{
    /// <summary>
    /// Starts as Init leaves the button (hidden, not special), so the first UpdateStatus that shows
    /// it applies colour and visibility.
    /// </summary>
    private bool special = false, showed = false;

    public bool forceSpecialPopup;

    public IEnumerator Routine()
    {
        Debug.Log("QuestNoAds Routine started");
        while (true)
        {
            UpdateStatus();
            yield return new WaitForSeconds(1);
        }
    }

    public void Init()
    {
        GameState.instance.uiQuestNoAds.GetComponent<Button>().onClick.AddListener(AdsClick);

        GameState.instance.uiQuestNoAds.SetActive(false);
        GameState.instance.StartCoroutine(Routine());
        // Arms the popup so the first UpdateStatus that finds the offer active shows it once; the
        // level-start handler re-arms it whenever world 1 starts the configured level.
        forceSpecialPopup = true;
        GameEvents.onLevelStart += (world, level) =>
        {
            if (world == 1 && level == GameSettings.instance.settings[0].noads_special_start_level)
                forceSpecialPopup = true;
        };
        GameEvents.onPurchase += UpdateStatus;
        GameEvents.onPurchasesInitialized += UpdateStatus;
    }

    public bool isSpecial()
    {
        if (GameState.instance.storage.noAdsEnabled) return false;
        // Times are in seconds (hours × 3600). With 24 active and 48 nonactive hours from stored
        // start S, the offer is on before S+24h and off until S+72h. At or after S+72h, the start
        // is reset to now, which begins a new window.
        if (GameState.instance.worldFirst.Level() >= GameSettings.instance.settings[0].noads_special_start_level)
        {
            int startTime = GameState.instance.storage.noads_special_start_time + GameSettings.instance.settings[0].noads_special_active_hours * 60 * 60;
            int endTime = startTime + GameSettings.instance.settings[0].noads_special_nonactive_hours * 60 * 60;
            if (GameStorage.getTimestamp(true) < startTime) return true;
            if (GameStorage.getTimestamp(true) >= endTime)
            {
                GameState.instance.storage.noads_special_start_time = GameStorage.getTimestamp(true);
                return true;
            }
        }
        return false;
    }

    public void UpdateStatus()
    {
        if (!GameState.instance.IsLevelPlaying()) return;

        bool show = false;
        // This local shadows the field; the field holds the last applied state and is compared
        // against below.
        bool special = false;
        var color = new Color(0f, 0f, 0f, 0.3019608f);

        if (Purchaser.IsInitialized())
        {
            special = isSpecial();
            if (!GameState.instance.storage.noAdsEnabled && GameState.instance.worldFirst.Level() >= GameSettings.instance.settings[0].noads_special_start_level)
            {
                show = true;
            }
            if (special)
            {
                color = GameConstants.uiBoostActiveBackground;
                color.a = 0.5f;
                if (forceSpecialPopup)
                {
                    forceSpecialPopup = false;
                    GameState.instance.uiNoAdsSpecialPopup.GetComponent<UINoAdsSpecialPopup>().Show();
                }
            }
        }

        // The button is touched only when visibility or the offer flag changes, so a steady poll
        // does no UI work.
        if (showed != show || this.special != special)
        {
            showed = show;
            this.special = special;
            // Index 2 counts the root's own Image and inactive children, so it depends on the
            // order of Images in the button hierarchy.
            GameState.instance.uiQuestNoAds.GetComponentsInChildren<Image>(true)[2].enabled = special;
            GameState.instance.uiQuestNoAds.GetComponent<Image>().color = color;
            GameState.instance.uiQuestNoAds.SetActive(show);
            BoostManager.UpdateAll();
        }
    }

    void AdsClick()
    {
        // isSpecial can start a new offer window here too, so a click after the quiet period opens
        // the popup instead of buying.
        if (isSpecial())
        {
            GameState.instance.uiNoAdsSpecialPopup.GetComponent<UINoAdsSpecialPopup>().Show();
        }
        else
        {
            GameState.instance.GetComponent<Purchaser>().BuyNoADS();
        }
    }
}

public class QuestWord
{
    private int progressValue = 0, progressTotal = 1;
    bool completed = true;
    private Text uiText;
    private Image uiImage;

    private int notificationTween = 0;

    public void Notificate()
    {
        if (!LeanTween.isTweening(notificationTween))
        {
            // Repeats every second without end, each time pulsing the icon to 1.1× and back. The
            // first delay aligns with the next whole second plus one, e.g. Time.time 3.4 gives 0.6
            // s.
            notificationTween = LeanTween.delayedCall(1f, () => {
                LeanTween.scale(uiImage.GetComponent<RectTransform>(), Vector3.one * 1.1f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
            }).setRepeat(-1).setDelay(1f + Mathf.Floor(Time.time) - Time.time).id;
        }
    }
    public void ClearNotification()
    {
        LeanTween.cancel(notificationTween);
        uiImage.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void UpdateStatus(bool requiresCompletion = false)
    {
        progressTotal = GameState.instance.dailyWord.TotalLetters();
        progressValue = GameState.instance.dailyWord.OpenLetters();

        UpdateDisplay();

        if (requiresCompletion && progressValue == progressTotal)
        {
            GameState.instance.uiDailyWordPopup.GetComponent<UIDailyWordPopup>().Show(true);
        }
    }

    public void UpdateDisplay()
    {
        QuestManager.UpdateDisplay();

        if (uiText == null)
        {
            uiText = GameState.instance.uiQuestWord.GetComponentInChildren<Text>();
            uiImage = GameState.instance.uiQuestWord.GetComponentsInChildren<Image>()[1];

            GameState.instance.uiQuestWord.GetComponent<Button>().onClick.AddListener(Click);
        }

        if (IsHidden())
        {
            if (GameState.instance.uiQuestWord.active) GameState.instance.uiQuestWord.SetActive(false);
        }
        else
        {
            if (!GameState.instance.uiQuestWord.active) GameState.instance.uiQuestWord.SetActive(true);
            uiText.text = progressValue + "/" + progressTotal;
        }
    }

    /// <summary>
    /// Hidden when no letters or all letters are open: 0/7 and 7/7 hide, 3/7 shows.
    /// </summary>
    public bool IsHidden()
    {
        return progressValue == progressTotal || progressValue == 0;
    }

    void Click()
    {
        GameState.instance.uiDailyWordPopup.GetComponent<UIDailyWordPopup>().Show(false);
    }

}
