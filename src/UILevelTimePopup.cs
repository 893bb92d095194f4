/*
 * Draws the overlay for timed levels. ShowStart shows the time limit and a pulsing tap prompt.
 * ShowFail shows a pulsing retry prompt, and after 2 s the level_fail ad. The three texts are the
 * first three child Text components, found in Awake. ClickReplay hides the overlay and calls
 * PlaceTimer after a fail or InitLevel after a start, depending on which Show ran last.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelTimePopup : MonoBehaviour {
	public static bool showed = false;
	private LevelSettings levelConfig;

	private Color fadeBgColor = GameConstants.backgroundColorAlpha;
	private Text textMessage;
	private Text textSeconds;
	private Text textBottom;
	private bool replay;
	void Awake() {
		textMessage = GetComponentsInChildren<Text>()[0];
		textSeconds = GetComponentsInChildren<Text>()[1];
		textBottom = GetComponentsInChildren<Text>()[2];
	}

	private void FadeBg() {
		// The first child Image is the fade background. It is set to backgroundColorAlpha and then
		// tweened to alpha 0.8 over 0.7 s.
		Image fadeBg = GetComponentsInChildren<Image>()[0];
		fadeBg.color = fadeBgColor;
		LeanTween.alpha(fadeBg.rectTransform, 0.8f, 0.7f); 
	}

	private void Reset() {
		textMessage.text = string.Empty;
		textSeconds.text = string.Empty;
		textBottom.text = string.Empty;
		// This cancels every tween bound to textBottom's object: the pulsing prompt and ShowFail's
		// delayed ad call. An earlier showing therefore cannot keep pulsing or start an ad.
		LeanTween.cancel(textBottom.gameObject);
	}

	public void ShowStart(int seconds) {
		gameObject.SetActive(true);
		showed = true;
		replay = false;

		Reset();
		FadeBg();

		textBottom.text = GameSettings.instance.GetMessage("level_time_start_tap");
		textMessage.text = GameSettings.instance.GetMessage("level_time_start_text");
		// For example, 30 gives "30 sec".
		textSeconds.text = seconds + " sec";

		// All three texts start transparent so the tweens fade them in. The bottom prompt starts 1
		// s later and then pulses in a ping-pong loop.
		textMessage.color = textSeconds.color = textBottom.color = GameConstants.whiteAlpha;

		FadeBg();

		float textDelay = 0f;
		float promptDelay = 1f;

		LeanTween.textAlpha(textMessage.rectTransform, 1f, 0.7f).setDelay(textDelay);
		LeanTween.textAlpha(textSeconds.rectTransform, 1f, 0.7f).setDelay(textDelay);
		LeanTween.textAlpha(textBottom.rectTransform, 1f, 0.7f).setDelay(textDelay + promptDelay).setLoopPingPong().setEase(LeanTweenType.easeOutQuart);
	}

	public void ShowFail() {
		gameObject.SetActive(true);
		showed = true;
		replay = true;

		Reset();

		textBottom.text = GameSettings.instance.GetMessage("level_time_fail_tap");

		textBottom.color = GameConstants.whiteAlpha;

		FadeBg();
		float promptDelay = 2f;
		LeanTween.textAlpha(textBottom.rectTransform, 1f, 0.7f).setDelay(promptDelay).setLoopPingPong().setEase(LeanTweenType.easeOutQuart);
		// Binding the delayed call to textBottom's object lets Reset and ClickReplay cancel it
		// before the ad is shown.
		LeanTween.delayedCall(textBottom.gameObject, promptDelay, () => {
			AdsManager.Show(GameSettings.instance.ads_settings.level_fail, "level_fail", () => {});
		});
	}

	public void ClickReplay() {
		gameObject.SetActive(false);
		showed = false;
		LeanTween.cancel(textBottom.gameObject);
		// replay is true only after ShowFail, so a start screen begins the level and a fail screen
		// restarts the timer.
		if (replay) {
			GameState.instance.PlaceTimer();
		} else {
			GameState.instance.InitLevel();
		}
	}
}
