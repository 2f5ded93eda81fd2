// Stand-ins for Unity's events and UI (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.EventSystems) and for TextMesh Pro (TMPro): they hold their values and call their
// listeners; nothing is drawn. See README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners whose target is a destroyed Object are skipped, as Unity does.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate listener) => _listeners.Add(listener);

        /// <summary>
        /// Removes only the first equal delegate, while Unity's RemoveListener removes every
        /// listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate listener) => _listeners.Remove(listener);

        protected IEnumerable<T> Live<T>() =>
            _listeners.ToList().Where(l => !(l.Target is Object o) || o).Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var call in Live<UnityAction>()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in Live<UnityAction<T0>>()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    /// <summary>A click calls onClick while the button is interactable and active.</summary>
    public class Button : Behaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled)
                onClick.Invoke();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public UnityEngine.Material fontMaterial = new UnityEngine.Material();
    }

    public static class ShaderUtilities
    {
        /// <summary>
        /// This is a fixed number in this stub, while TextMesh Pro sets this id at run time through
        /// Shader.PropertyToID.
        /// </summary>
        public static int ID_GlowPower = 1;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Logs each event and its data to standard error.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("analytics: " + customEventName + (eventData == null ? "" : " {" +
                string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}"));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            Debug.Log("analytics: flush");
            return AnalyticsResult.Ok;
        }
    }
}

/// <summary>Stand-in for the native share plug-in: logs what it is given.</summary>
public class NativeShare : UnityEngine.MonoBehaviour
{
    public void ShareImage(string text, UnityEngine.Texture2D image, string url) =>
        UnityEngine.Debug.Log("share: " + text + " | " + url + " | image " + (image ? image.width + "x" + image.height : "none"));
}
