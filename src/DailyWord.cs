/*
 * Tracks a daily hidden phrase whose letters open one at a time as the player takes steps, and
 * keeps all progress in a storage object saved through GameState. Refresh replaces the phrase when
 * the month-day key changes. StorageSetWord marks each character closed or skipped, and
 * StorageInitStep draws how many steps remain until the next opening and which closed letter it
 * will be. StepAndCheck counts down that draw and opens the letter, and RunLetterAnimation then
 * flies it into the top word panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyWord {
	/// <summary>
	/// Month and day only, so a stored day key and a phrase key match the same calendar day in
	/// every year.
	/// </summary>
	public const string DAY_FORMAT = "MM-dd";
	public const string WORD_TUTORIAL = "tutorial";
	public const string WORD_ERROR = "error";

	public const int STATUS_OPEN = 1;
	public const int STATUS_CLOSED = 2;
	public const int STATUS_SKIP = 3;

	/// <summary>
	/// Set by StepAndCheck when a letter opens; RunLetterAnimation reads the string copy through
	/// GameState.instance.dailyWord.
	/// </summary>
	public int lastOpenedLetter;
	public string lastOpenedLetterString;
	public DailyWordStorage storage;

	public DailyWord() {
		LoadStorage();
		Refresh();
	}

	void LoadStorage() {
		storage = GameState.instance.storage.dailyWord;
	}

	void SaveStorage() {
		GameState.instance.storage.dailyWord = storage;
		GameState.instance.storage.Save();
	}

	/// <summary>
	/// Resets progress for a new phrase, for example "AB C" gives CLOSED, CLOSED, SKIP, CLOSED,
	/// then draws the first step.
	/// </summary>
	public void StorageSetWord(string newWord, int spots_min, int spots_max) {
		storage.word = newWord;
		storage.word_spots_min = spots_min;
		storage.word_spots_max = spots_max;

		storage.letters = new int[newWord.Length];
		for(int i=0; i<newWord.Length; i++) {
			if(newWord[i] == ' ') {
				storage.letters[i] = STATUS_SKIP;
			} else {
				storage.letters[i] = STATUS_CLOSED;
			}
		}

		StorageInitStep();
	}

	public void StorageInitStep() {
		// Pick rand init step
		int spots_min = storage.word_spots_min;
		int spots_max = storage.word_spots_max;
		// A stored bound below 1 means the phrase set none, so both bounds come from the world
		// settings.
		if (spots_min < 1 || spots_max < 1) {
			spots_min = GameState.instance.world.Settings().daily_word_spots_min;
			spots_max = GameState.instance.world.Settings().daily_word_spots_max;
		}
		// Integer Random.Range excludes its upper bound, hence the +1: min 3 and max 5 yield 3, 4
		// or 5 steps.
		storage.stepIteraionsLeft = UnityEngine.Random.Range(spots_min, spots_max + 1);

		// Pick rand letter
		List<int> closedLetters = new List<int>();
		for(int i=0; i<storage.letters.Length; i++) {
			if(storage.letters[i] == STATUS_CLOSED) {
				closedLetters.Add(i);
			}
		}

		// Check if storage completed
		storage.wordCompleted = closedLetters.Count == 0;

		// A phrase with no closed letters, including one made only of spaces, counts as completed
		// here and bumps completedWords; achievements fire only when the count equals exactly 1,
		// 10 or 50.
		if(!storage.wordCompleted) {
			storage.stepLetter = closedLetters[UnityEngine.Random.Range(0, closedLetters.Count)];
		} else {
			GameEvent.DefaultCommit("dailyword_complete");

			storage.completedWords ++;
			if(storage.completedWords == 1) {
				GameCenterManager.SaveAchievement (GameConstants.GAMECENTER_ACHIEVEMENT_WORD);
			} else if(storage.completedWords == 10) {
				GameCenterManager.SaveAchievement (GameConstants.GAMECENTER_ACHIEVEMENT_WORDS_10);
			} else if(storage.completedWords == 50) {
				GameCenterManager.SaveAchievement (GameConstants.GAMECENTER_ACHIEVEMENT_WORDS_50);
			}
		}
	}

	public void StorageFinishStep() {
		// Uses the stepLetter picked by the last StorageInitStep, and runs before the next draw so
		// that the draw no longer counts this letter as closed.
		storage.letters[storage.stepLetter] = STATUS_OPEN;
	}

	public void Refresh() {
		string currentDay = DateTime.Now.ToString(DAY_FORMAT);
		// Runs once per new day key, and the new phrase replaces any unfinished one along with its
		// progress.
		if(storage.day != currentDay) {
			storage.day = currentDay;

			if(storage.tutorialWasLaunched) {
				bool found = false;
				// Tries today, then the same key 45, 90 and up to 315 days earlier, taking the
				// first phrase found; if none of the eight matches, the error phrase is used.
				for(int i=0; i<8; i++) {
					string checkDay = DateTime.Now.Subtract(TimeSpan.FromDays(i * 45)).ToString(DAY_FORMAT);
					Debug.Log("looking for day " + checkDay);
					GameDailyWords foundWord = GameSettings.instance.GetDailyWord(checkDay);
					if(foundWord != null) {
						found = true;

						string newWord = GameSettings.instance.dailywordsManager.GetMessage(checkDay);

						StorageSetWord(newWord, foundWord.spots_min, foundWord.spots_max);

						break;
					}
				}

				if(!found) {
					GameDailyWords foundWord = GameSettings.instance.GetDailyWord(WORD_ERROR);

					StorageSetWord(GameSettings.instance.dailywordsManager.GetMessage(WORD_ERROR), foundWord.spots_min, foundWord.spots_max);
				}
			} else {
				// Show tutorial word before letting counting initial steps to first word
				storage.tutorialWasLaunched = true;

				// The first new day ever shows the tutorial phrase, and later days use dated
				// phrases.
				GameDailyWords foundWord = GameSettings.instance.GetDailyWord(WORD_TUTORIAL);

				StorageSetWord(GameSettings.instance.dailywordsManager.GetMessage(WORD_TUTORIAL), foundWord.spots_min, foundWord.spots_max);
			}

			SaveStorage();
		}
	}

	public bool StepAndCheck() {
		// Refreshing first means a day change swaps the phrase before this step is counted.
		Refresh();

		storage.stepIteraionsLeft -= 1;
		bool triggered = false;

		// Counts down: with stepIteraionsLeft at 2, the first call leaves 1 and returns false, and
		// the second leaves 0 and opens stepLetter. After completion the counter keeps dropping,
		// but nothing opens until a new phrase arrives.
		if(!storage.wordCompleted && storage.stepIteraionsLeft < 1) {
			lastOpenedLetter = storage.stepLetter;
			lastOpenedLetterString = storage.word[storage.stepLetter].ToString();

			GameEvent.DefaultCommit("dailyword_letter");

			StorageFinishStep();
			StorageInitStep();

			triggered = true;
		}

		SaveStorage();

		return triggered;
	}

	// All not blank letters
	public int TotalLetters() {
		int count = 0;
		for(int i=0; i<storage.letters.Length; i++) {
			if(storage.letters[i] != STATUS_SKIP) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Counts spaces too, unlike TotalLetters: "AB C" has 4 symbols and 3 letters.
	/// </summary>
	public int TotalSymbols() {
		return storage.letters.Length;
	}

	public int OpenLetters() {
		int count = 0;
		for(int i=0; i<storage.letters.Length; i++) {
			if(storage.letters[i] == STATUS_OPEN) {
				count++;
			}
		}
		return count;
	}

	public void RunLetterAnimation(Vector2 startPosition) {
		// The top panel slides down by this distance while the letter flies, and it slides back
		// after 4 seconds.
		float h = 110;

		GameState.instance.uiTopDailyWord.GetComponentInChildren<UIDailyWord>().UpdateWord(true);
		Vector2 targetPosition = GameState.instance.uiTopDailyWord.GetComponentInChildren<UIDailyWord>().LastCoords();

		LeanTween.moveY(GameState.instance.uiTopDailyWord.GetComponent<RectTransform>(), -h, 0.5f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.moveY(GameState.instance.uiTopDailyWord.GetComponent<RectTransform>(), 0, 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(4);

		GameObject letter = GameObject.Instantiate(GameState.instance.dailyLetterPrefab);
		letter.transform.position = startPosition;
		letter.transform.localScale = Vector3.zero;
		letter.GetComponentInChildren<TMPro.TextMeshPro>().text = GameState.instance.dailyWord.lastOpenedLetterString;

		// Timeline in seconds: the letter grows and rises to (0, 3) from 0 to 1 and holds until
		// 1.5. It then shrinks to 0.2, moves to the panel's last letter and fades by 2.0, when the
		// panel flashes and the letter object is destroyed.
		float appearDelay = 1f;
		float hangDelay = 0.5f;
		float disappearDelay = 0.5f;

		LeanTween.scale(letter, Vector3.one, appearDelay).setEase(LeanTweenType.easeOutBack);
		LeanTween.move(letter, new Vector2(0, 3), appearDelay).setEase(LeanTweenType.easeOutBack);

		LeanTween.scale(letter, Vector3.one * 0.2f, disappearDelay).setEase(LeanTweenType.easeOutCubic).setDelay(appearDelay + hangDelay);
		LeanTween.move(letter, targetPosition, disappearDelay).setEase(LeanTweenType.easeOutCubic).setDelay(appearDelay + hangDelay);
		LeanTween.alpha(letter.GetComponentInChildren<SpriteRenderer>().gameObject, 0, disappearDelay).setDelay(appearDelay + hangDelay);
		LeanTween.alpha(letter.GetComponentInChildren<MeshRenderer>().gameObject, 0, disappearDelay).setDelay(appearDelay + hangDelay);

		LeanTween.delayedCall(appearDelay + hangDelay + disappearDelay, () => GameState.instance.uiTopDailyWord.GetComponentInChildren<UIDailyWord>().FlashLast());

		LeanTween.delayedCall(appearDelay + hangDelay + disappearDelay, () => {
			GameObject.Destroy(letter);
			GameState.instance.questWord.UpdateStatus(true);
		});
	}
}
