/*
 * Shows one ball in an achievement list: the icon takes the ball's color, and the background is
 * filled only if the ball has a level in the first world. For the newly opened ball, the
 * background fades in after 1.5 s while both images grow 20% and return once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementBall : MonoBehaviour {
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Init(BallSettings bs, bool lastOpened) {
		Image[] imgs = GetComponentsInChildren<Image>();
		Image icon = imgs[0];
		Image back = imgs[1];
		Color faded = bs.Color();
		faded.a = 0;
		icon.color = bs.Color();
		back.color = faded;
		var level = GameState.instance.worldFirst.BallLevel(bs.id);
		if (level > 0 && !lastOpened) {
			back.color = bs.Color();
		}
		if (lastOpened) {
			LeanTween.alpha(back.GetComponent<RectTransform>(), 1, 0.5f).setDelay(1.5f);
			LeanTween.scale(back.GetComponent<RectTransform>(), Vector3.one * 1.2f, 0.5f).setDelay(1.5f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
			LeanTween.scale(icon.GetComponent<RectTransform>(), Vector3.one * 1.2f, 0.5f).setDelay(1.5f).setEase(LeanTweenType.easeOutBack).setLoopPingPong(1);
		}
	}
}
