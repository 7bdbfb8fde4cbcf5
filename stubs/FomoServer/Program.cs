// Stand-in for the app's servers: command-line start, `dotnet run --project stubs/FomoServer -- [port] [data folder]`.
using System;

namespace FomoServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Server.DefaultPort;
            using (var server = Server.Start(port, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine($"FomoServer (stand-in) on {server.BaseAddress}, data from {server.DataDir}; Ctrl+C stops it.");
                server.WaitForShutdown();
            }
        }
    }
}
