// The host's part of running the game, which Unity's player does on the phone: it starts the first scene,
// runs frames, and takes typed commands (see README): wait, frames, tap, touch, key, pause, resume, screen, quit.
using System;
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
            Engine.Reset();
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadNow(scene ?? "AppLoader");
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
            switch (p[0])
            {
                case "wait": Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / Time.FrameTime - 1e-3)); return "";
                case "frames": Frames(int.Parse(arg)); return "";
                case "tap": return Tap(arg);
                case "touch": return Touch(arg);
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
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == name).OrderBy(x => Math.Abs(x.GetParameters().Length - (p.Length > 1 ? 1 : 0))).FirstOrDefault();
            if (m == null) return "no method " + p[0];
            object[] args = m.GetParameters().Select(pi => p.Length > 1 ? Convert.ChangeType(p[1], pi.ParameterType, CultureInfo.InvariantCulture) : (pi.HasDefaultValue ? pi.DefaultValue : null)).ToArray();
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            Frames(1);
            return "";
        }

        string Touch(string name)
        {
            GameObject go = Engine.AllSceneObjects().Where(g => g.activeInHierarchy).LastOrDefault(g => g.name == name || Path(g) .EndsWith("/" + name));
            if (go == null) return "no active object " + name;
            Vector3 pos = go.transform.position;
            var canvas = go.GetComponentInParent<Canvas>();
            Camera cam = Camera.main;
            Vector2 screen = canvas == null && cam != null ? (Vector2)cam.WorldToScreenPoint(pos) : new Vector2(pos.x, pos.y);
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) { if (toggle.isActiveAndEnabled && toggle.interactable) toggle.isOn = !toggle.isOn; }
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

        static string Path(GameObject g) { return g.transform.parent == null ? "/" + g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects()) Print(root, 0, sb);
            return sb.ToString();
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
                else if (c is Toggle tg) sb.Append(" toggle=").Append(tg.isOn ? "on" : "off");
                else if (c is Button bt) sb.Append(bt.interactable ? " [button]" : " [button disabled]");
            }
            sb.Append('\n');
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
        }
    }
}
