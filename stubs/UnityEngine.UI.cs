// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): only what the game and the example call.
namespace UnityEngine.Events {

    public delegate void UnityAction();

    public class UnityEvent {
        UnityAction calls;

        public void AddListener(UnityAction call) {
            calls += call;
        }

        public void Invoke() {
            calls?.Invoke();
        }
    }
}

namespace UnityEngine.UI {

    public class Text : MonoBehaviour {
        public string text = "";
    }

    public class Image : MonoBehaviour {
        public CanvasRenderer canvasRenderer = new CanvasRenderer();

        /// <summary>
        /// Sets the alpha at once, ignoring the duration, unlike Unity, which fades over it.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class ScrollRect : MonoBehaviour { }

    public class Button : MonoBehaviour {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
