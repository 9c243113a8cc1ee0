// Stand-in for Unity's Resources: assets are the files of the output folder Resources/ (text files become TextAssets, sound files AudioClips).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string path;
        string m_text;
        /// <summary>
        /// The argument is a file path whose contents are read on the first access to text, unlike
        /// Unity's TextAsset constructor, whose argument is the text itself.
        /// </summary>
        public TextAsset(string path) { this.path = path; name = Path.GetFileNameWithoutExtension(path); }
        public string text { get { return m_text ??= File.ReadAllText(path); } }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg" };

        static Object Create(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(audioExt, ext) >= 0) return new AudioClip(Path.GetFileNameWithoutExtension(file));
            return new TextAsset(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Path.Combine(root, path));
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                if (Create(file) is T t) return t;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return list.ToArray();
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                if (Create(file) is T t) list.Add(t);
            return list.ToArray();
        }
    }
}
