// Stands in for TextMesh Pro: TMP_Text, TextMeshPro, TextMeshProUGUI hold their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public class TMP_Text : MaskableGraphic {
		[field: SerializeField] public virtual string text { get; set; } = "";
	}

	public class TextMeshPro : TMP_Text { }

	public class TextMeshProUGUI : TMP_Text { }
}
