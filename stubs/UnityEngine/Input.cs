// Stand-in for UnityEngine's Input (mouse set by the host) and Camera (fixed 1280x720 screen onto an orthographic view).
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static bool held, wasHeld;
        public static Vector3 mousePosition { get; private set; }
        public static void SetMouse(Vector3 screenPosition, bool buttonHeld) { mousePosition = screenPosition; held = buttonHeld; }
        /// <summary>
        /// Only button 0 is tracked here; other buttons never report down or up, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
        internal static void EndFrame() { wasHeld = held; }
        internal static void Reset() { held = wasHeld = false; mousePosition = Vector3.zero; }
    }

    public static class GUIUtility { public static int hotControl; }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public static Camera main
        {
            get { return Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
        Vector3 HalfView { get { return new Vector3(orthographicSize * Screen.width / Screen.height, orthographicSize); } }
        /// <summary>
        /// The orthographic flag is not read; points are mapped as for an orthographic camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position; var h = HalfView;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * h.x, c.y + (p.y / Screen.height * 2 - 1) * h.y, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position; var h = HalfView;
            return new Vector3(((p.x - c.x) / h.x + 1) / 2 * Screen.width, ((p.y - c.y) / h.y + 1) / 2 * Screen.height, p.z - c.z);
        }

        internal static void CheckVisibility()
        {
            var cam = main;
            if (cam == null) return;
            var view = new Bounds(cam.transform.position, cam.HalfView * 2);
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var r = go.components.OfType<Renderer>().FirstOrDefault(x => x.enabled);
                if (r == null && !go.components.Any(x => x is IVisibleRenderer && (!(x is Behaviour) || ((Behaviour)x).enabled))) continue;
                bool seen = view.Intersects(r != null ? r.bounds : new Bounds(go.transform.position, Vector3.one));
                if (seen == go.visible) continue;
                go.visible = seen;
                // Only OnBecameVisible is sent; Unity also sends OnBecameInvisible when a renderer
                // leaves every camera's view.
                if (seen) foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnBecameVisible");
            }
        }
    }
}
