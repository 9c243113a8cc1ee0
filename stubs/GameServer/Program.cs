// Stand-in for the game's server: the console start (`dotnet run --project stubs/GameServer -- <port>`, default 10101).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// 启动服务器, 直到Ctrl+C或进程结束
    /// </summary>
    public static class Program
    {
        public const int DefaultPort = 10101;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 0 || port > 65535))
            {
                Console.Error.WriteLine("usage: GameServer [port]   (default " + DefaultPort + ", 0 = any free port)");
                return 2;
            }

            Server server = new Server();
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("DarkHero game server (stand-in) listening on " + server.Address);
            Console.WriteLine("run the Player with DARKHERO_SERVER=" + server.Address + "; Ctrl+C stops");

            ManualResetEventSlim stop = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stop.Set();
            });
            stop.Wait();
            server.Stop();
            Console.WriteLine("stopped");
            return 0;
        }
    }
}
