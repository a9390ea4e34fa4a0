// The start's part of the Unity player: options, the frame loop and the player's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        /// <summary>Applies the options (--seed N, --prefs FILE, --dpi N) and registers the scenes.</summary>
        public static void Setup(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i], CultureInfo.InvariantCulture));
                else if (args[i] == "--prefs") PlayerPrefs.UseFile(args[++i]);
                else if (args[i] == "--dpi") Screen.dpi = float.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[Scene] " + scene.name);
            Scenes.Register();
        }

        /// <summary>Loads Boot, as Unity loads the first scene, and runs its first frame.</summary>
        public static void Start()
        {
            SceneManager.LoadScene("Boot");
            Engine.Step();
        }

        public static void Wait(float seconds) { Engine.Run(seconds); }

        /// <summary>Runs one command line; false for an unknown one.</summary>
        public static bool Command(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
                case "tap": Tap(arg); return true;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Engine.Step(); return true;
                case "pause": Engine.ApplicationPause(true); Engine.Step(); return true;
                case "resume": Engine.ApplicationPause(false); Engine.Step(); return true;
                case "show": Console.Write(Show()); return true;
            }
            Console.WriteLine("[Host] unknown command: " + line);
            return false;
        }

        /// <summary>
        /// Presses and releases on the active object: a touch at its screen point for a Collider2D object,
        /// pointer down, up and click for a UI object.
        /// </summary>
        public static void Tap(string name)
        {
            var go = GameObject.Find(name);
            if (go == null) { Console.WriteLine("[Host] no active object " + name); return; }
            var col = go.GetComponent<Collider2D>();
            var cam = Camera.main;
            if (col != null && cam != null)
            {
                Input.Tap(cam.WorldToScreenPoint(col.bounds.center));
                Engine.Step();
                Engine.Step();
            }
            else
            {
                EventSystem.Press(go);
                Engine.Step();
            }
        }

        /// <summary>The loaded scenes and every active object, indented by depth, with the text of its Text or TextMesh.</summary>
        public static string Show()
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < SceneManager.sceneCount; i++) sb.AppendLine("[Scene] " + SceneManager.GetSceneAt(i).name + " (loaded)");
            var roots = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null && g.activeInHierarchy && g.hideFlags == HideFlags.None);
            foreach (var root in roots) ShowTree(root.transform, 0, sb);
            return sb.ToString();
        }

        static void ShowTree(Transform t, int depth, System.Text.StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var text = t.GetComponent<UnityEngine.UI.Text>()?.text ?? t.GetComponent<TextMesh>()?.text;
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            sb.AppendLine();
            foreach (Transform child in t) ShowTree(child, depth + 1, sb);
        }
    }
}
