// Stand-in for TextMesh Pro (TMPro): TMP_Text keeps its text; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }
}
