/*
 * Settings popup for sound, vibration, purchase restore, leaderboards and consent withdrawal. Show
 * sets the fixed texts and calls UpdateButtons, which redraws the sound sprite and the sound and
 * vibration labels from GameStorage. Both toggles save storage and call UpdateButtons again so the
 * labels follow the new state. Withdrawal takes two steps: ClickWithdrawConsent opens the separate
 * confirmation object on GameState, then Confirm or Cancel answer it. Show and Close both hide
 * that object, so it doesn't stay open from an earlier visit or after closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingsPopup : MonoBehaviour {
	public static bool showed = false;

	public Text textTitle;
	public Button buttonSound;
	public Button buttonVibro;
	public Button buttonRestore;
	public Button buttonLeaderboards;
	public Button buttonWithdrawConsent;

	public void Show() {
		gameObject.SetActive(true);
		showed = true;
		GameState.instance.uiWithdrawConsentPopup.SetActive(false);

		textTitle.text = GameSettings.instance.GetMessage("settings_title");
		buttonRestore.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("settings_restore");
		buttonLeaderboards.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("settings_leaderboards");
		buttonWithdrawConsent.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("settings_withdraw_consent");
		UpdateButtons();

		GetComponent<Animator>().Play("Enter");
	}

	/// <summary>
	/// Reads the flags fresh on every call instead of keeping a copy, so the buttons match storage
	/// whatever code changed it.
	/// </summary>
	private void UpdateButtons() {
		GameStorage storage = GameState.instance.storage;
		buttonSound.GetComponent<Image>().sprite = storage.soundEnabled ? GameState.instance.uiSoundOn : GameState.instance.uiSoundOff;
		buttonSound.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage(storage.soundEnabled ? "settings_sound_on" : "settings_sound_off");
		buttonVibro.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage(storage.vibroEnabled ? "settings_vibro_on" : "settings_vibro_off");
	}

	public void ClickSound() {
		GameState.instance.ClickSound();
		GameState.instance.storage.Save();
		UpdateButtons();
	}

	public void ClickVibro() {
		// Flipped, saved, then logged with the new value, so vibro_on means it was just switched
		// on; LightFeedback is called in both cases.
		GameState.instance.storage.vibroEnabled = !GameState.instance.storage.vibroEnabled;
		GameState.instance.storage.Save();
		GameEvent.DefaultCommit(GameState.instance.storage.vibroEnabled ? "vibro_on" : "vibro_off", string.Empty);
		VibrationManager.LightFeedback();
		UpdateButtons();
	}

	public void ClickRestore() {
		GameState.instance.GetComponent<Purchaser>().RestorePurchases();
	}

	public void ClickLeaderboards() {
		GameState.instance.ClickLeaderboards();
	}

	/// <summary>
	/// The confirmation texts are matched by hierarchy index: question, confirm button, cancel button.
	/// </summary>
	public void ClickWithdrawConsent() {
		GameObject confirm = GameState.instance.uiWithdrawConsentPopup;
		confirm.SetActive(true);
		// The confirmation object needs at least three Text children in this order, or the
		// indexing below throws IndexOutOfRangeException.
		Text[] texts = confirm.GetComponentsInChildren<Text>();
		texts[0].text = GameSettings.instance.GetMessage("withdraw_consent_text");
		texts[1].text = GameSettings.instance.GetMessage("withdraw_consent_confirm");
		texts[2].text = GameSettings.instance.GetMessage("withdraw_consent_cancel");
	}

	public void ClickWithdrawConsentConfirm() {
		GameEvent.DefaultCommit("gdpr_withdraw_consent", string.Empty);
		// Closes first, so both the popup and its confirmation are hidden before GameState acts on
		// the withdrawal.
		Close();
		GameState.instance.GDPRWithdrawConsent();
	}

	public void ClickWithdrawConsentCancel() {
		GameState.instance.uiWithdrawConsentPopup.SetActive(false);
	}

	public void Close() {
		GameState.instance.uiWithdrawConsentPopup.SetActive(false);
		gameObject.SetActive(false);
		showed = false;
	}
}
