// Stand-in for the Unity player, headless: runs the frames and the typed commands read from
// standard input (see README), one command per line, until the input ends or the game quits.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FairyGUI;

namespace UnityEngine
{
    public static class CommandLoop
    {
        public static void Run(TextReader input, TextWriter output)
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            PlayerLoop.RunFrame();
            string line;
            while (!quit && (line = input.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                try
                {
                    Execute(words, output);
                }
                catch (Exception e)
                {
                    output.WriteLine($"error: {line}: {e.Message}");
                    Console.Error.WriteLine(e);
                }
            }
        }

        public static void Execute(string[] words, TextWriter output)
        {
            string Arg(int i) => i < words.Length ? words[i] : throw new ArgumentException("missing argument");
            float Number(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
            GObject Ui(int i) => UIHost.Find(Arg(i)) ?? throw new ArgumentException($"no UI object at '{Arg(i)}'");

            switch (words[0])
            {
                case "frames":
                    Frames((int)Number(1));
                    return;
                case "wait":
                    Frames((int)Math.Round(Number(1) / Time.fixedUnscaledDeltaTime));
                    return;
                case "click" when words.Length > 1:
                    UIHost.Click(Ui(1));
                    break;
                case "rclick" when words.Length > 1:
                    UIHost.Click(Ui(1), 1);
                    break;
                case "lclick":
                case "rclick":
                    int button = words[0] == "lclick" ? 0 : 1;
                    Input.SetMouseButton(button, true);
                    UIHost.ClickStage(button);
                    PlayerLoop.RunFrame();
                    Input.SetMouseButton(button, false);
                    break;
                case "hover":
                    UIHost.Hover(Ui(1));
                    break;
                case "drag":
                    UIHost.Drag(Ui(1), Ui(2));
                    break;
                case "point":
                    var screen = Camera.main.WorldToScreenPoint(new Vector3(Number(1), 0, Number(2)));
                    Input.SetMousePosition(new Vector3(screen.x, screen.y, 0));
                    UIHost.Hover(null);
                    break;
                case "mouse":
                    Input.SetMousePosition(new Vector3(Number(1), Number(2), 0));
                    UIHost.Hover(null);
                    break;
                case "scroll":
                    Input.SetScrollDelta(new Vector2(0, Number(1)));
                    break;
                case "key":
                    var keys = words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
                    foreach (var key in keys)
                        Input.PressKey(key);
                    bool Held(KeyCode a, KeyCode b) => keys.Contains(a) || keys.Contains(b);
                    UIHost.KeyDown(keys.Last(), Held(KeyCode.LeftControl, KeyCode.RightControl), Held(KeyCode.LeftShift, KeyCode.RightShift), Held(KeyCode.LeftAlt, KeyCode.RightAlt));
                    break;
                case "ui":
                    output.Write(UIHost.Dump());
                    return;
                case "scene":
                    foreach (var go in Object.FindObjectsOfType<GameObject>())
                    {
                        var p = go.transform.position;
                        var yaw = Mathf.RoundToInt(go.transform.eulerAngles.y) % 360;
                        output.WriteLine(FormattableString.Invariant($"{PathOf(go.transform)} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##})") + (yaw != 0 ? $" rotation {yaw}" : ""));
                    }
                    return;
                default:
                    throw new ArgumentException("unknown command");
            }
            PlayerLoop.RunFrame();
        }

        static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                PlayerLoop.RunFrame();
        }
    }
}
