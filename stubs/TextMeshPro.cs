// TextMesh Pro (TMPro) の代役: 文字列を持つだけで描画しない
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        /// <summary>
        /// A plain field in this stub; in TMPro, text is a property.
        /// </summary>
        public string text;
    }

    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
