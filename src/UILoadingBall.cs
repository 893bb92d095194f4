/*
 * Animates one loading ball. The parent spins once per second, shifted by delay. The image slides
 * between the centre and 250 units out on a 2 s cycle. Each return to the centre cycles the sprite
 * through three sets. id picks the sprite within the second and third sets and the tint used with
 * the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingBall : MonoBehaviour {
	public float delay;
	public int id;

	public Sprite firstWorld;
	public Sprite[] secondWorld;
	public Sprite[] thirdWorld;

	private RectTransform rtMain;
	private RectTransform rtImage;
	private Image image;
	private const float size = 250f;
	/// <summary>
	/// A latch so the sprite changes only once per cycle, not on every frame while offset rises.
	/// </summary>
	private bool switched = false;

	private float prevOffset = 0;

	/// <summary>
	/// Starting at -1 makes the first SwitchImage call in Start select set 0.
	/// </summary>
	private int world = -1;

	private string[] firstColors = new string[5] { "F3CA52", "4F8AD4", "90BA52", "E24258", "7652A0" };

	private Color getFirstColor(int i) {
		Color color = Color.white;
		// The id wraps by modulo, e.g. id 7 uses entry 2. By contrast, secondWorld and thirdWorld
		// are indexed by id directly, so they need at least id + 1 entries.
		ColorUtility.TryParseHtmlString("#" + firstColors[i % firstColors.Length], out color);
		return color;
	}

	void Start () {
		rtMain = GetComponent<RectTransform>();
		image = GetComponentInChildren<Image>();
		rtImage = image.GetComponent<RectTransform>();
		
		SwitchImage();
	}

	
	void Update () {
		// move	
		float t = (Time.time + delay) % 1f;
		// Traced values: at time 0 the offset is 1, at 0.5 it is 0.5, at 1 it is 0, and at 1.5 it
		// is 0.5 again. It falls from 1 to 0 over one second and rises back over the next.
		float offset = Mathf.Abs(1 - Time.time % 2f);
		// Sqrt of a square is just the absolute value, so offset is unchanged.
		offset = Mathf.Sqrt(offset * offset);

		rtMain.localEulerAngles = new Vector3(0f, 0f, t * 360f);
		rtImage.anchoredPosition = new Vector2(size * offset, 0f);

		// Switches the sprite once each time offset starts rising again, i.e. when the ball is back
		// at the centre.
		if (offset > prevOffset && !switched) {
			switched = true;
			SwitchImage();
		}

		// Re-arms the latch once offset falls again, so the next return to the centre switches
		// once more.
		if (offset < prevOffset && switched) {
			switched = false;
		}

		prevOffset = offset;
	}

	private void SwitchImage() {
		// Cycles through 0, 1, 2 and back to 0.
		world = (world + 1) % 3;
		if (world == 0) {
			image.sprite = firstWorld;
			image.color = getFirstColor(id);
		} else if (world == 1) {
			image.sprite = secondWorld[id];
			image.color = Color.white;
		} else if (world == 2) {
			image.sprite = thirdWorld[id];
			image.color = Color.white;
		}
	}
}
