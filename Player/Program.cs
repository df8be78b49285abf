using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// The host's part of Unity: loads the first scene, runs the frame loop, prints the log and delivers typed input as
    /// a finger would. Commands: click &lt;object name&gt; [n], slide &lt;slider name&gt; &lt;value&gt;, back,
    /// wait &lt;seconds&gt;, quit. When the input ends it runs on for the game time given on the command line (3 seconds
    /// by default), then exits; it exits too when the game quits.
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
                case "slide":
                    Slide(argument);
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
                    Console.WriteLine("unknown command: " + verb + " (click <object name> [n], slide <slider name> <value>, back, wait <seconds>, quit)");
                    break;
            }
        }

        /// <summary>
        /// Presses and releases a finger on the active object of that name, as the EventSystem would; a number after the
        /// name picks the n-th of several (the same button on each card), counting from 1 in the order they stand.
        /// </summary>
        private static void Click(string argument)
        {
            var name = argument;
            var space = argument.LastIndexOf(' ');
            int n;
            if (space < 0 || !int.TryParse(argument.Substring(space + 1), out n))
            {
                n = 1;
            }
            else
            {
                name = argument.Substring(0, space).TrimEnd();
            }
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
            if (target == null)
            {
                Console.WriteLine("no active object named " + name + (n > 1 ? " (" + n + ")" : ""));
                return;
            }
            var position = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(target.transform.position);
            var data = new PointerEventData(EventSystem.current) { position = position, pressPosition = position, clickCount = 1 };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Drags the handle of the active slider of that name to the value, as a finger would: the slider's own events fire.</summary>
        private static void Slide(string argument)
        {
            var space = argument.LastIndexOf(' ');
            float value;
            var slider = space < 0 ? null : UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Slider>().FirstOrDefault(s => s.name == argument.Substring(0, space).TrimEnd());
            if (slider == null || !float.TryParse(argument.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Console.WriteLine("no active slider and value in: " + argument);
                return;
            }
            slider.value = value;
        }
    }
}
