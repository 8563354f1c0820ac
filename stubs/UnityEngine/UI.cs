// Stand-in for Unity's UI, event system and image effects, written for this project: the UI components hold what
// is set on them (nothing is drawn; a slider keeps its value within its bounds), UnityEvents call their listeners,
// and the event system delivers the pointer events the host sends (down, up, click, drag) to the handlers on the
// touched object, as Unity's input module does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // A copy made by Instantiate keeps no runtime listeners, as in Unity.
        internal abstract UnityEventBase Fresh();
    }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
        internal override UnityEventBase Fresh() { return (UnityEventBase)Activator.CreateInstance(GetType()); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
        internal override UnityEventBase Fresh() { return (UnityEventBase)Activator.CreateInstance(GetType()); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData
    {
        public GameObject selectedObject { get { return EventSystem.current?.currentSelectedGameObject; } }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }
    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public InputButton button;
        public int clickCount;
        public float clickTime;
        public int pointerId;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public bool dragging;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        public static EventSystem current
        {
            get { return currentSystem; }
            set { currentSystem = value; }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        GameObject pressed, dragged;
        PointerEventData pointer;

        protected override void OnEnable() { if (currentSystem == null) currentSystem = this; }
        protected override void OnDisable() { if (currentSystem == this) currentSystem = null; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        internal GameObject PointerObject { get { return pointer?.pointerCurrentRaycast.gameObject; } }
        public bool IsPointerOverGameObject() { return pointer != null && pointer.pointerEnter != null; }
        /// <summary>
        /// The pointerId is ignored, so any id gets the answer for the one pointer this event
        /// system tracks; Unity checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return IsPointerOverGameObject(); }
        /// <summary>
        /// Adds at most the one object already in eventData's current raycast; Unity runs every
        /// active raycaster and sorts the hits.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null) raycastResults.Add(eventData.pointerCurrentRaycast);
        }

        // The handler of type T on the object or, failing that, on its nearest parent, as Unity's ExecuteHierarchy finds it.
        static GameObject Handler<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                if (t.gameObject.components.Any(c => c is T && c is Behaviour b && b.enabled && !c.destroyed)) return t.gameObject;
            return null;
        }
        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (T h in go.components.OfType<T>().ToList())
            {
                if (h is Behaviour b && !b.enabled) continue;
                try { call(h); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
        PointerEventData Pointer(GameObject target, Vector2 position)
        {
            var data = new PointerEventData(this) { position = position, pointerEnter = target };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = position };
            if (pointer != null) { data.pressPosition = pointer.pressPosition; data.pointerPress = pointer.pointerPress; data.rawPointerPress = pointer.rawPointerPress; }
            return data;
        }

        // A finger or mouse goes down on the target: it becomes the selection and gets OnPointerDown.
        public void PointerDown(GameObject target, Vector2 position)
        {
            Input.mousePosition = position;
            Input.mouseHeld[0] = Input.mouseDown[0] = true;
            pointer = Pointer(target, position);
            pointer.pressPosition = position;
            pointer.rawPointerPress = target;
            Send<IPointerEnterHandler>(Handler<IPointerEnterHandler>(target), h => h.OnPointerEnter(pointer));
            GameObject selectable = Handler<UI.Selectable>(target);
            if (selectable != null) currentSelectedGameObject = selectable;
            pressed = Handler<IPointerDownHandler>(target) ?? Handler<IPointerClickHandler>(target);
            pointer.pointerPress = pressed;
            Send<IPointerDownHandler>(Handler<IPointerDownHandler>(target), h => h.OnPointerDown(pointer));
        }
        // The pointer moves by delta while held: begin-drag once, then drag, to the handler of the object pressed.
        public void PointerDrag(GameObject target, Vector2 position, Vector2 delta)
        {
            Input.mousePosition = position;
            pointer = Pointer(target, position);
            pointer.delta = delta;
            if (dragged == null)
            {
                GameObject pressed = pointer.rawPointerPress ?? target;
                dragged = Handler<IDragHandler>(pressed);
                pointer.dragging = true;
                Send<IBeginDragHandler>(Handler<IBeginDragHandler>(pressed), h => h.OnBeginDrag(pointer));
            }
            pointer.pointerDrag = dragged;
            Send<IDragHandler>(dragged, h => h.OnDrag(pointer));
        }
        // The pointer comes up over the target: OnPointerUp to the pressed object, a click if released over it,
        // the end of a drag and a drop.
        public void PointerUp(GameObject target, Vector2 position)
        {
            Input.mousePosition = position;
            Input.mouseHeld[0] = false;
            Input.mouseUp[0] = true;
            pointer = Pointer(target, position);
            pointer.pointerDrag = dragged;
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(pointer));
            GameObject click = Handler<IPointerClickHandler>(target);
            if (click != null && click == pressed && dragged == null)
            {
                pointer.clickCount = 1;
                pointer.clickTime = Time.time;
                Send<IPointerClickHandler>(click, h => h.OnPointerClick(pointer));
            }
            if (dragged != null)
            {
                Send<IDropHandler>(Handler<IDropHandler>(target), h => h.OnDrop(pointer));
                Send<IEndDragHandler>(dragged, h => h.OnEndDrag(pointer));
            }
            Send<IPointerExitHandler>(Handler<IPointerExitHandler>(target), h => h.OnPointerExit(pointer));
            pressed = dragged = null;
            pointer.pointerEnter = null;
        }
        public void PointerClick(GameObject target, Vector2 position)
        {
            PointerDown(target, position);
            PointerUp(target, position);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material = new Material();
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        /// <summary>
        /// Sets the alpha of color at once and ignores duration and ignoreTimeScale; Unity instead
        /// fades the alpha of the graphic's CanvasRenderer over the duration and leaves color
        /// unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
        /// <summary>
        /// Replaces color at once and ignores duration, ignoreTimeScale and useAlpha; Unity tweens
        /// the CanvasRenderer's color over the duration without changing color, and keeps the alpha
        /// unless useAlpha is set.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
        /// <summary>
        /// Empty here; Unity resizes the RectTransform to the native pixel size of the sprite or
        /// texture.
        /// </summary>
        public void SetNativeSize() { }
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public TextAnchor alignment;
        // Measured plainly: one line of fontSize per line of text, as wide as the rect.
        public float preferredHeight { get { return fontSize * (text.Count(ch => ch == '\n') + 1); } }
        public float preferredWidth { get { return fontSize * text.Split('\n').Max(l => l.Length); } }
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);
    }
    public class Outline : Shadow { }

    // A selectable takes the press itself, as Unity's does, so that a parent's handlers don't.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            // The pressed button is not checked, so a right or middle click also invokes onClick;
            // Unity's Button reacts only to the left button.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        /// <summary>
        /// The group is held but never consulted, so toggles in one group don't switch each other
        /// off as they do in Unity.
        /// </summary>
        public ToggleGroup group;
        public Graphic graphic;
        bool on;
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any mouse button flips the toggle here; Unity's Toggle ignores all
            // but the left button.
            if (interactable && isActiveAndEnabled) isOn = !isOn;
        }
    }
    public class ToggleGroup : UIBehaviour { }
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public bool wholeNumbers;
        public RectTransform fillRect;
        float current, min, max = 1f;
        // as Unity's: new bounds clamp the value, which calls onValueChanged if it changes
        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.RoundToInt(value) : value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue
        {
            get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }
    public class Scrollbar : Selectable
    {
        /// <summary>
        /// A plain field: nothing clamps it to 0..1 and there is no onValueChanged, unlike Unity's
        /// Scrollbar, whose value setter clamps and notifies listeners.
        /// </summary>
        public float value;
        public float size;
    }
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public enum ContentType { Standard, IntegerNumber, Alphanumeric, EmailAddress, Password }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        string current = "";
        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == current) return;
                current = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        // As every InputField Unity makes: its text shows in a child Text.
        void Awake() { if (textComponent == null) textComponent = transform.Find("Text").GetComponent<Text>(); }
        public bool isFocused { get; private set; }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        // What a user typing into the field does: the text changes, then editing ends.
        public void Type(string typed)
        {
            isFocused = true;
            text = typed;
            isFocused = false;
            onEndEdit.Invoke(text);
        }
    }
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        Vector2 position;
        public Vector2 normalizedPosition
        {
            get { return position; }
            // Stores the position and invokes listeners at once, and the content does not move;
            // Unity moves the content to the position and reports the change from its LateUpdate.
            set { position = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }
        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
        public void StopMovement() { velocity = Vector2.zero; }
        // As Unity's, it tells its listeners after a frame in which its content moved (dragged, or set by a script).
        Vector2 contentSeen;
        void LateUpdate()
        {
            if (content == null || content.anchoredPosition == contentSeen) return;
            contentSeen = content.anchoredPosition;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
    public class Mask : UIBehaviour { }
    public class LayoutElement : UIBehaviour { }
    public class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class ContentSizeFitter : UIBehaviour { }
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(1280, 720);
    }
    public class GraphicRaycaster : UIBehaviour
    {
        // Only the object the host's pointer is over is hit, if it is a UI Graphic.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject on = EventSystem.current?.PointerObject;
            if (on != null && !on.destroyed && on.components.Any(c => c is Graphic))
                resultAppendList.Add(new RaycastResult { gameObject = on, screenPosition = eventData.position });
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public int sortingOrder;
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class PostEffectsBase : MonoBehaviour { }
    public class BloomOptimized : PostEffectsBase
    {
        public float threshhold = 0.25f;
        public float intensity = 0.75f;
        public float blurSize = 1f;
    }
    public class EdgeDetection : PostEffectsBase
    {
        public float sampleDist = 1f;
    }
}
