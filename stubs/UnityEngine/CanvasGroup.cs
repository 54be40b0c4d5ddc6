// Stand-in for UnityEngine.CanvasGroup: alpha and interaction flags of a UI subtree (no rendering).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
