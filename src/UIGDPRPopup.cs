/*
 * Shows the consent popup and handles its buttons. Show fills four texts from the messages
 * manager; when GameSettings has no instance, it builds one from the embedded config in Resources.
 * ClickAccept toggles accepted, and UpdateButtons restyles the checkbox and enables OK only while
 * accepted is true. ClickOK stores the consent, saves it, calls BelraLor.GDPRGrantConsent and
 * closes the popup. Buttons, texts and icons are picked by their position in child order, so
 * reordering the prefab hierarchy changes which element gets which role.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGDPRPopup : MonoBehaviour {
	[System.Serializable]
	private class EmbeddedSettings {
		/// <summary>
		/// Only the messages array is read from the embedded JSON config; JsonUtility ignores any
		/// other fields.
		/// </summary>
		public GameMessages[] messages;
	}

	public static bool showed = false;

	private const float bottomY = -1200f;
	private const float animDuration = 0.4f;
	private Image fadeBackgroud;
	private RectTransform popup;
	private Button buttonAccept;
	private Button buttonOK;
	public Sprite checkedOn;
	public Sprite checkedOff;

	public bool accepted;

	private void LoadTexts() {
	}

	public void Show() {
		accepted = false;
		
		showed = true;
		// The true argument includes inactive children in the indexing. These fields stay null
		// until Show runs, so ClickAccept and UpdateButtons depend on Show having been called.
		buttonAccept = GetComponentsInChildren<Button>(true)[1];
		buttonOK = GetComponentsInChildren<Button>(true)[2];

		GameMessagesManager messagesManager = null;

		if (GameSettings.instance != null) {
			messagesManager = GameSettings.instance.messagesManager;
		} else {
			Debug.Log("Load from Resources");
			string configName = GameSettings.ConfigName();
			TextAsset configText = Resources.Load<TextAsset>(configName);

			// If the resource is missing, messagesManager stays null and the texts keep whatever
			// the prefab holds.
			if (configText != null) {
				EmbeddedSettings config = JsonUtility.FromJson<EmbeddedSettings>(configText.text);
				messagesManager = new GameMessagesManager(config.messages);
			}
		}

		if (messagesManager != null) {
			// Texts are matched by index, including inactive ones: title, top text, bottom text,
			// then the accept label.
			Text[] texts = GetComponentsInChildren<Text>(true);
			texts[0].text = messagesManager.GetMessage("gdpr_popup_title");
			texts[1].text = messagesManager.GetMessage("gdpr_popup_text_top");
			texts[2].text = messagesManager.GetMessage("gdpr_popup_text_bottom");
			texts[3].text = messagesManager.GetMessage("gdpr_popup_button_accept");
		}

		gameObject.SetActive(true);
		UpdateButtons();
	}

	private void UpdateButtons() {
		if (accepted) {
   			buttonOK.interactable = true;
    			buttonAccept.GetComponent<Image>().color = GameConstants.green;
    			// Index 1 is used because GetComponentsInChildren lists the button's own Image
    			// first, at index 0.
    			buttonAccept.GetComponentsInChildren<Image>()[1].sprite = checkedOn;
		} else {
			buttonOK.interactable = false;
    			buttonAccept.GetComponent<Image>().color = GameConstants.gold;
    			buttonAccept.GetComponentsInChildren<Image>()[1].sprite = checkedOff;
		}
	}

    	public void ClickAccept() {
    		accepted = !accepted;
    		UpdateButtons();
    	}

    	public void ClickOK() {
    		GameEvent.DefaultCommit("mopub_gdpr_accept", string.Empty);
        	// The consent flag is saved to storage before the grant call and Close.
        	GameState.instance.storage.GDPRconsent = true;
        	GameState.instance.storage.Save();
        	BelraLor.GDPRGrantConsent();
    		Close();
    	}

    	public void ClickPrivacy() {
    		GameEvent.DefaultCommit("mopub_gdpr_privacy_click", string.Empty);
    		Application.OpenURL("https://game.example/privacy");
    	}

    	public void Close() {
    		showed = false;
    		gameObject.SetActive(false);
    	}

    	public void Click() {
    	}
}
