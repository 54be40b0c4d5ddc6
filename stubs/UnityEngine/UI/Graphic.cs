// Stand-in for UnityEngine.UI graphics (Graphic, Image, Text): their state only, no rendering.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}
