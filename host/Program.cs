// The start: plays the engine's part. It builds the scene, runs the frame loop and reads the
// commands that the device and the engine would deliver on standard input:
//   wait <seconds>    run frames for that much time
//   quit              send OnApplicationQuit and stop
using System;
using System.Globalization;
using System.IO;
using GameServerStandIn;
using UnityEngine;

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
            return 0;
        }
    }

    public class GameHost
    {
        /// <summary>Builds the boot scene: the objects the scene would hold.</summary>
        public void BuildScene()
        {
            Scene.AudioManager();
            Engine.Frame(Engine.FrameTime);
        }

        /// <summary>Reads commands until "quit" or the end of the input; the frame loop runs between them.</summary>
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

        /// <summary>Runs one command; returns false on "quit".</summary>
        public bool Execute(string[] words, TextWriter output)
        {
            switch (words[0])
            {
                case "wait":
                    Engine.Advance(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "touch":
                    // The device's part: the pointer goes down, moves or goes up; the game sees it on the next frame.
                    bool? down = words[1] == "down" ? true : words[1] == "up" ? false : (bool?)null;
                    Input.SetPointer(new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)), down);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "contact":
                    // The physics engine's part: two objects touch.
                    GameObject first = GameObject.Find(words[1]), second = GameObject.Find(words[2]);
                    if (first == null || second == null) output.WriteLine("no object: " + (first == null ? words[1] : words[2]));
                    else Engine.Contact(first, second);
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
