using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace DarkHero.Tests
{
    /// <summary>
    /// One start of the game, as the Player runs it, in its own load context: the game's static state begins fresh
    /// as in a new process, while the save folder can be shared between sessions (a restart).
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// A collectible context (base(true)), so Dispose can unload the fresh copies of the game
        /// assemblies it loads.
        /// </summary>
        class GameContext : AssemblyLoadContext
        {
            public GameContext() : base(true) { }
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                // CoreLib and xunit come from the default context by returning null, so Assert and
                // runtime types are shared with the tests. Other assemblies in the output folder
                // load anew in every session.
                return name.Name != "System.Private.CoreLib" && File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
            }
        }

        readonly GameContext context = new GameContext();
        readonly Type game;
        public string DataPath { get; }
        public string Output { get; private set; }

        public Session(string dataPath = null, int seed = 1)
        {
            // Passing the DataPath of an earlier session makes a restart over its saves.
            DataPath = dataPath ?? NewFolder();
            // the game server setting points at this machine (nothing listens there unless a test starts the server)
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DARKHERO_SERVER")))
                Environment.SetEnvironmentVariable("DARKHERO_SERVER", "http://127.0.0.1:1");
            // Dependencies of Player.dll resolve through Load above.
            game = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Player.dll")).GetType("Player.Game");
            // Boot's output starts the accumulated Output.
            Output = (string)game.GetMethod("Boot").Invoke(null, new object[] { DataPath, seed });
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "darkhero-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs Player commands, one a line, and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            string output = "";
            foreach (string line in lines)
                output += (string)game.GetMethod("Execute").Invoke(null, new object[] { line });
            Output += output;
            return output;
        }

        public string Screen() { return Run("screen"); }

        public bool Quit { get { return (bool)game.GetField("quit").GetValue(null); } }

        /// <summary>Finds a type of the game (or its stand-ins) in this session.</summary>
        public Type GetType(string typeName)
        {
            // Only assemblies loaded in this context are searched, so types left in the default
            // context are not found here.
            foreach (var asm in context.Assemblies)
            {
                var type = asm.GetType(typeName);
                if (type != null) return type;
            }
            throw new ArgumentException(typeName);
        }

        /// <summary>Calls a static method of the game in this session; typeArgs name the generic arguments, string arguments become enums where the parameter is one.</summary>
        public object Call(string typeName, string method, string[] typeArgs, params object[] args)
        {
            foreach (var m in GetType(typeName).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // Overloads are chosen by counts of parameters and generic arguments alone. The
                // first match wins.
                if (m.Name != method || m.GetParameters().Length != args.Length || m.GetGenericArguments().Length != typeArgs.Length) continue;
                var mi = typeArgs.Length > 0 ? m.MakeGenericMethod(Array.ConvertAll(typeArgs, GetType)) : m;
                var ps = mi.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    if (ps[i].ParameterType.IsEnum && args[i] is string s) args[i] = Enum.Parse(ps[i].ParameterType, s);
                return mi.Invoke(null, args);
            }
            throw new MissingMethodException(typeName, method);
        }

        /// <summary>Logs in and starts an easy run with hero 101 (钟馗), as a player would.</summary>
        public static Session EasyRun(int seed = 1)
        {
            var s = new Session(null, seed);
            s.Run("click Login/enter", "wait 2", "click Heros/hero/0", "wait 1", "click Hero/solider/29", "wait 3");
            return s;
        }

        /// <summary>Index of the first list item whose text matches.</summary>
        public static string Item(string screen, string text)
        {
            var m = System.Text.RegularExpressions.Regex.Match(screen, @"\[(\d+)\]: " + text);
            Xunit.Assert.True(m.Success, text + " not on screen:\n" + screen);
            return m.Groups[1].Value;
        }

        /// <summary>A one-row saved table (DBManager.GetTable) and saving one back (DBManager.Sava).</summary>
        public object Table(string name) { return Call("DBManager", "GetTable", new[] { name }, name); }
        public void Save(object table) { Call("DBManager", "Sava", new[] { table.GetType().Name }, table); }

        public static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }

        /// <summary>Sets a field of a game object; an ObscuredInt field takes an int, an enum field a member name.</summary>
        public static void Set(object o, string field, object value)
        {
            var f = o.GetType().GetField(field);
            // An enum field expects a string member name. An ObscuredInt goes through its implicit
            // conversion from int.
            if (f.FieldType.IsEnum) value = Enum.Parse(f.FieldType, (string)value);
            else if (f.FieldType.Name == "ObscuredInt") value = f.FieldType.GetMethod("op_Implicit", new[] { typeof(int) }).Invoke(null, new[] { value });
            f.SetValue(o, value);
        }

        /// <summary>
        /// Unload only starts the unloading. It completes once nothing refers to the context's
        /// assemblies.
        /// </summary>
        public void Dispose() { context.Unload(); }
    }
}
