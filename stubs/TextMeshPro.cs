// Stand-in for TextMeshPro (not TextMeshPro itself): a UI text that holds its string.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
