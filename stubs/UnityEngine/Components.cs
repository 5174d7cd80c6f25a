// Stands in for the Unity engine (headless, deterministic): cameras and the renderer stand-in (no pixels), assets, animator.

namespace UnityEngine
{
    // Orthographic math only; rendering sends OnPreRender to the camera's object.
    public sealed class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Runtime.objects)
                    if (!go.destroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (Component c in go.components)
                            if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * pixelWidth / pixelHeight;
            var local = new Vector3((position.x * 2 - 1) * w, (position.y * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }

        // Settings, the transform and the layer, as Unity copies them.
        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        public void Render()
        {
            foreach (Component c in gameObject.components.ToArray())
                if (c is MonoBehaviour b && b.live && b.started) Runtime.Send(b, "OnPreRender");
        }

        public void RenderWithShader(Shader shader, string replacementTag) { Render(); }
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        // Like Unity, the first read gives this renderer a material of its own (a clone keeps no shared one).
        public Material material
        {
            get
            {
                if (ownMaterial == null || ownMaterial.owner != this) ownMaterial = new Material(ownMaterial) { owner = this };
                return ownMaterial;
            }
        }

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Texture mainTexture { get; set; }

        internal Material(Material source)
        {
            if (source != null) mainTexture = source.mainTexture;
        }
    }

    public class Texture : Object { }

    // No pixels are drawn: the size is kept for the camera's math.
    public sealed class RenderTexture : Texture
    {
        public readonly int width, height;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }

        // No shaders run, so a global texture is read by nothing.
        public static void SetGlobalTexture(string propertyName, Texture tex) { }
    }

    // No animation clips are played, so the parameters drive nothing.
    public sealed class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
    }

    public sealed class ParticleSystem : Component { }
}
