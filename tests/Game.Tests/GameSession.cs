// Boots the game through the player's code on a fresh temporary data folder, and drives it as the
// player's typed commands do.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Player;
using UnityEngine;

namespace Game.Tests
{
    public sealed class GameSession : IDisposable
    {
        public readonly string DataPath;

        /// <summary>Boots the game; with toHome, runs frames until the Home screen is up.</summary>
        public GameSession(string dataPath = null, bool toHome = true)
        {
            DataPath = dataPath ?? NewDataPath();
            // A new process would start with no listeners and no server connection; the games booted
            // before in this one leave their listeners behind where their objects' OnDisable failed,
            // and the managers' shared connection with its credentials.
            MessengerInternal.eventTable.Clear();
            typeof(GameManager).GetField("_service", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            PlayerHost.Boot(DataPath);
            if (!toHome)
            {
                return;
            }
            WaitFor(() => DorvaDex.AbstractManagers.IsReady && Managers.ScreenMgr.CurrentScreen == TScreen.Home && MainHUDController.HasInstance, 20f);
            // One more frame, so that what the Home screen showed has started before a test taps it.
            EngineLoop.RunFrame();
        }

        /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
        public void WaitFor(Func<bool> condition, float timeout = 10f)
        {
            DateTime end = DateTime.Now.AddSeconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("the game did not get there in " + timeout + "s");
                }
                EngineLoop.RunFor(1f / EngineLoop.FrameRate);
            }
        }

        public void Run(string command)
        {
            PlayerHost.Execute(command);
        }

        public string Show()
        {
            return PlayerHost.Show();
        }

        /// <summary>Fails with the first one when the game logged an error or an exception.</summary>
        public void AssertNoErrors()
        {
            Xunit.Assert.True(Debug.LoggedErrors.Count == 0, string.Join("\n", Debug.LoggedErrors.Take(1)));
        }

        static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// A game on a new data folder whose stand-in server takes this setting (server/data.json,
        /// keys over its built-in data).
        /// </summary>
        public static GameSession WithServerData(string json)
        {
            string path = NewDataPath();
            Directory.CreateDirectory(Path.Combine(path, "server"));
            File.WriteAllText(Path.Combine(path, "server", "data.json"), json);
            return new GameSession(path);
        }

        /// <summary>The account as the stand-in server keeps it (its last save), read from the data folder.</summary>
        public JsonNode SavedUser()
        {
            return SavedUser(DataPath);
        }

        /// <summary>The account of that id (or the first) as the server of that data folder keeps it.</summary>
        public static JsonNode SavedUser(string dataPath, string userID = null)
        {
            JsonNode users = JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "server", "server-state.json")))["users"];
            return userID != null ? users[userID] : users.AsObject().First().Value;
        }

        public void Dispose()
        {
            PlayerHost.Quit();
        }
    }
}
