// Stand-in for the Unity player: boots the game on the stand-in engine and plays the commands read from standard input.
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

namespace UnityPlayer
{
    public static class Player
    {
        public static int Main(string[] args)
        {
            Run(Console.In, Console.Out);
            return 0;
        }

        public static void Run(TextReader commands, TextWriter output)
        {
            PlayerLoop.Boot(Assembly.Load("Assembly-CSharp"));
            string line;
            while (!Application.isQuitting && (line = commands.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                output.WriteLine("> " + line);
                if (line == "quit") break;
                Execute(line, output);
            }
            if (Application.isQuitting) output.WriteLine("Application.Quit: the player stops.");
        }

        /// <summary>
        /// Unlike a running Unity player, which advances frames on its own, frames pass here only
        /// when a frames or click command asks for them.
        /// </summary>
        private static void Frames(int count)
        {
            for (int i = 0; i < count && !Application.isQuitting; i++) PlayerLoop.RunFrame();
        }

        public static void Execute(string line, TextWriter output)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "frames": Frames(int.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "hold": Input.Press(Key(rest)); break;
                    case "release": Input.Release(Key(rest)); break;
                    case "tap": Input.Tap(Key(rest)); break;
                    case "mouse": Input.mousePositionValue = Point(rest); break;
                    case "mouseworld":
                        Camera camera = Camera.main;
                        if (camera == null) output.WriteLine("no main camera");
                        else Input.mousePositionValue = camera.WorldToScreenPoint(Point(rest));
                        break;
                    case "scroll": Input.Scroll(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "click": Click(rest, output); break;
                    case "look": output.Write(Look()); break;
                    default: output.WriteLine("unknown command: " + verb); break;
                }
            }
            catch (FormatException)
            {
                output.WriteLine("bad command: " + line);
            }
            catch (ArgumentException)
            {
                output.WriteLine("bad command: " + line);
            }
        }

        private static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        private static Vector3 Point(string text)
        {
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), 0f);
        }

        // Clicks the active Button, Toggle or IMGUI control labelled text, during one frame.
        private static void Click(string text, TextWriter output)
        {
            // The control is found by its label, not by what lies under the mouse: the first
            // Button or Toggle in FindObjectsOfType order whose first child Text, trimmed, equals
            // the text.
            Selectable target = UnityEngine.Object.FindObjectsOfType<Selectable>()
                .FirstOrDefault(s => (s is Button || s is Toggle) && Label(s.gameObject) == text);
            if (target != null)
            {
                if (!target.interactable) output.WriteLine("not interactable: " + text);
                else UnityEngine.Pointer.QueueClick(target.gameObject);
            }
            else if (IMGUIInput.shown.Any(shown => shown.text == text))
            {
                IMGUIInput.clickedLabel = text;
            }
            else
            {
                output.WriteLine("nothing to click: " + text);
                return;
            }
            Frames(1);
        }

        private static string Label(GameObject go)
        {
            Text text = go.GetComponentInChildren<Text>();
            return text != null ? text.text.Trim() : null;
        }

        // What the screen would show: scenes, active UI, siphonophores and other named objects.
        public static string Look()
        {
            StringBuilder sb = new StringBuilder();
            Scene active = SceneManager.GetActiveScene();
            sb.AppendLine("scenes: " + string.Join(", ", SceneManager.scenes.Where(s => s.loaded).Select(s => s.name + (s.handle == active.handle ? " (active)" : ""))));
            List<GameObject> roots = Engine.SceneObjects().Where(go => go.transform.parent == null && go.activeInHierarchy).ToList();
            StringBuilder ui = new StringBuilder();
            foreach (GameObject root in roots) DescribeUI(root, ui);
            if (ui.Length > 0) sb.Append("ui:\n").Append(ui);
            // The immediate-mode GUI last drawn, each control at its centre in the mouse's screen coordinates.
            if (IMGUIInput.shown.Count > 0) sb.Append("imgui:\n");
            foreach (IMGUIInput.Shown shown in IMGUIInput.shown)
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:F0}, {2:F0})", shown.text.Trim().Replace("\n", " / "), shown.screenRect.center.x, Screen.height - shown.screenRect.center.y));
            HashSet<GameObject> colonyParts = new HashSet<GameObject>();
            foreach (Siphonophore sipho in UnityEngine.Object.FindObjectsOfType<Siphonophore>())
            {
                colonyParts.Add(sipho.gameObject);
                string zooids = string.Join(", ", sipho.zooids.Where(z => z != null).GroupBy(z => z.zooidType)
                    .Select(g => g.Key + " x" + g.Count() + " (hp " + string.Join("/", g.Select(z => z.Health + ":" + z.MaxHealth)) + ")"));
                foreach (Zooid z in sipho.zooids) if (z != null) colonyParts.Add(z.gameObject);
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "siphonophore {0} at {1} heading {2:F0}, nutrition {3}: {4}",
                    sipho.name, Format(sipho.Position), sipho.Rotation, sipho.Nutrition, zooids.Length > 0 ? zooids : "no zooids"));
            }
            // What the screen shows: the objects drawn in the camera's view, by name, each with the one nearest its centre.
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector2 eye = camera.transform.position;
                Vector2 half = new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
                var shown = roots.Where(go => !(go.transform is RectTransform) && !colonyParts.Contains(go) && go.GetComponent<Zooid>() == null
                        && go.GetComponentsInChildren<Renderer>().Any(r => r.enabled)
                        && Mathf.Abs(go.transform.position.x - eye.x) <= half.x && Mathf.Abs(go.transform.position.y - eye.y) <= half.y)
                    .GroupBy(go => go.name).OrderBy(g => g.Key);
                foreach (var group in shown)
                {
                    GameObject nearest = group.OrderBy(go => ((Vector2)go.transform.position - eye).sqrMagnitude).First();
                    sb.AppendLine("on screen: " + group.Count() + " " + group.Key + ", nearest at " + Format(nearest.transform.position));
                }
            }
            return sb.ToString();
        }

        private static string Format(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", v.x, v.y);

        private static void DescribeUI(GameObject go, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return;
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable is Button || selectable is Toggle)
            {
                string state = selectable is Toggle toggle ? (toggle.isOn ? "[x] " : "[ ] ") : "";
                string[] texts = go.GetComponentsInChildren<Text>().Select(t => t.text.Trim()).Where(t => t.Length > 0).ToArray();
                string more = texts.Length > 1 ? " " + string.Join(" ", texts.Skip(1)) : "";
                string fills = string.Concat(go.GetComponentsInChildren<Image>().Where(i => i.gameObject != go && i.type == Image.Type.Filled)
                    .Select(i => " " + i.name + ": " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)));
                sb.AppendLine("  " + state + "[" + Label(go) + "]" + more + fills + (selectable.interactable ? "" : " (disabled)"));
                return;
            }
            if (selectable is Slider slider)
            {
                sb.AppendLine("  " + string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text)) + " (slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + ")");
                return;
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0f && text.text.Trim().Length > 0) sb.AppendLine("  " + text.text.Trim().Replace("\n", " / "));
            Image image = go.GetComponent<Image>();
            if (image != null && image.type == Image.Type.Filled) sb.AppendLine("  " + go.name + ": " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            foreach (Transform child in go.transform.children.ToList()) DescribeUI(child.gameObject, sb);
        }
    }
}
