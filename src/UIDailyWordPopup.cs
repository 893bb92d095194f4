/*
 * Shows the daily word popup, which either just closes or, once the stored daily word is
 * completed, runs a collect step that grants the daily multiplier bonus. Show resets the state,
 * fills the localized texts, slides the content up from below and starts a coroutine that rewrites
 * a countdown to local midnight once per second. Close works as a small state machine. In
 * COMPLETE_BEFORE_ANIMATION it plays the "Collect" animation state, OnCollectAnimationEnds then
 * moves to COMPLETED, and a further Close grants the bonus and hides the popup. The static showed
 * flag is shared with the timer coroutine, which ends once the flag is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyWordPopup : MonoBehaviour {
	/// <summary>
	/// Static, so every instance shares it; UpdateTime checks it each second to leave its loop.
	/// </summary>
	public static bool showed = false;

	/// <summary>
	/// Normal path: NOT_COMPLETED closes at once; a completed word goes COMPLETE_BEFORE_ANIMATION,
	/// then COMPLETE_ANIMATION, then COMPLETED.
	/// </summary>
	private enum State { NOT_COMPLETED, COMPLETE_BEFORE_ANIMATION, COMPLETE_ANIMATION, COMPLETED }

	public GameObject content;
	public GameObject reward;
	public GameObject textReward;
	public GameObject textTitle;
	public GameObject textTimer;
	public GameObject textCollect;
	public GameObject textRewardValue;
	public GameObject textRewardPrize;
	public GameObject textButton;

	private State state;

	private void OnAnimationChestOpen() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestOpen);
	}

	private void OnAnimationChestPrize() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestPrize);
	}

	private void OnAnimationChestFlash() {
		GameState.instance.GetComponent<SoundManager>().Play(GameResources.instance.soundChestFlash);
	}

	/// <summary>
	/// This is the only place state becomes COMPLETED, so without it Close stays stuck in
	/// COMPLETE_ANIMATION.
	/// </summary>
	private void OnCollectAnimationEnds() {
		textButton.GetComponent<Text>().text = "OK";
		state = State.COMPLETED;
	}

	public void Close() {
		// No branch handles COMPLETE_ANIMATION, so Close does nothing while the collect animation
		// plays.
		if (state == State.COMPLETE_BEFORE_ANIMATION) {
			GetComponent<Animator>().Play("Collect");
			state = State.COMPLETE_ANIMATION;
		} else if (state == State.COMPLETED) {
			// The bonus is added and its animation is started with the same multiplier that Show
			// displayed.
			int multiplier = GameState.instance.world.Settings().daily_word_multiplier;
			GameWorldManager.AddDailyBonus(multiplier);
			GameState.instance.uiDailyBonusPopup.GetComponent<UIDailyBonusPopup>().DailyBonusAnimation(multiplier);
			GameEvent.DefaultCommit("dailyword_collect", string.Empty);
			gameObject.SetActive(false);
			showed = false;
		} else if (state == State.NOT_COMPLETED) {
			gameObject.SetActive(false);
			showed = false;
		}
		
	}

private IEnumerator<WaitForSeconds> UpdateTime() {
	while(true) {
	var untilMidnight = DateTime.Now.Date.AddDays(1).Subtract(DateTime.Now);
				// Rebuilding the span from hours, minutes and seconds drops the fractional seconds
				// so ToString prints hh:mm:ss. For example, 5 h 3 min 7.6 s prints "05:03:07".
				var timeLeft = new TimeSpan(untilMidnight.Hours,untilMidnight.Minutes,untilMidnight.Seconds);
        			textTimer.GetComponent<Text>().text = timeLeft.ToString();
				// The text is written before this check, so the last update happens on the tick
				// that sees showed cleared.
				if (!showed)
					yield break;
		yield return new WaitForSeconds(1);
	}
}

	public void Show(bool animateLastLetter) {
		gameObject.SetActive(true);
		GameState.instance.questWord.ClearNotification();
		showed = true;
		StartCoroutine(UpdateTime());
		state = State.NOT_COMPLETED;

		// Puts the content 1000 units below its anchor so the tween below can slide it up to zero
		// while fading it in.
		content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -1000f);

		textTitle.GetComponent<Text>().text = GameSettings.instance.GetMessage("daily_word_title");
		textReward.GetComponent<Text>().text = GameSettings.instance.GetMessage("daily_word_reward");
		textRewardPrize.GetComponent<Text>().text = GameSettings.instance.GetMessage("daily_word_reward_title");
		textCollect.GetComponent<Text>().text = GameSettings.instance.GetMessage("daily_word_collect");
		textButton.GetComponent<Text>().text = "OK";

		GetComponent<Animator>().Play("Enter");
		LeanTween.move(content.GetComponent<RectTransform>(), Vector2.zero, 1f).setEase(LeanTweenType.easeOutCubic);
		LeanTween.alphaCanvas(content.GetComponent<CanvasGroup>(), 1f, 0.8f);
		GetComponentInChildren<UIDailyWord>().UpdateWord(false);
		
		// A completed word overrides the state and button label set above. The reward shows as "x"
		// plus the multiplier, e.g. 3 gives "x3".
		if (GameState.instance.dailyWord.storage.wordCompleted) {
			state = State.COMPLETE_BEFORE_ANIMATION;
			textRewardValue.GetComponent<Text>().text = "x" + GameState.instance.world.Settings().daily_word_multiplier;
			textButton.GetComponent<Text>().text = GameSettings.instance.GetMessage("button_collect");
		}
	}
}
