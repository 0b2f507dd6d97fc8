// The start: plays the engine's part. It builds the scene, runs the frame loop and reads the
// commands that the device and the engine would deliver on standard input:
//   wait <seconds>    run frames for that much game time
//   click <name> [n]  press the active button of that name, or the n-th of several (the EventSystem's part)
//   touch down|move|up <x> <y>   the finger goes down, moves or lifts at a screen position
//   contact <a> <b>   a collision or trigger between two objects (see PlayField for the names)
//   pause / resume    the app goes to the background / comes back (OnApplicationPause)
//   back              the device's back key (Escape down for one frame)
//   screen            print the open screens and popups, the active texts and buttons and the play field
//   quit              send OnApplicationQuit, let the requests in flight finish and stop
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Core.Utils;
using GameServerStandIn;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // The game server stand-in, unless something already serves PLINKO_SERVER_URL.
            using GameServer server = GameServer.StartIfFree(WWW.ServerUrl, Path.Combine(Application.persistentDataPath, "server-stand-in"));
            var host = new GameHost();
            host.BuildScene();
            host.Run(Console.In, Console.Out);
            // The save that quitting sends lands before the server stand-in stops.
            WWW.WaitForRequestsInFlight();
            return 0;
        }
    }

    public class GameHost
    {
        /// <summary>
        /// Builds the boot scene: the objects the scene would hold.
        /// </summary>
        public void BuildScene()
        {
            BootScene.Build();
            Engine.Frame(Engine.FrameTime);
        }

        /// <summary>
        /// Reads commands until "quit" or the end of the input; the frame loop runs between them.
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (!Execute(words, output)) return;
            }
            Engine.Quit();
        }

        private static void PrintScreen(TextWriter output)
        {
            output.WriteLine("screens: " + string.Join(" > ", MonoSingleton<ScreenManager>.Instance.GetScreens().Select(s => s.name)));
            output.WriteLine("popups: " + string.Join(", ", Object.FindObjectsOfType<PopupBase>().Select(p => p.name)));
            foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.text.Length > 0))
                output.WriteLine("  text " + text.name + ": " + text.text.Replace("\n", " | "));
            foreach (Button button in Object.FindObjectsOfType<Button>().Where(b => b.interactable))
                output.WriteLine("  button " + button.name);
            PlayField.Print(output);
        }

        /// <summary>
        /// Runs one command; returns false on "quit".
        /// </summary>
        public bool Execute(string[] words, TextWriter output)
        {
            switch (words[0])
            {
                case "wait":
                    // A moment of real time a frame, so that the server's answers arrive as they would.
                    for (float left = float.Parse(words[1], CultureInfo.InvariantCulture); left > 0; left -= Engine.FrameTime)
                    {
                        Engine.Frame(Engine.FrameTime);
                        Thread.Sleep(2);
                    }
                    break;
                case "click":
                    // "click <name> <n>" presses the n-th of several buttons of that name (e.g. level cells), else the last.
                    Button[] named = Object.FindObjectsOfType<Button>().Where(b => b.name == words[1] && b.interactable).ToArray();
                    Button button = words.Length > 2 ? named.ElementAtOrDefault(int.Parse(words[2]) - 1) : named.LastOrDefault();
                    output.WriteLine(button != null && button.Press() ? "clicked " + words[1] : "no button " + words[1]);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "screen":
                    PrintScreen(output);
                    break;
                case "touch":
                    // The device's part: the pointer goes down, moves or goes up; the game sees it on the next frame.
                    bool? down = words[1] == "down" ? true : words[1] == "up" ? false : (bool?)null;
                    Input.SetPointer(new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)), down);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "contact":
                    // The physics engine's part: two objects touch (names as PlayField.Find takes them).
                    var firsts = PlayField.Find(words[1]);
                    GameObject second = PlayField.Find(words[2]).FirstOrDefault();
                    if (firsts.Count == 0 || second == null) output.WriteLine("no object: " + (firsts.Count == 0 ? words[1] : words[2]));
                    else foreach (GameObject first in firsts) Engine.Contact(first, second);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "quit":
                    Engine.Quit();
                    output.WriteLine("bye");
                    return false;
                default:
                    output.WriteLine("unknown command: " + string.Join(" ", words));
                    break;
            }
            return true;
        }
    }
}
