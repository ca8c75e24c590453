// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the
// components hold what the screens set, and the events run their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
        public Vector2 position;
        public GameObject pointerPress;
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
        /// <summary>
        /// This stub's body is empty, whereas Unity resizes the rect to the sprite's own size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click reaches the listeners only on an active, interactable button, as in Unity.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth, minHeight, preferredWidth, preferredHeight;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The input module's part: a click or a drag reaches the handlers on the object.</summary>
    public static class EventSystem
    {
        public static void Click(GameObject target)
        {
            var data = new PointerEventData { pointerPress = target, position = target.transform.position };
            // Only the target's own handlers get the click, whereas Unity's input module passes it
            // up to the nearest parent that has a handler.
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        public static void Drag(GameObject target, Vector2 delta)
        {
            var data = new PointerEventData { pointerPress = target, delta = delta };
            // The begin, drag and end calls all run at once with one delta, whereas in Unity a
            // drag spreads over frames.
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }
    }
}
