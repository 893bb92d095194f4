/*
 * Shows the coins quest button while a level is playing, as long as fewer bonuses than the level's
 * limit were collected and a rewarded video is available. Init wires the click, hides the button,
 * starts a coroutine that checks every second and starts a repeating pulse. The collected count
 * resets whenever the world id or level changes.
 */
using
UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;


public class QuestCoins
{
    bool showed = false;

    int current_level;
    int current_world;
    int current_num;
    int current_num_limit;

    public QuestCoins()
    {

    }

    public IEnumerator Routine() {
        Debug.Log("QuestCoins Routine started");
        while (true) {

            UpdateUI();

            yield return new WaitForSeconds(1f);
        }
    }

    void UpdateUI() {

        // Outside play the button keeps its current state.
        if (!GameState.instance.IsLevelPlaying()) {
            return;
        }

        if (GameState.instance.world.id != current_world || GameState.instance.world.Level() != current_level) {
            current_world = GameState.instance.world.id;
            current_level = GameState.instance.world.Level();
            current_num = 0;
            current_num_limit = GameState.instance.world.GetLevel(current_level).score_bonus_num;
        }

        if (current_num < current_num_limit && BelraLor.IsRewardedVideoAvailable()) {

            // showed prevents repeating SetActive and the layout pass on every one-second tick.
            if (!showed) {
                showed = true;
                GameState.instance.uiQuestCoins.SetActive(true);

                QuestManager.UpdateDisplay();
            }

        } else {
            if (showed) {
                showed = false;
                GameState.instance.uiQuestCoins.SetActive(false);

                QuestManager.UpdateDisplay();
            }
        }
    }

    public void Init() {
        GameState.instance.uiQuestCoins.GetComponent<Button>().onClick.AddListener(Click);

        GameState.instance.uiQuestCoins.SetActive(false);
        GameState.instance.StartCoroutine(Routine());

        LeanTween.delayedCall(3f, () => {
            // Index 1 of the child transforms, inactive ones included, is the part that pulses.
            LeanTween.scale(GameState.instance.uiQuestCoins.GetComponentsInChildren<RectTransform>(true)[1], Vector3.one * 1.2f, 0.2f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
        }).setRepeat(-1).setDelay(1f + Mathf.Floor(Time.time) - Time.time);
    }

    public void WasCollected() {
        current_num++;
        // Checks at once, so reaching the limit hides the button without waiting for the next
        // tick.
        UpdateUI();
    }

    public bool IsHidden() {
        return !showed;
    }

    private void Click() {
        GameState.instance.uiCoinsPopup.GetComponent<UICoinsPopup>().Show();
    }

}
