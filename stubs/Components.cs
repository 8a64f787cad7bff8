// Stand-in for the Unity engine: renderers, colliders, sound, camera, input, resources, UI and events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        internal Vector2 normalizedPivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, normalizedPivot = pivot, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>
        /// Bounds here are an empty box at the transform's position, unlike Unity, which sizes them
        /// to what the renderer draws.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        // The sprite rect at 100 pixels a unit, scaled, placed around the sprite's pivot.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 scale = transform.lossyScale;
                // The stub fixes 100 pixels a unit and ignores rotation, unlike Unity, which uses
                // the sprite's own pixels-per-unit and rotation.
                Vector3 size = new Vector3(sprite.rect.width / 100f * Math.Abs(scale.x), sprite.rect.height / 100f * Math.Abs(scale.y), 0);
                Vector3 p = transform.position;
                return new Bounds(new Vector3(p.x + (0.5f - sprite.normalizedPivot.x) * size.x, p.y + (0.5f - sprite.normalizedPivot.y) * size.y, p.z), size);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 Extent() { return Vector2.zero; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Extent() { return size; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extent() { return new Vector2(radius * 2, radius * 2); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>What this source has played, in order: a record for the stand-in's host.</summary>
        public readonly List<AudioClip> playedClips = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { playedClips.Add(clip); }

        public void Play()
        {
            // isPlaying stays true until Stop is called, unlike Unity, where it turns false once
            // the clip ends.
            isPlaying = true;
            playedClips.Add(clip);
        }

        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera on an active object, with no tag or enabled check, unlike Unity, which takes
        /// an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        /// <summary>100 pixels a unit, with the screen centre at the origin.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return new Vector3((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f, p.z);
        }

        internal static Vector3 WorldToScreen(Vector2 p)
        {
            return new Vector3(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f, 0);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Application
    {
        public static string installerName { get { return ""; } }

        public static string persistentDataPath
        {
            get
            {
                // Unity gives a per-platform folder; this stub uses an environment variable or a
                // save folder and creates it.
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Console.Out.WriteLine("open URL: " + url); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class Canvas : Behaviour
    {
    }

    public static class Resources
    {
        private static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>The host's part: a prefab built in code, kept outside the scene.</summary>
        public static void Register(string name, GameObject prefab)
        {
            prefab.asset = true;
            Engine.prefabs[name] = prefab;
        }

        public static Object Load(string name)
        {
            if (Engine.prefabs.TryGetValue(name, out GameObject prefab)) return prefab;
            return Load(name, typeof(TextAsset)) ?? Load(name, typeof(Texture2D));
        }

        public static T Load<T>(string name) where T : Object
        {
            return (T)Load(name, typeof(T));
        }

        /// <summary>
        /// Registered prefabs are not looked up here, so Load&lt;GameObject&gt; gets none, unlike
        /// Unity, and only .xml, .txt and .png files are read.
        /// </summary>
        public static Object Load(string name, Type type)
        {
            string path = Path.Combine(Folder, name);
            if (type == typeof(TextAsset))
            {
                foreach (string extension in new[] { ".xml", ".txt" })
                {
                    if (File.Exists(path + extension)) return new TextAsset(File.ReadAllText(path + extension)) { name = Path.GetFileName(name) };
                }
                return null;
            }
            if (!File.Exists(path + ".png")) return null;
            byte[] header = new byte[24];
            using (FileStream file = File.OpenRead(path + ".png")) file.ReadExactly(header, 0, 24);
            Texture2D texture = new Texture2D(BigEndian(header, 16), BigEndian(header, 20)) { name = Path.GetFileName(name) };
            if (type == typeof(Sprite)) return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return texture;
        }

        private static int BigEndian(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Present so that scripts can name the namespace; the project loads no scene by name.</summary>
    public static class SceneManager
    {
    }
}
