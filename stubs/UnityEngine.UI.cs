// Stand-in for Unity's UI package (UnityEngine.UI) and UnityEvents (UnityEngine.Events),
// written from what src/ and the example call: plain components that hold their values.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    // Named by PowerEvent, not raised by the game
    public class UnityEvent<T0> { }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        float fill = 1;
        public Color color = Color.white;

        // Kept within 0..1, as Unity does
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public bool interactable = true;
    }

    public class Text : MonoBehaviour { }

    public class InputField : MonoBehaviour { }
}
