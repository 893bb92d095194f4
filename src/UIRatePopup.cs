/*
 * Asks the player to rate the app. Show fills four texts from GameSettings messages and plays
 * Enter. Each button logs its own event and closes, and Rate also opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRatePopup : MonoBehaviour {
	public static bool showed = false;

	public Text textTitle;
	public Text textMessage;
	public Button buttonRate;
	public Button buttonLater;

	public void Show() {
		gameObject.SetActive(true);
		showed = true;

		textTitle.text = GameSettings.instance.GetMessage("rate_title");
		textMessage.text = GameSettings.instance.GetMessage("rate_text");
		buttonRate.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("rate_button");
		buttonLater.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("rate_later");

		GetComponent<Animator>().Play("Enter");
	}

	public void ClickRate() {
		GameEvent.DefaultCommit("review_rate", string.Empty);
		// The store link is built from the app's package identifier, so it always points at this
		// app's own page.
		Application.OpenURL("market://details?id=" + Application.identifier);
		Close();
	}

	public void ClickLater() {
		GameEvent.DefaultCommit("review_later", string.Empty);
		Close();
	}

	private void Close() {
		gameObject.SetActive(false);
		showed = false;
	}
}
