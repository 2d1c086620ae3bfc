// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Sprites): images,
// texts and buttons that keep their values, and an event system whose pointer test answers what
// the host says (no UI hit testing is rebuilt).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        public void SetNativeSize() { rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public sealed class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public Image image { get { return GetComponent<Image>(); } }

        internal override void CopyFields(Component src, Dictionary<Object, Object> map)
        {
            base.CopyFields(src, map);
            foreach (KeyValuePair<Object, string> call in ((Button)src).onClick.persistent)
                onClick.AddPersistentListener(map.TryGetValue(call.Key, out Object target) ? target : call.Key, call.Value);
        }

        public sealed class ButtonClickedEvent
        {
            internal readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();
            private readonly List<Action> listeners = new List<Action>();

            /// <summary>What a scene's saved wiring does: calls target's method by name.</summary>
            internal void AddPersistentListener(Object target, string method) { persistent.Add(new KeyValuePair<Object, string>(target, method)); }
            public void AddListener(Action call) { listeners.Add(call); }

            public void Invoke()
            {
                foreach (KeyValuePair<Object, string> call in persistent)
                    call.Key.GetType().GetMethod(call.Value, BindingFlags.Instance | BindingFlags.Public).Invoke(call.Key, null);
                foreach (Action call in listeners.ToArray()) call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        private void Awake() { current = this; }
        public bool IsPointerOverGameObject(int pointerId) { return EngineLoop.pointersOverUI.Contains(pointerId); }
    }
}

namespace UnityEngine.Sprites
{
    // EarthControl imports this namespace and calls nothing in it.
    internal static class DataUtility { }
}
