// The start: does what the Unity player does for the game, and nothing more.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".islandgame");
            PlayerHost.Boot(dataPath);

            // Standard input is read on its own thread, as the touch screen and keys would deliver
            // input; the player loop goes on at its frame rate in between.
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!Application.QuitRequested)
            {
                EngineLoop.RunFor(1f / EngineLoop.FrameRate);
                string command;
                while (commands.TryTake(out command))
                {
                    if (!PlayerHost.Execute(command))
                    {
                        return Quit();
                    }
                }
                if (commands.IsCompleted)
                {
                    return Quit();
                }
            }
            return Quit();
        }

        static int Quit()
        {
            PlayerHost.Quit();
            return 0;
        }
    }
}
