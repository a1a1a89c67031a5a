// Stands in for the Unity engine (UnityEngine.EventSystems): written from the game's calls; the host or a test sends pointer events by calling the handlers with a PointerEventData.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the engine messages are virtual, so a UI subclass overrides them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>Active and enabled in the scene (a prefab is never active).</summary>
        public virtual bool IsActive() => isActiveAndEnabled && !gameObject.IsPrefab;
    }

    /// <summary>The scene's event system, which an event's data is made for.</summary>
    public class EventSystem : UIBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>One pointer's state, as the host fills it: screen position and movement since the last event.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
        public int pointerId { get; set; } = -1;

        /// <summary>The camera of the canvas the press hit; null for an overlay canvas (screen pixels are UI units).</summary>
        public Camera pressEventCamera { get; set; }

        public override string ToString() => $"pointer {pointerId} {button} at {position} delta {delta}";
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
