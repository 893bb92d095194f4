/*
 * Slides the booster shortcut bar in and out horizontally as the ball list scrolls. Update waits
 * until GameState reports the UI loaded, then reads the booster scheme once, and the bar moves
 * only under scheme 2. It opens when the scroll passes the start threshold and closes below it,
 * with Moving blocking new tweens until one finishes.
 */
using UnityEngine;

public class UiBoosterShortcuts : MonoBehaviour {
	public static UiBoosterShortcuts instance;
	private const float yPos = 110;
	private const float leftPos = -105;
	private const float rightPos = 0;

	private State state;
	private bool isLoaded = false;
	private bool isEnabled = false;

	void Awake () {
		instance = this;
	}
	
	void Start () {
		GetComponent<RectTransform>().anchoredPosition = new Vector2(leftPos, yPos);
	}

	public void UpdateState() {
		isEnabled = (GameSettings.instance.settings[0].booster_scheme == 2);
	}

	void Update () {
		if(!isLoaded) {
			if(GameState.instance.uiLoaded) {
				isLoaded = true;
				UpdateState();				
			}
			return;
		}

		if(!isEnabled || state == State.Moving) return;
		
		float newpos = GameState.instance.uiBallScrollRect.horizontalNormalizedPosition;
		
		// A position exactly equal to the threshold matches neither branch, so the bar stays where
		// it is.
		if(newpos > GameState.instance.boosterShortcutsStartPos && state == State.Closed) {
			state = State.Moving;
			LeanTween.moveX(GetComponent<RectTransform>(), rightPos, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{ state = State.Opened; });
		} else if(newpos < GameState.instance.boosterShortcutsStartPos && state == State.Opened) {
			state = State.Moving;
			LeanTween.moveX(GetComponent<RectTransform>(), leftPos, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{ state = State.Closed; });
		}
	}

	private enum State {
		Opened, Closed, Moving
	}

}
