// Stand-in for the Elrobex server (see README.md): the real server is a whole planning engine that
// can't be had here. This program only answers what the DrateNo library asks, from its data file.
using System;
using System.IO;
using System.Threading;

namespace ElrobexServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");

            var server = new StandInServer(prefix, File.ReadAllText(dataFile));
            server.Start();
            Console.WriteLine("Elrobex stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
