// The player's scene table: for each scene of SceneMan.Scene, in build order, the root objects it holds
// and the components they carry, as the engine would create them from the scene file.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Scenes
    {
        // A component is "Type" or "Type -field -field": the fields named after it stay empty (set by the code).
        static void Root(string name, params string[] components)
        {
            var go = new GameObject(name);
            foreach (string t in components)
            {
                string[] p = t.Split(' ');
                Type type = Prefab.FindType(p[0]);
                if (type == null) { Debug.LogWarning("The referenced script " + p[0] + " on " + name + " is missing"); continue; }
                Component c = go.AddComponent(type);
                var keep = new HashSet<(Component, string)>();
                for (int i = 1; i < p.Length; i++) keep.Add((c, p[i].TrimStart('-')));
                Prefab.FillBlankFields(c, 0, keep);
            }
        }

        static GameObject Camera(string name)
        {
            var go = new GameObject(name) { tag = "MainCamera" };
            go.AddComponent<Camera>();
            return go;
        }

        public static void Register()
        {
            SceneManager.ClearTable();
            SceneManager.RegisterScene("AppLoader", () => Root("AppLoader", "AppLoader"));
            SceneManager.RegisterScene("Updating", () => Camera("Main Camera"));
            SceneManager.RegisterScene("Login", () => { Camera("Main Camera"); Root("LoginLoader", "LoginLoader"); });
            SceneManager.RegisterScene("Island", () => Camera("Main Camera").AddComponent(Prefab.FindType("ScreenAdaptiveCamera")));
            SceneManager.RegisterScene("MapUpdating", () => Camera("Main Camera"));
            // The level: a camera fitted to the screen; the manager (its map is made by the level, its world canvas
            // is cloned per sorting order) with the finger detectors whose messages reach it.
            SceneManager.RegisterScene("Level", () => { Camera("Main Camera").AddComponent(Prefab.FindType("ScreenAdaptiveCamera"));
                Root("LevelManager", "LevelManager -m_Map", "FingerDownDetector", "FingerUpDetector");
                // Its template canvas is a world canvas: the clones hold the frames and bills where the customers stand.
                foreach (Canvas c in GameObject.Find("LevelManager").GetComponentsInChildren<Canvas>(true)) c.renderMode = RenderMode.WorldSpace; });
            SceneManager.RegisterScene("EmptyScene", () => { });
            // The map editor, a tool of its own (`--scene MapEditor`): the manager with the gestures it takes.
            SceneManager.RegisterScene("MapEditor", () => { Camera("Main Camera"); Root("MapEditor", "MapEditorManager -m_EditorMap -m_Map",
                "TapRecognizer", "DragRecognizer", "FingerDownDetector", "FingerUpDetector", "FingerMotionDetector"); });
        }
    }
}
