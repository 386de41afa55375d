// The player's scene table: for each scene of SceneMan.Scene, in build order, the root objects it holds
// and the components they carry, as the engine would create them from the scene file.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Scenes
    {
        static void Root(string name, params string[] components)
        {
            var go = new GameObject(name);
            foreach (string t in components)
            {
                Type type = Prefab.FindType(t);
                if (type == null) Debug.LogWarning("The referenced script " + t + " on " + name + " is missing");
                else Prefab.FillBlankFields(go.AddComponent(type), 0);
            }
        }

        static void Camera(string name)
        {
            var go = new GameObject(name) { tag = "MainCamera" };
            go.AddComponent<Camera>();
        }

        public static void Register()
        {
            SceneManager.ClearTable();
            SceneManager.RegisterScene("AppLoader", () => Root("AppLoader", "AppLoader"));
            SceneManager.RegisterScene("Updating", () => Camera("Main Camera"));
            SceneManager.RegisterScene("Login", () => { Camera("Main Camera"); Root("LoginLoader", "LoginLoader"); });
            SceneManager.RegisterScene("Island", () => Camera("Main Camera"));
            SceneManager.RegisterScene("MapUpdating", () => Camera("Main Camera"));
            SceneManager.RegisterScene("Level", () => Camera("Main Camera"));
            SceneManager.RegisterScene("EmptyScene", () => { });
        }
    }
}
