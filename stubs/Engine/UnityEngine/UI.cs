// Stand-in for the engine's UI module (UnityEngine.UI) and its small namespaces: Events,
// EventSystems, SceneManagement.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Each listener's exception is logged and the others still run.
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (var c in calls.ToArray())
                try { c(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        CanvasRenderer cr;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public CanvasRenderer canvasRenderer => cr ??= new CanvasRenderer();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing here raises onClick, so listeners run only on an explicit Invoke, unlike Unity,
        /// where clicking an interactable button runs them.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new();
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Slider : Behaviour
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Clamped to a fixed 0 to 1, where Unity uses minValue and maxValue.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class CanvasScaler : Behaviour
    {
        [field: SerializeField] public Vector2 referenceResolution { get; set; } = new(800, 600);
    }
}
