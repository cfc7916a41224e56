// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): plain components that
// hold what the screen shows; nothing is drawn.
namespace UnityEngine.Events
{
    /// <summary>
    /// UI types here just hold values the module sets and tests read; UnityEvent calls its
    /// listeners in the order added.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call)
        {
            m_Calls += call;
        }

        public void Invoke()
        {
            m_Calls?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;

        public void SetNativeSize() { }
    }

    public class RawImage : MonoBehaviour
    {
        public Texture2D texture;
    }
}
