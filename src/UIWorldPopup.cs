/*
 * World picker. Init wires one listener per button. Show labels each button with its world name
 * plus a locked or new note and disables the locked ones. ClickWorld switches worlds only when the
 * pick is unlocked and differs from the current world.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWorldPopup : MonoBehaviour {
	public static bool showed = false;

	public Text textTitle;
	// One button per world, world 1 first.
	public Button[] worldButtons;

	/// <summary>
	/// Adds listeners without removing old ones, so calling it twice makes each click run
	/// ClickWorld twice.
	/// </summary>
	public void Init() {
		for (int i = 0; i < worldButtons.Length; i++) {
			// A fresh local on each pass lets every lambda keep its own world number; button index
			// 0 is world 1.
			int world = i + 1;
			worldButtons[i].onClick.AddListener(() => ClickWorld(world));
		}
	}

	public void Show() {
		gameObject.SetActive(true);
		showed = true;

		textTitle.text = GameSettings.instance.GetMessage("world_popup_title");
		for (int i = 0; i < worldButtons.Length; i++) {
			int world = i + 1;
			bool unlocked = GameWorldManager.IsUnlocked(world);
			string text = GameSettings.instance.GetMessage("world" + world + "_name");
			if (!unlocked) {
				text += "\n" + GameSettings.instance.GetMessage("world_locked");
			} else if (!GameWorldManager.IsPlayed(world)) {
				text += "\n" + GameSettings.instance.GetMessage("world_new");
			}
			worldButtons[i].GetComponentInChildren<Text>().text = text;
			worldButtons[i].interactable = unlocked;
		}

		GetComponent<Animator>().Play("Enter");
	}

	public void ClickWorld(int world) {
		if (!GameWorldManager.IsUnlocked(world)) {
			return;
		}
		Close();

		// The world being left saves its level; the other one starts from its saved state.
		if (GameState.instance.world.id != world) {
			GameState.instance.world.SaveLevel();
			GameEvent.DefaultCommit("world_select", world.ToString());
			GameState.instance.InitWorld(world);
			GameWorldManager.UpdatePlayed(world);
		}
	}

	public void Close() {
		gameObject.SetActive(false);
		showed = false;
	}
}
