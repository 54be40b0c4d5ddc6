// Stand-in for UnityEngine's renderers, Animator and media: Renderer, SpriteRenderer, Sprite, Material, AudioClip, AudioSource (state only, no output).
namespace UnityEngine
{
    // Marker for components outside UnityEngine (e.g. DragonBones armatures) that count as renderers for OnBecameVisible.
    public interface IVisibleRenderer { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material instance;
        public Material material { get { return instance ?? (instance = new Material()); } }
        /// <summary>
        /// Bounds here are centred on the transform and sized by its lossy scale, whereas Unity's
        /// Renderer.bounds is the world box of what the renderer draws.
        /// </summary>
        internal Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Play and SetInteger do nothing here, whereas Unity's Animator changes state.
        /// </summary>
        public void Play(string stateName) { }
        public void SetInteger(string name, int value) { }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get { return playing && (loop || clip != null && Time.unscaledTime - startedAt < clip.length); } }
        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void Stop() { playing = false; }
    }
}
