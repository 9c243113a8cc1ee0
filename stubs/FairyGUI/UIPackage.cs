// Stand-in for FairyGUI's UIPackage and UIObjectFactory: packages are XML files under Resources/, components are built into GObject trees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace FairyGUI
{
    public static class UIObjectFactory
    {
        static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();

        /// <summary>Components with this URL ("ui://Package/Component") are created as <paramref name="type"/> (a GComponent subclass).</summary>
        public static void SetPackageItemExtension(string url, Type type)
        {
            if (type == null || !typeof(GComponent).IsAssignableFrom(type))
                throw new ArgumentException("FairyGUI: extension of " + url + " must derive GComponent: " + type);
            extensions[url] = type;
        }

        internal static Type GetExtension(string pkgName, string resName)
        {
            return extensions.TryGetValue("ui://" + pkgName + "/" + resName, out Type t) ? t : null;
        }
    }

    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> byName = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, UIPackage> byPath = new Dictionary<string, UIPackage>();

        readonly Dictionary<string, XElement> components = new Dictionary<string, XElement>();

        public string name { get; }
        public string assetPath { get; }

        UIPackage(string name, string assetPath)
        {
            this.name = name;
            this.assetPath = assetPath;
        }

        /// <summary>Loads "Resources/&lt;descFilePath&gt;.xml" (e.g. "UI/Main"); a package already added is returned as it is.</summary>
        public static UIPackage AddPackage(string descFilePath)
        {
            if (byPath.TryGetValue(descFilePath, out UIPackage loaded)) return loaded;
            string file = Path.Combine(UnityEngine.Resources.root, descFilePath + ".xml");
            if (!File.Exists(file)) throw new Exception("FairyGUI: Cannot load ui package in '" + descFilePath + "'");
            XElement root = XDocument.Load(file).Root;
            if (root == null || root.Name.LocalName != "package") throw new Exception("FairyGUI: " + file + " is not a package");
            string name = Attr(root, "name") ?? Path.GetFileName(descFilePath);
            if (byName.TryGetValue(name, out loaded)) return byPath[descFilePath] = loaded;
            var pkg = new UIPackage(name, descFilePath);
            foreach (XElement c in root.Elements("component"))
            {
                string cname = Attr(c, "name");
                if (string.IsNullOrEmpty(cname)) throw new Exception("FairyGUI: a component without name in package " + name);
                pkg.components[cname] = c;
            }
            byName[name] = pkg;
            return byPath[descFilePath] = pkg;
        }

        public static UIPackage GetByName(string name)
        {
            return name != null && byName.TryGetValue(name, out UIPackage p) ? p : null;
        }

        /// <summary>Builds component <paramref name="resName"/> of package <paramref name="pkgName"/>; null when either is unknown.</summary>
        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            if (pkg == null)
            {
                UnityEngine.Debug.LogError("FairyGUI: package not found - " + pkgName);
                return null;
            }
            return pkg.CreateObject(resName);
        }

        /// <summary>url = "ui://Package/Component".</summary>
        public static GObject CreateObjectFromURL(string url)
        {
            if (url == null || !url.StartsWith("ui://", StringComparison.Ordinal)) return null;
            int slash = url.IndexOf('/', 5);
            if (slash < 0) return null;
            return CreateObject(url.Substring(5, slash - 5), url.Substring(slash + 1));
        }

        public GObject CreateObject(string resName)
        {
            if (resName == null || !components.ContainsKey(resName))
            {
                UnityEngine.Debug.LogError("FairyGUI: resource not found - " + resName + " in " + name);
                return null;
            }
            return Instantiate(resName, resName);
        }

        // an instance of a top-level component: its registered extension class, else the class of its type
        GComponent Instantiate(string resName, string objName)
        {
            if (!components.TryGetValue(resName, out XElement def))
                throw new Exception("FairyGUI: component '" + resName + "' not found in package " + name);
            Type type = UIObjectFactory.GetExtension(name, resName);
            if (type == null)
            {
                string kind = Attr(def, "type");
                type = kind == "button" ? typeof(GButton) : kind == "label" ? typeof(GLabel) : typeof(GComponent);
            }
            var com = (GComponent)Activator.CreateInstance(type, true);
            com.name = objName;
            com.resourceName = resName;
            com.packageName = name;
            Fill(com, def);
            return com;
        }

        void Fill(GComponent com, XElement el)
        {
            foreach (XElement child in el.Elements())
            {
                if (child.Name.LocalName == "transition") com.Transitions.Add(ReadTransition(com, child));
                else com.AddChild(Build(child));
            }
            if (com is GList list)
            {
                string item = Attr(el, "item");
                if (item != null)
                {
                    list.defaultItem = "ui://" + name + "/" + item;
                    int count = ParseInt(Attr(el, "count"), 0);
                    for (int i = 0; i < count; i++) list.AddChild(Instantiate(item, item));
                }
            }
            if (com is GButton button) button.SetTitleObject(com.GetChild("title"));
            com.Construct();   // as in FairyGUI: after its children and transitions exist, before it is added to its parent

        }

        GObject Build(XElement el)
        {
            string objName = Attr(el, "name") ?? string.Empty;
            string src = Attr(el, "src");
            GObject obj;
            if (src != null)
            {
                obj = Instantiate(src, objName);
            }
            else
            {
                string tag = el.Name.LocalName;
                switch (tag)
                {
                    case "component": obj = new GComponent(); break;
                    case "button": obj = new GButton(); break;
                    case "label": obj = new GLabel(); break;
                    case "list": obj = new GList(); break;
                    case "text": obj = new GTextField(); break;
                    case "input": obj = new GTextInput(); break;
                    case "graph": obj = new GGraph(); break;
                    default: throw new Exception("FairyGUI: unknown element <" + tag + "> in package " + name);
                }
                obj.name = objName;
                obj.packageName = name;
                if (obj is GComponent com) Fill(com, el);
            }
            if (Attr(el, "visible") == "false") obj.visible = false;
            return obj;
        }

        static Transition ReadTransition(GComponent owner, XElement el)
        {
            string labels = Attr(el, "labels");
            var list = new List<string>();
            if (!string.IsNullOrEmpty(labels))
                foreach (string l in labels.Split(','))
                    if (l.Trim().Length > 0) list.Add(l.Trim());
            var t = new Transition(owner, Attr(el, "name") ?? string.Empty, ParseFloat(Attr(el, "duration"), 0), list);
            t.autoPlay = string.Equals(Attr(el, "autoPlay"), "true", StringComparison.OrdinalIgnoreCase);
            t.autoPlayTimes = ParseInt(Attr(el, "times"), 1);
            return t;
        }

        static string Attr(XElement el, string attr) { return el.Attribute(attr)?.Value; }

        static int ParseInt(string s, int fallback)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : fallback;
        }

        static float ParseFloat(string s, float fallback)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : fallback;
        }
    }
}
