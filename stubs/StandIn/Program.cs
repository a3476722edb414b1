// Stand-in for the servers SycmIndexTransfor talks to, which can't be had here: SQL Server on
// 127.0.0.1:1433 (TdsServer.cs) and the outside conversion services on http://127.0.0.1:80/
// (WebServer.cs). Both answer from small data files of made-up values in data/.
// Run it with `mono StandIn.exe`, or start it in-process with StandInServer.Start().
using System;
using System.IO;
using System.Threading;

namespace StandIn
{
    public static class StandInServer
    {
        private static bool started;

        /// <summary>Loads data/ from the program's folder and starts the servers, once per process.</summary>
        public static void Start()
        {
            lock (typeof(StandInServer))
            {
                if (started) return;
                Tables.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
                TdsServer.Start(1433);
                WebServer.Start("http://127.0.0.1:80/");
                started = true;
            }
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            StandInServer.Start();
            Console.WriteLine("Stand-in listening: SQL Server on 127.0.0.1:1433, web services on http://127.0.0.1:80/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
