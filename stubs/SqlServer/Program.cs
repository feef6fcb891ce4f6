// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// mono SqlServer.exe --port 14330 [--seed seed.txt]
using System;
using System.IO;
using System.Threading;

namespace SqlServerStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 14330;
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.txt");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--seed") seed = args[++i];
            }
            var server = new TdsServer(new DataServer(seed), port);
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
