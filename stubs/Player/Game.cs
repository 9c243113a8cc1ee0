// Stand-in for the Unity player: builds the scene Unity would load, runs the frame loop, and takes the typed commands (screen/click/type/wait/quit).
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using FairyGUI;
using UnityEngine;

namespace Player
{
    public static class Game
    {
        public const float FrameTime = 1f / 30f;
        public static bool quit;

        /// <summary>Builds the scene (DarkHero with BmobUnity, the camera with CFPManager and the filters) and runs the first frames.</summary>
        public static string Boot(string dataPath, int? seed = null)
        {
            return Capture(() =>
            {
                quit = false;
                FrameLoop.Reset();
                GRoot.Reset();
                if (dataPath != null) Application.persistentDataPath = Path.GetFullPath(dataPath);
                if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
                Application.quitting += () => quit = true;

                var camera = new GameObject("Main Camera");
                foreach (var type in typeof(CameraFilterPack_FX_Glitch1).Assembly.GetTypes())
                    if (type.Name.StartsWith("CameraFilterPack_")) camera.AddComponent(type);
                camera.AddComponent<CFPManager>();

                var go = new GameObject("DarkHero");
                go.AddComponent<DarkHero>();
                go.AddComponent<cn.bmob.api.BmobUnity>();
                Frames(3);
            });
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public static string Execute(string line)
        {
            return Capture(() =>
            {
                line = line.Trim();
                int sp = line.IndexOf(' ');
                string cmd = sp < 0 ? line : line.Substring(0, sp);
                string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                switch (cmd)
                {
                    case "": break;
                    case "screen": Console.Write(Screen()); break;
                    case "click": Click(arg); break;
                    case "type":
                        int s2 = arg.IndexOf(' ');
                        TypeText(s2 < 0 ? arg : arg.Substring(0, s2), s2 < 0 ? "" : arg.Substring(s2 + 1));
                        break;
                    // Waiting counts fixed 1/30 s frames rather than real time, rounded up to
                    // whole frames: wait 1 runs 30 frames.
                    case "wait": Frames((int)Math.Ceiling(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / FrameTime)); break;
                    case "quit": quit = true; break;
                    default: Console.WriteLine("unknown command: " + cmd); break;
                }
            });
        }

        static string Capture(Action action)
        {
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                UnityEngine.Debug.LogException(e);
            }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n && !quit; i++)
            {
                WaitForServer();
                try { FrameLoop.Step(FrameTime); }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        /// <summary>Frames run faster than real time: while a request to the game server is out, wait (at most half a second a frame) for its reply, so game time does not run ahead of the network.</summary>
        static void WaitForServer()
        {
            var net = GameObject.Find("NetManager")?.GetComponent<NetManager>();
            var until = DateTime.UtcNow.AddSeconds(0.5);
            while (net != null && net.IsBusy() && !net.HasReply() && DateTime.UtcNow < until) System.Threading.Thread.Sleep(1);
        }

        static GObject Find(string path, out string refusal)
        {
            refusal = null;
            string[] parts = path.Split('/');
            GObject found = null;
            foreach (var top in GRoot.inst.GetChildren())
                if (top.name == parts[0]) found = top;
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                var com = found as GComponent;
                if (com == null) { found = null; break; }
                found = int.TryParse(parts[i], out int index)
                    ? (index >= 0 && index < com.numChildren ? com.GetChildAt(index) : null)
                    : com.GetChild(parts[i]);
            }
            if (found == null) { refusal = "no such object: " + path; return null; }
            if (!GRoot.inst.touchable) refusal = "refused: the screen is locked";
            // a full-screen blocking view on top (the ban, the loading lock: sortingOrder 200) takes every touch below it
            var own = found;
            while (own.parent != null && own.parent != GRoot.inst) own = own.parent;
            var tops = GRoot.inst.GetChildren();
            // Unlike a hit test, covering depends only on order and sortingOrder, not on bounds:
            // with top-level views [Main, Ban at 200], anything inside Main is refused while Ban
            // is visible, though Ban's own children stay clickable.
            for (int i = System.Array.IndexOf(tops, own) + 1; i < tops.Length && refusal == null; i++)
                if (tops[i].visible && tops[i].sortingOrder >= 200) refusal = "refused: covered by " + tops[i].name;
            for (var o = found; o != null && refusal == null; o = o.parent)
            {
                if (!o.visible) refusal = "refused: " + (o.name ?? path) + " is hidden";
                else if (!o.touchable) refusal = "refused: " + (o.name ?? path) + " is not touchable";
            }
            return found;
        }

        static void Click(string path)
        {
            var target = Find(path, out string refusal);
            if (refusal != null) { Console.WriteLine(refusal); return; }
            // FairyGUI's stage closes popups on a touch outside them; calling CheckPopups by hand
            // keeps that step before the click.
            GRoot.inst.CheckPopups(target);
            // Only onClick fires, with no touch-begin or touch-end events as a real FairyGUI touch
            // would dispatch.
            target.onClick.Call();
            Frames(3);
        }

        static void TypeText(string path, string text)
        {
            var target = Find(path, out string refusal) as GTextInput;
            if (refusal != null || target == null) { Console.WriteLine(refusal ?? "not a text input: " + path); return; }
            target.text = text;
            Frames(1);
        }

        /// <summary>Every shown view and popup as an indented tree: names, titles and texts (UBB stripped), list items by index.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var top in GRoot.inst.GetChildren()) Print(sb, top, top.name, 0);
            return sb.ToString();
        }

        static readonly Regex ubb = new Regex(@"\[/?(color|size|b|i|u|url|img)(=[^\]]*)?\]");

        static string Plain(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return ubb.Replace(text, "").Replace("\r", "").Replace("\n", " | ").Trim(' ', '|');
        }

        static bool Print(StringBuilder sb, GObject obj, string label, int depth)
        {
            if (!obj.visible) return false;
            var mark = new StringBuilder();
            string text = obj is GComponent && !(obj is GButton) && !(obj is GLabel) ? "" : Plain(obj.text);
            // a button/label shows its title children that are visible (a second "title" may carry the text)
            if ((obj is GButton || obj is GLabel) && obj is GComponent tc && tc.GetChild("title") != null)
                text = string.Join(" | ", System.Array.ConvertAll(System.Array.FindAll(tc.GetChildren(), c => c.name == "title" && c.visible && Plain(c.text).Length > 0), c => Plain(c.text)));
            if (obj.grayed) mark.Append(" (grayed)");
            if (!obj.touchable) mark.Append(" (locked)");
            var inner = new StringBuilder();
            bool any = text.Length > 0 || obj is GButton;
            if (obj is GComponent com)
            {
                var children = com.GetChildren();
                for (int i = 0; i < children.Length; i++)
                {
                    var c = children[i];
                    if ((obj is GButton || obj is GLabel) && c.name == "title") continue;
                    any |= Print(inner, c, obj is GList ? "[" + i + "]" : c.name, depth + 1);
                }
                // a list of blank markers (e.g. the battle's move/attack/stand squares): the indexes of the shown ones
                var shown = new System.Collections.Generic.List<int>();
                for (int i = 0; i < children.Length; i++) if (children[i].visible) shown.Add(i);
                if (obj is GList && inner.Length == 0 && shown.Count > 0 && shown.Count < children.Length)
                {
                    text = "shown " + string.Join(" ", shown);
                    any = true;
                }
            }
            if (!any) return false;
            sb.Append(new string(' ', depth * 2)).Append(label);
            if (text.Length > 0) sb.Append(": ").Append(text);
            sb.Append(mark).Append('\n').Append(inner);
            return true;
        }
    }
}
