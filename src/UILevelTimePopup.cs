using UnityEngine;
using UnityEngine.UI;

public class UILevelTimePopup : MonoBehaviour {
	public static bool showed = false;
	private LevelSettings levelConfig;

	private Color fadeBgColor = new Color(41/255f, 42/255f, 43/255f, 0f);
	private Text text1;
	private Text text2;
	private Text textBottom;
	private bool replay;
	void Awake() {
		text1 = GetComponentsInChildren<Text>()[0];
		text2 = GetComponentsInChildren<Text>()[1];
		textBottom = GetComponentsInChildren<Text>()[2];
	}

	private void FadeBg() {
		Image fadeBg = GetComponentsInChildren<Image>()[0];
		fadeBg.color = fadeBgColor;
		LeanTween.alpha(fadeBg.rectTransform, 0.8f, 0.7f); 
	}

	/// <summary>
	/// Stops the ping-pong tween on the bottom text left over from an earlier showing.
	/// </summary>
	private void Reset() {
		text1.text = string.Empty;
		text2.text = string.Empty;
		textBottom.text = string.Empty;
		LeanTween.cancel(textBottom.gameObject);
	}

	public void ShowStart(int seconds) {
		gameObject.SetActive(true);
		showed = true;
		replay = false;

		Reset();
		FadeBg();

		textBottom.text = GameSettings.instance.GetMessage("level_time_start_tap");
		text1.text = GameSettings.instance.GetMessage("level_time_start_text");
		text2.text = seconds + " sec";

		// Texts start transparent and fade in; the bottom prompt starts pulsing one second later.
		text1.color = text2.color = textBottom.color = GameConstants.whiteAlpha;

		FadeBg();

		float d1 = 0f;
		float d3 = 1f;

		LeanTween.textAlpha(text1.rectTransform, 1f, 0.7f).setDelay(d1);
		LeanTween.textAlpha(text2.rectTransform, 1f, 0.7f).setDelay(d1);
		LeanTween.textAlpha(textBottom.rectTransform, 1f, 0.7f).setDelay(d1 + d3).setLoopPingPong().setEase(LeanTweenType.easeOutQuart);
	}

	public void ShowFail() {
		gameObject.SetActive(true);
		showed = true;
		replay = true;

		Reset();

		textBottom.text = GameSettings.instance.GetMessage("level_time_fail_tap");

		textBottom.color = GameConstants.whiteAlpha;

		FadeBg();
		float d = 2f;
		// The fail prompt pulses after 2 s, at the same time the fail ad is requested.
		LeanTween.textAlpha(textBottom.rectTransform, 1f, 0.7f).setDelay(d).setLoopPingPong().setEase(LeanTweenType.easeOutQuart);
		LeanTween.delayedCall(textBottom.gameObject, d, () => {
			AdsManager.Show(GameSettings.instance.ads_settings.level_fail, "level_fail", () => {});
		});
	}

	public void ClickReplay() {
		gameObject.SetActive(false);
		showed = false;
		LeanTween.cancel(textBottom.gameObject);
		// After a fail the timer is placed again; after the start prompt the level is initialised.
		if (replay) {
			GameState.instance.PlaceTimer();
		} else {
			GameState.instance.InitLevel();
		}
	}
}
