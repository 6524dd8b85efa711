// The start: plays the Unity player's part (see README). It builds the scenes in code, runs the frames,
// feeds the keys read from standard input and prints the screen as text.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Host
{
    public static class Program
    {
        /// <summary>Seconds the game runs on after each command.</summary>
        const float Moment = 1f;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Boot(args.Length > 0 ? args[0] : "TitleScene");
            UnityPlayer.Run(Moment);
            Screen.Print(Console.Out);
            string line;
            while (!UnityPlayer.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (!Command(line.Trim())) continue;
                if (!UnityPlayer.HasQuit) Screen.Print(Console.Out);
            }
            // End of input: the window is closed.
            if (!UnityPlayer.HasQuit) UnityPlayer.Quit();
            return 0;
        }

        /// <summary>Sets the project-wide actions, registers the scenes and loads the first one.</summary>
        public static void Boot(string firstScene)
        {
            InputSystem.actions = new InputSystem_Actions().asset;
            Assets.Clear();
            Scenes.Register();
            UnityPlayer.Start(firstScene);
        }

        /// <summary>Runs one command: a control name, "hold KEY SECONDS", "wait SECONDS", "click NAME" or "quit".</summary>
        public static bool Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            switch (words[0])
            {
                case "quit":
                    UnityPlayer.Quit();
                    return true;
                case "wait":
                    UnityPlayer.Run(Seconds(words, 1));
                    return true;
                case "hold":
                    UnityPlayer.Press(words[1]);
                    UnityPlayer.Run(Seconds(words, 2));
                    UnityPlayer.Release(words[1]);
                    break;
                case "click":
                    GameObject target = GameObject.Find(words[1]);
                    if (target == null) { Console.WriteLine($"no object named {words[1]}"); return false; }
                    UnityEngine.InputSystem.LowLevel.InputFeed.Click(target);
                    break;
                default:
                    UnityPlayer.Tap(words[0]);
                    break;
            }
            UnityPlayer.Run(Moment);
            return true;
        }

        static float Seconds(string[] words, int index)
        {
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : Moment;
        }
    }
}
