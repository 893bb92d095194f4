/*
 * Passes a pointer-down on this element to Messages.OnClick after resetting the ad video flag,
 * unless Messages is blocking taps.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIFullscreenButton : MonoBehaviour, IPointerDownHandler {
	public void OnPointerDown(PointerEventData eventData) {
		if (Messages.instance.blockTap) {
			return;
		}

		AdsManager.ResetVideoShowing();
		Messages.instance.OnClick();
	}
}
