// Stand-in for UnityEngine.EventSystems: the UIBehaviour base of UI components and the pointer click the host sends to a Button.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void Start() { }

        protected virtual void OnDisable() { }

        protected virtual void OnDestroy() { }
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData() { }
        public PointerEventData(EventSystem eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
