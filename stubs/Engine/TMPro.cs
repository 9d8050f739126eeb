// Stand-in for TextMeshPro (TMPro): text and dropdown values only, nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour { public string text = ""; }
    public class TMP_Dropdown : MonoBehaviour { public int value; }
}
