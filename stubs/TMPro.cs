// Stand-in for TextMeshPro (TMPro), written from what src/ calls: a component that holds its text.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }
}
