// What the Unity player does for the game: data folder, the AppInfo asset, the stand-in game server
// on the loopback port of its URL, the first scene, and the typed input commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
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
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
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
        /// </summary>
        public static void Tap(string typeName, string methodName, params string[] args)
        {
            Type type = FindType(typeName);
            Component target = null;
            GenericPopup top = Managers.Canvas != null ? Managers.Canvas.TopMostPopup : null;
            if (top != null)
            {
                target = top.GetComponentsInChildren(type).FirstOrDefault(IsActive);
            }
            if (target == null)
            {
                target = UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault(IsActive);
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
        /// active UI objects, indented by hierarchy.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine("screen: " + (Managers.ScreenMgr != null ? Managers.ScreenMgr.CurrentScreen.ToString() : "-"));
            var popups = UnityEngine.Object.FindObjectsOfType<GenericPopup>().Where(p => Managers.Canvas.IsPopupOpen(p));
            text.AppendLine("popups: " + string.Join(", ", popups.Select(p => p.GetType().Name)));
            var roots = new List<GameObject>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                roots.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
            }
            foreach (GameObject root in roots)
            {
                ShowObject(root.transform, 0, text);
            }
            // Popups kept under the DontDestroyOnLoad managers are on screen too.
            foreach (GenericPopup popup in popups.Where(p => !roots.Contains(p.transform.root.gameObject)))
            {
                ShowObject(popup.transform, 0, text);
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
