using System;

/// <summary>
/// The daily word's saved state inside GameStorage: the word of the day, its letters (open,
/// closed or skipped) and the count of spots before the next letter opens.
/// </summary>
[Serializable]
public class DailyWordStorage {
	public string day = "";
	public string word = "";
	public int word_spots_min;
	public int word_spots_max;
	public int[] letters = new int[0];
	public int stepIteraionsLeft;
	public int stepLetter;
	public bool wordCompleted;
	public int completedWords;
	public bool tutorialWasLaunched;
}
