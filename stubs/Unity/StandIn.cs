// Stand-in for the Unity player on the phone: the frame loop, and a typed console for the touch screen and sensors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;
        public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorriVia");
        /// <summary>Every line the app logged, for tests to read.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool Echo = true;
        public static TextReader Input = Console.In;
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        private static bool firstFrameDone;

        public static void Print(string line)
        {
            lock (Log) Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        internal static string ReadLine() => Input.ReadLine();

        internal static void ScheduleDestroy(Object obj, float time) => destroys.Add((obj, time));

        static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in All(child.gameObject)) yield return g;
        }
        static List<MonoBehaviour> Running() => GameObject.roots.ToList().SelectMany(All)
            .Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        public static void Frame()
        {
            foreach (MonoBehaviour m in Running())
                if (!m.started && m.isActiveAndEnabled && m.awoken)
                {
                    m.started = true;
                    if (m.Invoke("Start") is System.Collections.IEnumerator routine) m.StartCoroutine(routine);
                }
            if (!firstFrameDone)
            {
                firstFrameDone = true;
                SendPause(false);
            }
            foreach (MonoBehaviour m in Running())
                if (m.started && m.isActiveAndEnabled) m.Invoke("Update");
            RunCoroutines(false);
            RunCoroutines(true);
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                Object.DestroyImmediate(d.obj);
            }
            UnityEngine.Input.keysDown.Clear();
            UnityEngine.Input.scroll = Vector2.zero;
            UnityEngine.Input.currentTouches = UnityEngine.Input.currentTouches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
            // Each frame adds exactly one sixtieth of a second to game time, however long the
            // frame really took, unlike Unity's Time.time, which follows the real clock.
            Time.time += FrameTime;
            Time.frameCount++;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour m in Running())
                foreach (Coroutine co in m.coroutines.ToList())
                    if (co.Ready(endOfFrame)) co.Step();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));

        /// <summary>Runs frames until the condition holds or the time (in frames' seconds) runs out; gives the condition.</summary>
        public static bool WaitFor(Func<bool> condition, float seconds = 10f)
        {
            for (int i = 0; i < seconds / FrameTime && !condition(); i++)
            {
                Frame();
                if (!condition()) System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        public static void SendPause(bool paused)
        {
            foreach (MonoBehaviour m in Running()) m.Invoke("OnApplicationPause", paused);
        }

        /// <summary>Quits: PlayerPrefs saved, every object destroyed, so that a new scene's singletons take over.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour m in Running()) m.Invoke("OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (GameObject root in GameObject.roots.ToList()) root.DestroyNow();
            destroys.Clear();
            PlayerPrefs.Forget();
            AndroidDevice.Reset();
            ArDevice.Reset();
            UnityEngine.Input.currentTouches = new Touch[0];
            firstFrameDone = false;
        }

        /// <summary>A name, or a path from a named object (roots first, then active ones); NAME#2 is the second of that name.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            string[] nth = parts[0].Split('#');
            int index = nth.Length > 1 ? int.Parse(nth[1]) - 1 : 0;
            GameObject found = GameObject.roots.ToList().SelectMany(All).Where(g => g.name == nth[0])
                .OrderBy(g => g.transform.parent == null ? 0 : 1).ThenBy(g => g.activeInHierarchy ? 0 : 1).Skip(index).FirstOrDefault();
            for (int i = 1; i < parts.Length && found != null; i++) found = found.transform.Find(parts[i])?.gameObject;
            return found;
        }

        /// <summary>Reads console commands until quit or the end of input.</summary>
        public static void RunConsole()
        {
            Frame();
            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) { Frame(); continue; }
                if (!Command(line)) break;
            }
            Quit();
        }

        /// <summary>Runs one console command; false on quit.</summary>
        public static bool Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : "";
            Print("> " + line);
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "tree": Print(Tree()); break;
                    case "show": Print(Show(Target(line.Substring(5).Trim()))); break;
                    case "click": Check(UiConsole.Click(Target(line.Substring(6).Trim())), "no button"); Frame(); break;
                    case "type": Check(UiConsole.Type(Target(words[1]), line.Substring(line.IndexOf(words[1], 5) + words[1].Length).TrimStart()), "no input field"); Frame(); break;
                    case "focus": Check(UiConsole.Focus(Target(line.Substring(6).Trim())), "no input field"); Frame(); break;
                    case "key":
                        foreach (string k in words.Skip(1)) UnityEngine.Input.keysDown.Add(Enum.Parse<KeyCode>(k));
                        Frame();
                        break;
                    case "touch": SetTouches(words.Skip(1), TouchPhase.Began); Frame(); break;
                    case "move": SetTouches(words.Skip(1), TouchPhase.Moved); Frame(); break;
                    case "lift":
                        UnityEngine.Input.currentTouches = UnityEngine.Input.currentTouches.Select(t => { t.phase = TouchPhase.Ended; t.deltaPosition = Vector2.zero; return t; }).ToArray();
                        UnityEngine.Input.mouseHeld = false;
                        Frame();
                        break;
                    case "scroll": UnityEngine.Input.scroll = new Vector2(0, Number(words[1])); Frame(); break;
                    case "wait": Wait(Number(words[1])); break;
                    case "intent": AndroidDevice.Share(words.Skip(1).ToArray()); SendPause(false); Frame(); break;
                    case "plane": ArDevice.Plane(words[1], new Vector3(Number(words[2]), Number(words[3]), Number(words[4])), Number(words[5])); Frame(); break;
                    case "pose": ArDevice.Pose(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])), Number(words[4]), Number(words[5])); Frame(); break;
                    case "light": ArDevice.Light(Number(words[1])); Frame(); break;
                    case "keyboard": AndroidDevice.KeyboardHeight = (int)Number(words[1]); Frame(); break;
                    case "pause": SendPause(true); Frame(); break;
                    case "resume": SendPause(false); Frame(); break;
                    default: Print("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (!(e is ConsoleError))
            {
                Print("error: " + e.Message);
            }
            catch (ConsoleError e)
            {
                Print("error: " + e.Message);
            }
            return true;
        }

        class ConsoleError : Exception { public ConsoleError(string m) : base(m) { } }
        static void Check(bool ok, string message) { if (!ok) throw new ConsoleError(message); }
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static GameObject Target(string path) => Find(path) ?? throw new ConsoleError("no object " + path);

        static void SetTouches(IEnumerable<string> points, TouchPhase phase)
        {
            Touch[] old = UnityEngine.Input.currentTouches;
            UnityEngine.Input.currentTouches = points.Select((p, i) =>
            {
                string[] xy = p.Split(',');
                var pos = new Vector2(Number(xy[0]), Number(xy[1]));
                Vector2 before = i < old.Length ? old[i].position : pos;
                return new Touch { fingerId = i, position = pos, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - before, phase = phase, tapCount = 1 };
            }).ToArray();
            UnityEngine.Input.mouse = UnityEngine.Input.currentTouches[0].position;
            UnityEngine.Input.mouseHeld = true;
        }

        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in GameObject.roots.ToList().Where(g => g.activeInHierarchy)) Tree(root, 0, sb);
            return sb.ToString().TrimEnd();
        }
        static void Tree(GameObject go, int depth, StringBuilder sb)
        {
            string states = string.Join("; ", go.components.Select(c => c.Describe()).Where(d => d != null));
            sb.Append(new string(' ', depth * 2)).Append(go.name).Append(states.Length > 0 ? "  [" + states + "]" : "").AppendLine();
            foreach (Transform child in go.transform.children.Where(c => c.gameObject.activeSelf)) Tree(child.gameObject, depth + 1, sb);
        }

        public static string Show(GameObject go)
        {
            Transform t = go.transform;
            var sb = new StringBuilder();
            sb.AppendLine(go.name + (go.activeInHierarchy ? " active" : " inactive") + " layer " + go.layer);
            Vector3 scale = t.lossyScale;
            sb.AppendLine("position " + t.position + " rotation " + t.eulerAngles + " scale " + string.Format(CultureInfo.InvariantCulture, "({0:0.####}, {1:0.####}, {2:0.####})", scale.x, scale.y, scale.z));
            foreach (Component c in go.components)
                sb.AppendLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + (c.Describe() is string d ? ": " + d : ""));
            return sb.ToString().TrimEnd();
        }
    }
}
