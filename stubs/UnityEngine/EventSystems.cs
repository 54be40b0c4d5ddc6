// Stand-in for UnityEngine.EventSystems: the current EventSystem and pointer clicks the host delivers to buttons and toggles.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        private void OnEnable() { s_Current = this; }

        // UI has no screen rectangles here (no rendering): host taps land in the field, UI is reached by clicks.
        public bool IsPointerOverGameObject() { return false; }
    }
}
