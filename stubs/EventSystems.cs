// Stand-in for the Unity engine (stubs/): the UI event system and pointer handlers; nothing is drawn or heard.
namespace UnityEngine.EventSystems
{
    // Base of the UI components, as in Unity.
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // Host-settable: whether a pointer is over a UI object.
        public bool pointerOverGameObject;

        private void Awake()
        {
            current = this;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverGameObject;
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
