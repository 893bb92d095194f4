// Stands in for Unity UI (uGUI): UIBehaviour, Graphic, Text, Image, Selectable, Button, ScrollRect, CanvasScaler; they hold values, nothing is drawn.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		[field: SerializeField] public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		[field: SerializeField] public virtual string text { get; set; } = "";
		[field: SerializeField] public TextAnchor alignment { get; set; }
	}

	public class Image : MaskableGraphic {
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public float fillAmount { get; set; } = 1f;
	}

	public class Selectable : UIBehaviour {
		/// <summary>
		/// Only stores the flag; Unity's Selectable also updates its visual transition state when
		/// this changes.
		/// </summary>
		[field: SerializeField] public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class ScrollRect : UIBehaviour {
		[field: SerializeField] public bool horizontal { get; set; } = true;
		[field: SerializeField] public RectTransform viewport { get; set; }
		public float horizontalNormalizedPosition { get; set; }
	}

	public class CanvasScaler : UIBehaviour {
		[field: SerializeField] public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}
}
