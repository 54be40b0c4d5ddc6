// Stand-in for UnityEngine.EventSystems: the current EventSystem and pointer clicks the host delivers to buttons and toggles.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData { }

    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        // UI has no screen rectangles here (no rendering): host taps land in the field, UI is reached by clicks.
        public bool IsPointerOverGameObject() { return false; }
    }
}
