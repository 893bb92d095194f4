using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIconStack : MonoBehaviour {
	public static UIIconStack instance;

	/// <summary>
	/// The list order decides which child Image shows each sprite.
	/// </summary>
	private List<Sprite> sprites = new List<Sprite>();
	private Color colorEnabled = Color.white;
	private Color colorAlpha = GameConstants.whiteAlpha;

	private void Awake() {
		instance = this;
	}

	void Start () {
		Refresh();
	}
	
	public void AddSprite(Sprite sprite) {
		// Removing first keeps each sprite only once and moves a re-added sprite to the end, e.g.
		// [A, B] plus A gives [B, A].
		sprites.Remove(sprite);
		sprites.Add(sprite);
		Refresh();
	}

	public void RemoveSprite(Sprite sprite) {
		sprites.Remove(sprite);
		Refresh();
	}

	private void Refresh() {
		Image[] images = GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++) {
			// Sprites beyond the number of child Images are kept but not shown. Empty slots keep
			// their old sprite and only switch to the faded colour.
			if (sprites.Count > i) {
				images[i].sprite = sprites[i];
				images[i].color = colorEnabled;
			} else { 
				images[i].color = colorAlpha;
			}
		}
	}

	void Update () {
		
	}
}
