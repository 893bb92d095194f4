/*
 * Scene singleton that holds shared booster sprites and sound clips; Awake stores the instance, so
 * the last object to wake wins.
 */
using UnityEngine;

public class GameResources : MonoBehaviour {
	public static GameResources instance;

	public Sprite[] boosterSprites;

	public AudioClip soundChestOpen;
	public AudioClip soundChestPrize;
	public AudioClip soundChestFlash;
	public AudioClip soundChestAppearence;
	public AudioClip soundCoinsCollect;
	public AudioClip soundPulse;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Maps a booster code to a fixed slot, so the sprite array must keep this order and hold at
	/// least seven entries; unknown codes return null.
	/// </summary>
	public Sprite BoosterSprite(string boosterCode) {
        if(boosterSprites == null) {
            return null;
        }

		switch(boosterCode) {
			case "color": return boosterSprites[0];
			case "score": return boosterSprites[1];
			case "spots": return boosterSprites[2];
			case "flood": return boosterSprites[3];
			case "magneto": return boosterSprites[4];
			case "speed": return boosterSprites[5];
			case "booster": return boosterSprites[6];
		}

		return null;
	}
}
