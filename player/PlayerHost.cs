// What the Unity player does for the game: data folder, the AppInfo asset, the stand-in game server
// on the loopback port of its URL, the first scene, and the typed input commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Player
{
    public static class PlayerHost
    {
        /// <summary>
        /// Starts the game on the data folder: the engine, the stand-in game server and the
        /// BootLoader scene. The frames that follow run the boot.
        /// </summary>
        public static void Boot(string dataPath)
        {
            EngineLoop.Reset();
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;

            Resources.Load<AppInfo>("AppInfo");
            Server.GameServer.Stop();
            Server.GameServer.Start(new Uri(AppInfo.SynapseServerUrl).Port, Path.Combine(dataPath, "server"));

            SceneManager.SceneBuilder = SceneTable.Build;
            SceneManager.LoadScene("BootLoader");
        }

        /// <summary>
        /// Runs one typed command; false when the player should stop. The command's output is printed.
        /// </summary>
        public static bool Execute(string line)
        {
            // A quoted part keeps its spaces: tap ActionController@Beach OnSelectWorkerSlot "Slot 0".
            string[] words = Regex.Matches(line, "(?:\"[^\"]*\"|\\S)+").Select(m => m.Value.Replace("\"", "")).ToArray();
            if (words.Length == 0)
            {
                return true;
            }
            try
            {
                switch (words[0])
                {
                    case "wait":
                        EngineLoop.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                        return true;
                    case "tap":
                        Tap(words[1], words[2], words.Skip(3).ToArray());
                        EngineLoop.RunFrame();
                        return true;
                    case "key":
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        EngineLoop.RunFrame();
                        return true;
                    case "show":
                        Console.Write(Show());
                        return true;
                    case "quit":
                        return false;
                }
                Console.WriteLine("unknown command: " + words[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            return true;
        }

        /// <summary>
        /// OnApplicationQuit to the game; the requests it sends (the save) get half a second of
        /// frames to finish before the server stops.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.SendApplicationQuit();
            EngineLoop.RunFor(0.5f);
            Server.GameServer.Stop();
        }

        /// <summary>
        /// Calls the method on the active component of that type, the topmost open popup first, as a
        /// button's persistent onClick does; arguments are converted to the parameter types.
        /// For a list of like rows, "Type@Name:n" is the n-th (from 0) of those whose object or one of
        /// its parents is so named; "@Name" and ":n" can each be left out.
        /// </summary>
        public static void Tap(string typeName, string methodName, params string[] args)
        {
            string[] parts = typeName.Split('@', ':');
            Type type = FindType(parts[0]);
            string name = typeName.Contains('@') ? parts[1] : null;
            int index = typeName.Contains(':') ? int.Parse(parts[parts.Length - 1]) : 0;
            Func<Component, bool> isTarget = c => IsActive(c) && (name == null || IsNamed(c.transform, name));
            Component target = null;
            GenericPopup top = Managers.Canvas != null ? Managers.Canvas.TopMostPopup : null;
            if (top != null)
            {
                target = top.GetComponentsInChildren(type).Where(isTarget).ElementAtOrDefault(index);
            }
            if (target == null)
            {
                target = UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().Where(isTarget).ElementAtOrDefault(index);
            }
            if (target == null)
            {
                throw new InvalidOperationException("no active " + typeName);
            }

            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            object[] values = method.GetParameters().Select((p, i) => Argument(p.ParameterType, args[i], target)).ToArray();
            method.Invoke(target, values);
        }

        static bool IsNamed(Transform transform, string name)
        {
            for (; transform != null; transform = transform.parent)
            {
                if (transform.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A component argument, as a list entry's button passes itself, is named by its object:
        /// "name" is the first active one (under the tapped component first), "name:n" the n-th.
        /// </summary>
        static object Argument(Type type, string arg, Component target)
        {
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            }
            string[] parts = arg.Split(':');
            Component[] found = target.GetComponentsInChildren(type).Concat(UnityEngine.Object.FindObjectsOfType(type).OfType<Component>())
                .Where(c => c.name == parts[0] && IsActive(c)).Distinct().ToArray();
            int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            if (index >= found.Length)
            {
                throw new InvalidOperationException("no active " + type.Name + " " + arg);
            }
            return found[index];
        }

        /// <summary>
        /// The screen: the current TScreen, the open popups, then the texts, images and buttons of the
        /// active UI objects, indented by hierarchy, and the buttons that OnGUI laid out (toasts).
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine("screen: " + (Managers.ScreenMgr != null ? Managers.ScreenMgr.CurrentScreen.ToString() : "-"));
            var popups = UnityEngine.Object.FindObjectsOfType<GenericPopup>().Where(p => Managers.Canvas.IsPopupOpen(p));
            text.AppendLine("popups: " + string.Join(", ", popups.Select(p => p.GetType().Name)));
            // The popups and the tutorial and quest speech live under the Managers object, which is
            // kept across scenes in no loaded scene.
            foreach (Component popup in popups.Cast<Component>().Concat(UnityEngine.Object.FindObjectsOfType<TutorialPopup>()))
            {
                ShowObject(popup.transform, 0, text);
            }
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    ShowObject(root.transform, 0, text);
                }
            }
            foreach (string label in GUILayout.Buttons)
            {
                text.AppendLine("gui: \"" + label.Replace("\n", " / ") + "\"");
            }
            return text.ToString();
        }

        static void ShowObject(Transform transform, int depth, StringBuilder text)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            var parts = new List<string>();
            foreach (TMP_Text label in transform.GetComponents<TMP_Text>())
            {
                parts.Add("\"" + label.text + "\"");
            }
            foreach (Text label in transform.GetComponents<Text>())
            {
                parts.Add("\"" + label.text + "\"");
            }
            foreach (Image image in transform.GetComponents<Image>().Where(i => i.enabled && i.sprite != null))
            {
                parts.Add("[" + image.sprite.name + "]");
            }
            if (transform.GetComponent<Button>() != null)
            {
                parts.Add(transform.GetComponent<Button>().interactable ? "(button)" : "(button, off)");
            }
            if (transform.GetComponent<Toggle>() != null)
            {
                parts.Add(transform.GetComponent<Toggle>().isOn ? "(toggle, on)" : "(toggle, off)");
            }
            if (parts.Count > 0 || transform.childCount > 0)
            {
                text.AppendLine(new string(' ', depth * 2) + transform.name + (parts.Count > 0 ? ": " + string.Join(" ", parts) : ""));
            }
            foreach (Transform child in transform)
            {
                ShowObject(child, depth + 1, text);
            }
        }

        static bool IsActive(Component component)
        {
            return component.gameObject.activeInHierarchy && (!(component is Behaviour) || ((Behaviour)component).enabled);
        }

        static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == name || t.FullName == name);
        }
    }
}
