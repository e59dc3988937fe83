// Stand-in for the device and the person at it: the host loop that plays Unity's part. It runs frames
// of a fixed length, paced to the wall clock in the program and unpaced when a test steps it, and
// between frames carries out typed commands (the mouse, touch screen and keys):
//   press NAME            click a button or toggle        fill NAME TEXT    type into an input field
//   drag FROM TO          drag between objects or x,y     keys K1 K2 ...    hold keys for one frame
//   wait SECONDS          let the game run                look              print what the screen shows
//   pause                 the application is paused (OnApplicationPause)
// NAME is an object's name, optionally with a parent ("Parent/Name") and a number among equals ("Name#2").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static TextWriter Out = Console.Out;

        /// <summary>Runs frames paced to the wall clock, carrying out the commands read from input; ends with the input.</summary>
        public static void Run(TextReader input)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            long frame = 0;
            IEnumerator<bool> current = null;
            while (true)
            {
                if (current == null && lines.TryTake(out string next))
                {
                    current = Execute(next).GetEnumerator();
                }
                if (current != null && !current.MoveNext())
                {
                    current = null;
                    continue;
                }
                if (current == null && lines.IsCompleted)
                {
                    return;
                }
                Engine.Frame();
                frame++;
                int wait = (int)(frame * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>Carries out one typed command at once, running the frames it takes (tests).</summary>
        public static void Do(string command)
        {
            foreach (bool step in Execute(command))
            {
                Engine.Frame();
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>A command as steps: each step is followed by one frame.</summary>
        public static IEnumerable<bool> Execute(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                yield break;
            }
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
            switch (words[0])
            {
                case "press":
                    Press(rest);
                    yield return true;
                    break;
                case "fill":
                    int space = rest.IndexOf(' ');
                    InputField field = Find(space < 0 ? rest : rest.Substring(0, space))?.GetComponent<InputField>();
                    if (field == null)
                    {
                        Out.WriteLine("? no input field " + rest);
                        yield break;
                    }
                    field.text = space < 0 ? string.Empty : rest.Substring(space + 1);
                    yield return true;
                    break;
                case "drag":
                    if (words.Length != 3)
                    {
                        Out.WriteLine("? drag FROM TO");
                        yield break;
                    }
                    foreach (bool step in Drag(words[1], words[2]))
                    {
                        yield return step;
                    }
                    break;
                case "keys":
                    List<KeyCode> keys = new List<KeyCode>();
                    foreach (string k in words.Skip(1))
                    {
                        if (Enum.TryParse(k, true, out KeyCode key))
                        {
                            keys.Add(key);
                        }
                        else
                        {
                            Out.WriteLine("? no key " + k);
                        }
                    }
                    Input.PressKeys(keys);
                    yield return true;
                    Input.ReleaseAll();
                    break;
                case "wait":
                    float seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f;
                    for (int i = 0; i < seconds / Engine.FrameTime; i++)
                    {
                        yield return true;
                    }
                    break;
                case "look":
                    Out.Write(Look());
                    break;
                case "pause":
                    // Only the pause with true is sent here, and the later resume with false that
                    // Unity sends never follows.
                    Engine.Broadcast("OnApplicationPause", true);
                    yield return true;
                    break;
                default:
                    Out.WriteLine("? unknown command: " + words[0]);
                    break;
            }
        }

        private static void Press(string name)
        {
            GameObject go = Find(name, g => g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null);
            Selectable selectable = go?.GetComponent<Selectable>();
            if (selectable == null || !selectable.enabled)
            {
                Out.WriteLine("? nothing to press named " + name);
                return;
            }
            if (!selectable.interactable)
            {
                Out.WriteLine("? " + name + " is disabled");
                return;
            }
            // A press only invokes onClick or changes the toggle, while a click in Unity's event
            // system also reaches the object's pointer down, up and click handlers.
            Handle("press " + name, () =>
            {
                if (selectable is Button button)
                {
                    button.onClick.Invoke();
                }
                else if (selectable is Toggle toggle)
                {
                    // In a group a press always turns the toggle on, while Unity turns it off
                    // again when the group allows switching off.
                    toggle.isOn = toggle.group != null || !toggle.isOn;
                }
            });
        }

        /// <summary>Runs an input handler; like Unity's event system, an exception is logged and the game goes on.</summary>
        private static void Handle(string what, Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Engine.LogException(what, e);
            }
        }

        private static IEnumerable<bool> Drag(string from, string to)
        {
            GameObject source = Find(from);
            Vector3? startPoint = PointOf(from, source);
            Vector3? endPoint = PointOf(to, Find(to));
            if (startPoint == null || endPoint == null)
            {
                yield break;
            }
            Vector3 start = startPoint.Value;
            Vector3 end = endPoint.Value;
            PointerEventData data = new PointerEventData { position = start };
            Input.SetMouse(start, true);
            Send<IPointerDownHandler>(source, h => h.OnPointerDown(data));
            Send<IBeginDragHandler>(source, h => h.OnBeginDrag(data));
            yield return true;
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                data.position = Vector3.Lerp(start, end, i / (float)steps);
                Input.SetMouse(data.position, true);
                Send<IDragHandler>(source, h => h.OnDrag(data));
                yield return true;
            }
            // No OnPointerUp is sent on release, while Unity's event system sends it to the object
            // that was pressed.
            Input.SetMouse(end, false);
            // OnDrop goes to every drop handler in the scene, while Unity's event system sends it
            // only to the object under the pointer.
            foreach (IDropHandler drop in Object.FindObjectsOfType<Behaviour>().OfType<IDropHandler>().ToList())
            {
                Handle("drop", () => drop.OnDrop(data));
            }
            Send<IEndDragHandler>(source, h => h.OnEndDrag(data));
            yield return true;
        }

        private static void Send<T>(GameObject target, Action<T> call)
        {
            if (target == null)
            {
                return;
            }
            foreach (Component c in target.components.ToArray())
            {
                if (c is T handler)
                {
                    Handle(typeof(T).Name, () => call(handler));
                }
            }
        }

        private static Vector3? PointOf(string spec, GameObject go)
        {
            if (go != null)
            {
                return ScreenPoint(go);
            }
            string[] xy = spec.Split(',');
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                return new Vector3(x, y, 0f);
            }
            Out.WriteLine("? nothing on the screen named " + spec);
            return null;
        }

        /// <summary>Where an object is on the screen: UI objects live in screen points, others are seen by the main camera.</summary>
        public static Vector3 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform || Camera.main == null)
            {
                return go.transform.position;
            }
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>The active object named so ("Name", "Parent/Name", "Name#2"), among those that pass the filter.</summary>
        public static GameObject Find(string spec, Func<GameObject, bool> filter = null)
        {
            int index = 1;
            int hash = spec.LastIndexOf('#');
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out int n))
            {
                index = n;
                spec = spec.Substring(0, hash);
            }
            string[] path = spec.Split('/');
            int seen = 0;
            foreach (GameObject go in InHierarchyOrder())
            {
                if (go.name == path[path.Length - 1] && HasAncestors(go, path) && (filter == null || filter(go)) && ++seen == index)
                {
                    return go;
                }
            }
            return null;
        }

        private static bool HasAncestors(GameObject go, string[] path)
        {
            Transform t = go.transform.parent;
            for (int i = path.Length - 2; i >= 0; i--)
            {
                while (t != null && t.gameObject.name != path[i])
                {
                    t = t.parent;
                }
                if (t == null)
                {
                    return false;
                }
                t = t.parent;
            }
            return true;
        }

        private static List<GameObject> InHierarchyOrder()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in Engine.SceneObjects())
            {
                if (root.transform.parent == null)
                {
                    Collect(root, result);
                }
            }
            return result;
        }

        private static void Collect(GameObject go, List<GameObject> result)
        {
            if (!go.activeSelf)
            {
                return;
            }
            result.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, result);
            }
        }

        /// <summary>What a person would read on the screen.</summary>
        public static string Look()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("-- screen at " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
            Dictionary<string, int> counts = new Dictionary<string, int>();
            List<GameObject> all = InHierarchyOrder();
            foreach (GameObject go in all)
            {
                counts[go.name] = counts.TryGetValue(go.name, out int c) ? c + 1 : 1;
            }
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (GameObject go in all)
            {
                seen[go.name] = seen.TryGetValue(go.name, out int s) ? s + 1 : 1;
                string label = counts[go.name] > 1 ? go.name + "#" + seen[go.name] : go.name;
                foreach (Component comp in go.components)
                {
                    string line = Describe(comp, label);
                    if (line != null)
                    {
                        sb.AppendLine(line);
                    }
                }
            }
            return sb.ToString();
        }

        private static string Describe(Component comp, string label)
        {
            switch (comp)
            {
                case Text text when text.enabled && text.text.Length > 0:
                    return "text   " + label + ": " + text.text.Replace("\n", " / ");
                case Button button when button.enabled:
                    return "button " + label + (button.interactable ? string.Empty : " (disabled)");
                case Toggle toggle:
                    return "toggle " + label + (toggle.isOn ? " on" : " off");
                case InputField field:
                    return "input  " + label + ": " + field.text;
                case Image image when image.IsBar:
                    return "bar    " + label + " " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
                case Image image when image.enabled && Hex(image.color) != "#FFFFFF":
                    return "image  " + label + ": " + Hex(image.color);
                case SpriteRenderer sprite:
                    Vector3 scale = sprite.transform.localScale;
                    return "sprite " + label + ": " + (sprite.sprite == null ? "-" : sprite.sprite.name) + " " + Hex(sprite.color) + " " + scale.x.ToString("0.00", CultureInfo.InvariantCulture) + "x" + scale.y.ToString("0.00", CultureInfo.InvariantCulture);
                case Animator animator when animator.enabled:
                    return "anim   " + label + ": " + animator.Shown();
                case TextMesh mesh when !string.IsNullOrEmpty(mesh.text):
                    return "text   " + label + ": " + mesh.text;
                case ParticleSystem effect when effect.isPlaying:
                    return "effect " + label;
                case Collider _:
                case IBeginDragHandler _:
                    Vector3 p = ScreenPoint(comp.gameObject);
                    return "point  " + label + " " + ((int)p.x) + "," + ((int)p.y);
                default:
                    return null;
            }
        }

        private static string Hex(Color c)
        {
            Func<float, string> hex = v => Mathf.RoundToInt(Mathf.Clamp01(v) * 255).ToString("X2");
            return "#" + hex(c.r) + hex(c.g) + hex(c.b) + (hex(c.a) == "FF" ? string.Empty : hex(c.a));
        }
    }
}
