// Stand-in for TextMesh Pro (TMPro): a UI text component that keeps its text. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text { get; set; }

		public void SetText(string sourceText)
		{
			text = sourceText;
		}
	}
}
