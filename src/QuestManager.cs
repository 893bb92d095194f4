/*
 * Stacks the quest widgets vertically, pushing each one down by the height of each visible widget
 * before it: 134 units for the booster and word widgets and 108 for coins. For example, with
 * booster and coins visible and word hidden, word and coins go to -134 and no-ads to -242. Cached
 * positions start at -1, which no computed offset can equal, so the first call always writes all
 * three.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestManager
{
    private static float _questBoosterY = -1f;
    private static float _questWordY    = -1f;
    private static float _questCoinsY   = -1f;
    private static float _questNoAdsY   = -1f;

    public QuestManager()
    {

    }

    public static void UpdateDisplay() {
        float questWordY   = 0f;
        float questCoinsY  = 0f;
        float questNoAdsY  = 0f;

        if (!GameState.instance.questBooster.IsHidden()) {
            questWordY   -= 134f;
            questCoinsY  -= 134f;
            questNoAdsY  -= 134f;
        }

        if (!GameState.instance.questWord.IsHidden()) {
            questCoinsY -= 134f;
            questNoAdsY -= 134f;
        }

        if (!GameState.instance.questCoins.IsHidden()) {
            questNoAdsY -= 108f;
        }


        // Writes a position only when it changed since the last call.
        if (questWordY != _questWordY) {
            _questWordY = questWordY;
            GameState.instance.uiQuestWord.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, questWordY);
        }

        if (questCoinsY != _questCoinsY) {
            _questCoinsY = questCoinsY;
            GameState.instance.uiQuestCoins.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, questCoinsY);
        }

        if (questNoAdsY != _questNoAdsY) {
            _questNoAdsY = questNoAdsY;
            GameState.instance.uiQuestNoAds.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, questNoAdsY);
        }

    }
}
