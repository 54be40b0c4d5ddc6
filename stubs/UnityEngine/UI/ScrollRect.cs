// Stand-in for UnityEngine.UI.ScrollRect: the scroll view component, enabled or not (no dragging, no rendering).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour { }
}
