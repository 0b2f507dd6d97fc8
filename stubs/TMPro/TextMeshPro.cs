// Stand-in for TextMesh Pro (TMPro): text holders; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string text) => this.text = text;
    }
}
