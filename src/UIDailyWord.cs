/*
 * Lays out the daily word as a row of letter objects centred on this transform and colours each
 * one by its open state from GameState's daily word storage. The letters are rebuilt only when the
 * stored word changes. UpdateWord must have built the row before FlashLast or LastCoords index
 * into it by the last opened letter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyWord : MonoBehaviour {
	public GameObject letterPrefab;

	const float letterWidth = 60.0f;
	const float letterGap = 10.0f;

	/// <summary>
	/// The last word built; if it matches storage, RebuildWord returns early and keeps the existing
	/// letters.
	/// </summary>
	string _currentWord = string.Empty;
    List<GameObject> letters = new List<GameObject>();

    private Color colorOpen = Color.white;
    private Color colorClosed = new Color(1.0f, 1.0f, 1.0f, 0.1f);
	
	void RebuildWord() {
		if(GameState.instance.dailyWord.storage.word == _currentWord) return;
		_currentWord = GameState.instance.dailyWord.storage.word;
		
		foreach(GameObject letter in letters) {
			Destroy(letter);
		}
		letters.Clear();
		
		// The count comes from the letters state array while the text comes from the word, so the
		// word needs at least that many characters.
		int count = GameState.instance.dailyWord.storage.letters.Length;
		// For 5 letters the width is 5*60 + 4*10 = 340, so the centres sit at -140, -70, 0, 70 and
		// 140.
		float width = letterWidth * count + letterGap * (count-1);
		for(int i=0; i< count; i++) {
			GameObject letter = Instantiate(letterPrefab, GetComponent<RectTransform>());
			letter.GetComponent<RectTransform>().localPosition = new Vector2(letterWidth*i + letterGap*i + letterWidth/2  - width/2, 0);
            letter.GetComponentInChildren<Text>().text = _currentWord[i].ToString();
            letters.Add(letter);
		}
	}
	
	public void UpdateWord(bool skipLast = false) {
		RebuildWord();
		int last = GameState.instance.dailyWord.lastOpenedLetter;

        for (int i = 0; i < GameState.instance.dailyWord.storage.letters.Length; i++) {
            int state = GameState.instance.dailyWord.storage.letters[i];
            // State 1 means open; with skipLast the most recently opened letter stays dim so
            // FlashLast can reveal it.
            if (state == 1 && (!skipLast || i != last)) {
                letters[i].GetComponentInChildren<Text>().color = colorOpen;
            } else {
                letters[i].GetComponentInChildren<Text>().color = colorClosed;
            }
        }
	}
	
	public void FlashLast() {
		int last = GameState.instance.dailyWord.lastOpenedLetter;
        letters[last].GetComponentInChildren<Text>().color = colorOpen;
		// Tweens the letter's text to gold and back five times.
		LeanTween.colorText(letters[last].GetComponentInChildren<Text>().GetComponent<RectTransform>(),
                            GameConstants.gold, 0.3f).setLoopPingPong(5);
    }

    public Vector2 LastCoords() {
        int last = GameState.instance.dailyWord.lastOpenedLetter;
        RectTransform letter = letters[last].GetComponentInChildren<RectTransform>();
        // Converts a point 110 units below the letter's pivot into world space;
        // GetComponentInChildren returns the letter's own RectTransform first.
        return letter.TransformPoint(0,-110,0);
	}
}
