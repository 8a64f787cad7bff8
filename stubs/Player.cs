// Stand-in for the Unity engine: the player, which runs the frames of the loaded scene and reads typed
// commands in place of a touch screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Player
    {
        private const int DragFrames = 10;

        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static readonly List<string> errors = new List<string>();

        private static GameObject mPressed;

        /// <summary>Destroys every object and prefab and sets the clock back, for a new scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.all)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            Engine.all.Clear();
            Engine.pendingDestroy.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.prefabs.Clear();
            Engine.loaded = false;
            Time.frameCount = 0;
            Input.mousePosition = Vector3.zero;
            mPressed = null;
            errors.Clear();
        }

        /// <summary>Loads the scene built so far: every Awake and OnEnable, before any Start.</summary>
        public static void Load()
        {
            Engine.loaded = true;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.transform.parent == null && go.activeSelf) Engine.Activate(go);
            }
        }

        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null && Execute(line)) { }
        }

        /// <summary>Runs one typed command; false once the player quits.</summary>
        public static bool Execute(string line)
        {
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0] + "/" + (w.Length - 1))
                {
                    case "wait/1":
                        int frames = Math.Max(1, (int)Math.Round(Number(w[1]) / Time.deltaTime));
                        for (int i = 0; i < frames; i++) Frame();
                        return true;
                    case "click/2":
                        Press(Number(w[1]), Number(w[2]), 0, 0, 0);
                        return true;
                    case "drag/4":
                        Press(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4]), DragFrames);
                        return true;
                    case "look/0":
                        Look();
                        Frame();
                        return true;
                    case "pause/0":
                    case "resume/0":
                        foreach (MonoBehaviour mb in Running()) Engine.Send(mb, "OnApplicationPause", w[0] == "pause");
                        Frame();
                        return true;
                    case "quit/0":
                        Frame();
                        return false;
                }
            }
            catch (FormatException)
            {
            }
            Console.Out.WriteLine("commands: wait S | click X Y | drag X Y DX DY | look | pause | resume | quit");
            return true;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static void Frame()
        {
            Frame(null);
        }

        private static void Frame(Action input)
        {
            Time.frameCount++;
            for (List<MonoBehaviour> waiting = Unstarted(); waiting.Count > 0; waiting = Unstarted())
            {
                foreach (MonoBehaviour mb in waiting)
                {
                    mb.started = true;
                    Engine.Send(mb, "Start");
                }
            }
            input?.Invoke();
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.started && IsRunning(mb)) Engine.Send(mb, "Update");
            }
            foreach (Coroutine co in Engine.coroutines.ToArray())
            {
                if (co.resumeFrame <= Time.frameCount && Time.time + 0.0001f >= co.resumeTime && Engine.coroutines.Contains(co)) Engine.Step(co);
            }
            foreach (Engine.Timer timer in Engine.invokes.ToArray())
            {
                if (timer.time <= Time.time + 0.0001f && Engine.invokes.Remove(timer) && !timer.owner.destroyed) Engine.Send(timer.owner, timer.method);
            }
            Object[] doomed = Engine.pendingDestroy.ToArray();
            Engine.pendingDestroy.Clear();
            foreach (Object o in doomed) Engine.DestroyNow(o);
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && Engine.Live(mb.gameObject);
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb && IsRunning(mb)) found.Add(mb);
                }
            }
            return found;
        }

        private static List<MonoBehaviour> Unstarted()
        {
            return Running().FindAll(mb => !mb.started);
        }

        // Mouse down on the top object under the point, then moves over dragFrames frames, then up.
        private static void Press(float x, float y, float dx, float dy, int dragFrames)
        {
            Frame(() =>
            {
                Input.mousePosition = Camera.WorldToScreen(new Vector2(x, y));
                mPressed = HitTest(new Vector2(x, y));
                SendMouse("OnMouseDown");
            });
            for (int i = 1; i <= dragFrames; i++)
            {
                Vector2 p = new Vector2(x + dx * i / dragFrames, y + dy * i / dragFrames);
                Frame(() =>
                {
                    Input.mousePosition = Camera.WorldToScreen(p);
                    SendMouse("OnMouseDrag");
                });
            }
            Frame(() =>
            {
                SendMouse("OnMouseUp");
                mPressed = null;
            });
        }

        private static void SendMouse(string message)
        {
            if (!mPressed) return;
            foreach (Component c in mPressed.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Engine.Send(mb, message);
            }
        }

        /// <summary>
        /// Unity finds the OnMouseDown target with a ray against the collider's own shape and takes
        /// the nearest hit. In this stub, the winner is the active object nearest the end of the
        /// scene list whose click area contains the point, and a Renderer's bounds stand in for the
        /// collider shape.
        /// </summary>
        private static GameObject HitTest(Vector2 p)
        {
            List<GameObject> scene = Engine.SceneObjects();
            for (int i = scene.Count - 1; i >= 0; i--)
            {
                if (scene[i].activeInHierarchy && ClickArea(scene[i], out Bounds area) && area.Contains2D(p)) return scene[i];
            }
            return null;
        }

        // An enabled Collider2D makes an object clickable over its renderer's bounds, else over the collider box.
        private static bool ClickArea(GameObject go, out Bounds area)
        {
            Collider2D collider = go.components.Find(c => c is Collider2D col && col.enabled) as Collider2D;
            Renderer renderer = go.GetComponent<Renderer>();
            area = new Bounds();
            if (collider == null) return false;
            if (renderer != null)
            {
                area = renderer.bounds;
            }
            else
            {
                Vector3 s = go.transform.lossyScale;
                Vector3 p = go.transform.position;
                Vector2 e = collider.Extent();
                area = new Bounds(new Vector3(p.x + collider.offset.x * s.x, p.y + collider.offset.y * s.y, 0), new Vector3(e.x * Math.Abs(s.x), e.y * Math.Abs(s.y), 0));
            }
            return area.size.x > 0 && area.size.y > 0;
        }

        // What a person sees: the texts on screen, then what can be clicked there and is not drawn transparent.
        private static void Look()
        {
            float halfWidth = Screen.width / 200f, halfHeight = Screen.height / 200f;
            List<GameObject> scene = Engine.SceneObjects().FindAll(go => go.activeInHierarchy);
            foreach (GameObject go in scene)
            {
                Vector3 p = go.transform.position, s = go.transform.lossyScale;
                foreach (Component c in go.components)
                {
                    if (c is UI.Text t && t.enabled && !string.IsNullOrEmpty(t.text) && t.color.a > 0 && s.x != 0 && s.y != 0
                        && Math.Abs(p.x) <= halfWidth && Math.Abs(p.y) <= halfHeight)
                    {
                        Console.Out.WriteLine(go.name + " " + Point(p.x, p.y) + ": " + t.text.Replace('\n', ' '));
                    }
                }
            }
            foreach (GameObject go in scene)
            {
                Renderer shown = go.GetComponentInChildren<Renderer>();
                if (!ClickArea(go, out Bounds b) || (shown != null && (!shown.enabled || shown.material.color.a <= 0))) continue;
                float left = Math.Max(b.center.x - b.size.x / 2, -halfWidth), right = Math.Min(b.center.x + b.size.x / 2, halfWidth);
                float bottom = Math.Max(b.center.y - b.size.y / 2, -halfHeight), top = Math.Min(b.center.y + b.size.y / 2, halfHeight);
                if (left < right && bottom < top) Console.Out.WriteLine("[click] " + go.name + " " + Point((left + right) / 2, (bottom + top) / 2));
            }
        }

        private static string Point(float x, float y)
        {
            return "(" + x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + y.ToString("0.00", CultureInfo.InvariantCulture) + ")";
        }
    }
}
