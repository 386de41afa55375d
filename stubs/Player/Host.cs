// The host's part of running the game, which Unity's player does on the phone: it starts the first scene,
// runs frames, and takes typed commands (see README): wait, frames, tap, touch, drag, type, key, pause, resume, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class Host
    {
        public bool Quit { get; private set; }

        public Host(string scene)
        {
            var context = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Host).Assembly);
            foreach (string name in new[] { "Plugins", "Game" }) context.LoadFromAssemblyName(new AssemblyName(name));
            PointServersAt(Environment.GetEnvironmentVariable("GAME_SERVER"));
            Engine.Reset();
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadNow(scene ?? "AppLoader");
        }

        // GAME_SERVER names the game-server stand-in; each server base URL of Config.GetServerURL is pointed at its part.
        static void PointServersAt(string server)
        {
            if (string.IsNullOrEmpty(server) || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_URL_MAP"))) return;
            var parts = new Dictionary<ServerURLType, string> { { ServerURLType.LOGIN_SERVER_URL, "/game" }, { ServerURLType.RESOURCES_SERVER_URL, "/cdn" },
                { ServerURLType.FB_CDN_RESOURCE_URL, "/cdn/fb/" }, { ServerURLType.LOG_SERVER_URL, "/log" }, { ServerURLType.PURCHASE_URL, "/pay/" }, { ServerURLType.SHARE_URL, "/share/" } };
            var map = parts.Select(p => (from: Config.GetServerURL(p.Key), to: server.TrimEnd('/') + p.Value))
                .Where(m => m.from.Length > 0).OrderByDescending(m => m.from.Length).Select(m => m.from + "=" + m.to);
            Environment.SetEnvironmentVariable("GAME_URL_MAP", string.Join(";", map));
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++)
            {
                Engine.Frame();
                if (Application.quitRequested) { Engine.ApplicationQuit(); Quit = true; }
            }
        }

        // Runs one typed command; returns what it prints (the screen, or an error).
        public string Command(string line)
        {
            string[] p = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return "";
            string arg = p.Length > 1 ? p[1].Trim() : null;
            // Every pending Start runs before input is handled, as in Unity.
            if (new[] { "tap", "touch", "drag", "type", "key" }.Contains(p[0])) Engine.RunStarts();
            switch (p[0])
            {
                case "wait": Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / Time.FrameTime - 1e-3)); return "";
                case "frames": Frames(int.Parse(arg)); return "";
                case "tap": return Tap(arg);
                case "touch": return Touch(arg);
                case "drag": return Drag(arg);
                case "type": return TypeText(arg);
                case "key": Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Frames(1); return "";
                case "pause": Engine.ApplicationPause(true); Frames(1); return "";
                case "resume": Engine.ApplicationPause(false); Frames(1); return "";
                case "screen": return Screen();
                case "quit": Engine.ApplicationQuit(); Quit = true; return "";
                default: return "unknown command: " + p[0];
            }
        }

        static MonoBehaviour FindActive(string typeName)
        {
            return Engine.AllSceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<MonoBehaviour>())
                .FirstOrDefault(c => c.isActiveAndEnabled && (c.GetType().Name == typeName || c.GetType().FullName == typeName));
        }

        string Tap(string arg)
        {
            string[] p = (arg ?? "").Split(new[] { ' ' }, 2);
            int dot = p[0].LastIndexOf('.');
            if (dot < 0) return "tap needs Type.Method";
            MonoBehaviour target = FindActive(p[0].Substring(0, dot));
            if (target == null) return "no active " + p[0].Substring(0, dot);
            string name = p[0].Substring(dot + 1);
            // One parameter takes the whole argument; several take space-separated values, in order.
            string[] a = p.Length > 1 ? p[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == name).OrderBy(x => Math.Abs(x.GetParameters().Length - a.Length)).FirstOrDefault();
            if (m == null) return "no method " + p[0];
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Select((pi, i) => ps.Length == 1 && a.Length > 0 ? Arg(p[1], pi.ParameterType) : i < a.Length ? Arg(a[i], pi.ParameterType)
                : pi.HasDefaultValue ? pi.DefaultValue : pi.ParameterType.IsValueType ? Activator.CreateInstance(pi.ParameterType) : null).ToArray();
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            Frames(1);
            return "";
        }

        // A value typed for a handler: a number, text, true/false, an enum member's name, or "x,y" for a value of
        // several fields (Tile2, Vector2, Color), in field order.
        static object Arg(string s, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, s);
            if (!type.IsValueType || type.IsPrimitive || s.IndexOf(',') < 0) return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            object v = Activator.CreateInstance(type);
            string[] parts = s.Split(',');
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            for (int i = 0; i < parts.Length && i < fields.Length; i++) fields[i].SetValue(v, Convert.ChangeType(parts[i], fields[i].FieldType, CultureInfo.InvariantCulture));
            return v;
        }

        static Canvas RootCanvas(GameObject go)
        {
            Canvas root = null;
            for (Transform t = go.transform; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root;
            return root;
        }

        // Where an object stands on screen: an overlay canvas's positions are screen points; a camera or world
        // canvas, like a world object, is seen through its camera.
        static Vector2 ScreenPoint(GameObject go)
        {
            Vector3 pos = go.transform.position;
            Canvas canvas = RootCanvas(go);
            Camera cam = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            return (canvas == null || canvas.renderMode != RenderMode.ScreenSpaceOverlay) && cam != null ? (Vector2)cam.WorldToScreenPoint(pos) : new Vector2(pos.x, pos.y);
        }

        // Unity's raycast hits the front-most graphic: a graphic stretched over its canvas (a modal mask) drawn in
        // front of the object takes its click. Front: world, then camera, then overlay canvases; then sorting order; then hierarchy.
        static bool Blocked(GameObject go)
        {
            var order = new List<GameObject>();
            void Walk(Transform t) { if (!t.gameObject.activeSelf) return; order.Add(t.gameObject); foreach (Transform c in t) Walk(c); }
            foreach (GameObject root in Engine.RootObjects()) Walk(root.transform);
            (int, int, int) Key(GameObject g) { Canvas c = RootCanvas(g); return (c == null ? -1 : c.renderMode == RenderMode.WorldSpace ? 0 : c.renderMode == RenderMode.ScreenSpaceCamera ? 1 : 2, c == null ? 0 : c.sortingOrder, order.IndexOf(g)); }
            var key = Key(go);
            return order.Any(g => g.GetComponent<Graphic>() is Graphic m && m.enabled && RootCanvas(g) != null && m.rectTransform.anchorMin == Vector2.zero
                && m.rectTransform.anchorMax == Vector2.one && !go.transform.IsChildOf(g.transform) && Key(g).CompareTo(key) > 0);
        }

        static GameObject FindNamed(string name)
        {
            return Engine.AllSceneObjects().Where(g => g.activeInHierarchy).LastOrDefault(g => g.name == name || Path(g).EndsWith("/" + name));
        }

        // A finger pressed on the named object, moved to another object (or screen point "X Y") and lifted.
        string Drag(string arg)
        {
            string[] p = (arg ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            GameObject go = p.Length > 0 ? FindNamed(p[0]) : null;
            if (go == null) return "no active object " + (p.Length > 0 ? p[0] : "");
            Vector2 to;
            if (p.Length > 2) to = new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
            else { GameObject target = p.Length > 1 ? FindNamed(p[1]) : null; if (target == null) return "no active object " + (p.Length > 1 ? p[1] : ""); to = ScreenPoint(target); }
            FingerGestures.SimulateDrag(go, ScreenPoint(go), to);
            Frames(1);
            return "";
        }

        string Touch(string name)
        {
            GameObject go = FindNamed(name);
            if (go == null) return "no active object " + name;
            var canvas = go.GetComponentInParent<Canvas>();
            Vector2 screen = ScreenPoint(go);
            var toggle = go.GetComponent<Toggle>();
            if (canvas != null && Blocked(go)) { } // the mask in front takes the click
            else if (toggle != null) { if (toggle.isActiveAndEnabled && toggle.interactable) toggle.isOn = !toggle.isOn; }
            else
            {
                IPointerClickHandler handler = null;
                for (Transform t = go.transform; t != null && handler == null; t = t.parent) handler = t.GetComponent<IPointerClickHandler>();
                handler?.OnPointerClick(new PointerEventData(EventSystem.current));
            }
            EventSystem.current?.SetPointerOver(canvas != null ? go : null);
            FingerGestures.SimulateTap(go, screen);
            EventSystem.current?.SetPointerOver(null);
            Frames(1);
            return "";
        }

        // Text typed into the named InputField (all that was there replaced), then the end of editing.
        string TypeText(string arg)
        {
            string[] p = (arg ?? "").Split(new[] { ' ' }, 2);
            InputField field = FindNamed(p[0])?.GetComponent<InputField>();
            if (field == null || !field.isActiveAndEnabled || !field.interactable) return "no active input field " + p[0];
            field.text = p.Length > 1 ? p[1] : "";
            field.onEndEdit.Invoke(field.text);
            Frames(1);
            return "";
        }

        static string Path(GameObject g) { return g.transform.parent == null ? "/" + g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects()) Print(root, 0, sb);
            return sb.ToString();
        }

        // A Spine character as drawn: its atlas files and the attachment each slot shows.
        static string Skeleton(Spine.Unity.SkeletonRenderer r)
        {
            string atlas = string.Join(",", (r.SkeletonDataAsset.atlasAssets ?? new Spine.Unity.AtlasAsset[0]).Where(a => a != null && a.atlasFile != null).Select(a => a.atlasFile.name));
            string slots = string.Join(",", r.Skeleton.Slots.Where(s => s.Attachment != null).Select(s => s.Data.name + ":" + s.Attachment.Name));
            return (atlas.Length > 0 ? " atlas=" + atlas : "") + (slots.Length > 0 ? " slots=" + slots : "");
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Text t) sb.Append(" text=\"").Append(t.text?.Replace("\n", "\\n")).Append('"');
                else if (c is Slider s) sb.Append(" slider=").Append(s.value.ToString("0.###", CultureInfo.InvariantCulture));
                else if (c is Image i && i.sprite != null) sb.Append(" sprite=").Append(i.sprite.name);
                else if (c is InputField f) sb.Append(" input=\"").Append(f.text.Replace("\n", "\\n")).Append('"');
                else if (c is Toggle tg) sb.Append(" toggle=").Append(tg.isOn ? "on" : "off");
                else if (c is Button bt) sb.Append(bt.interactable ? " [button]" : " [button disabled]");
                else if (c is Spine.Unity.SkeletonRenderer sr) sb.Append(Skeleton(sr));
            }
            sb.Append('\n');
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
        }
    }
}
