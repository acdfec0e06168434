// Stand-in for Unity's Input System (UnityEngine.InputSystem), written from what src/ calls:
// an action's callback context that reads back the value the host gives.
namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            readonly object value;

            public CallbackContext(object value) { this.value = value; }

            public TValue ReadValue<TValue>() => (TValue)value;
        }
    }
}
