using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// The host's part of Unity: loads the first scene, runs the frame loop, prints the log and delivers typed input as
    /// a finger would. Commands: click &lt;object name&gt;, back, wait &lt;seconds&gt;, quit. When the input ends it runs
    /// on for the game time given on the command line (3 seconds by default), then exits; it exits too when the game
    /// quits.
    /// </summary>
    public static class Program
    {
        private const float CommandSettleTime = 0.5f;

        public static int Main(string[] args)
        {
            var runOn = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3f;

            FirstScene.Load();
            ScreenLog.Start();
            Run(1f);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + command);
                if (command == "quit")
                {
                    return 0;
                }
                Execute(command);
                if (Application.isQuitting)
                {
                    return 0;
                }
            }

            Run(runOn);
            return 0;
        }

        /// <summary>Runs frames for that game time at the pace of real time, as a player on a device does.</summary>
        private static void Run(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameStep));
            for (var i = 1; i <= frames && !Application.isQuitting; i++)
            {
                EngineLoop.Frame();
                var ahead = TimeSpan.FromSeconds(i * EngineLoop.FrameStep) - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                {
                    System.Threading.Thread.Sleep(ahead);
                }
            }
        }

        private static void Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var argument = space < 0 ? "" : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "click":
                    Click(argument);
                    Run(CommandSettleTime);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    Run(CommandSettleTime);
                    break;
                case "wait":
                    Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("unknown command: " + verb + " (click <object name>, back, wait <seconds>, quit)");
                    break;
            }
        }

        /// <summary>Presses and releases a finger on the active object of that name, as the EventSystem would.</summary>
        private static void Click(string name)
        {
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
            if (target == null)
            {
                Console.WriteLine("no active object named " + name);
                return;
            }
            var position = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(target.transform.position);
            var data = new PointerEventData(EventSystem.current) { position = position, pressPosition = position, clickCount = 1 };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }
    }
}
